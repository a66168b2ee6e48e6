/*
 * Declares a PropertyChanged event of the PropertyEventHandler delegate type.
 */
namespace Ixvalin.ComponentModel.Observable
{
	public interface INotifyPropertyChanged : INotifyProperty
	{
		event PropertyEventHandler PropertyChanged;
	}
}
