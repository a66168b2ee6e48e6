/*
 * Names the directions a data binding can flow, None being the default.
 */
namespace Ixvalin.ComponentModel.DataBinding
{
    public enum BindingMode
    {
        None,
        OneTime,
        OneWay,
        OneWayToSource,
        TwoWay
    }
}
