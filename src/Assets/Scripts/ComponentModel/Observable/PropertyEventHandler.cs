/*
 * Signature for property events: the sender and a PropertyEventArgs.
 */
namespace Ixvalin.ComponentModel.Observable
{
	public delegate void PropertyEventHandler( object sender, PropertyEventArgs e );
}
