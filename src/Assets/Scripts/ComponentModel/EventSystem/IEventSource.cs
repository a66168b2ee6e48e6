/*
 * Empty generic interface parameterised by T; it declares no members.
 */
namespace Ixvalin.ComponentModel.EventSystem
{
    public interface IEventSource<T>
    {
    }
}
