/*
 * Declares a PropertyChanging event, the counterpart of PropertyChanged.
 */
namespace Ixvalin.ComponentModel.Observable
{
	public interface INotifyPropertyChanging : INotifyProperty
	{
		event PropertyEventHandler PropertyChanging;
	}
}
