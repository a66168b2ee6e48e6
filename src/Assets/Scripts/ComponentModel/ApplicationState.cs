/*
 * Names the loading stages of the application, None being the default value.
 */
namespace Ixvalin.ComponentModel
{
    public enum ApplicationState
    {
        None,
        Loading,
        Loaded
    }
}
