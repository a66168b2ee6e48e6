/*
 * Empty marker interface shared by both property notification interfaces.
 */
namespace Ixvalin.ComponentModel.Observable
{
	public interface INotifyProperty
	{
	}
}
