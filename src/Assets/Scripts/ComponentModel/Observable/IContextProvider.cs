/*
 * Exposes a single read-only Context value of type T.
 */
namespace Ixvalin.ComponentModel.Observable
{
	public interface IContextProvider<T>
	{
		T Context { get; }
	}
}
