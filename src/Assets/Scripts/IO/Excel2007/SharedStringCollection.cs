/*
 * Read-only view over a list of strings, wrapping the given list without copying.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace Ixvalin.IO.Excel2007
{
	public sealed class SharedStringCollection : ReadOnlyCollection<string>
	{
		public SharedStringCollection(IList<string> list)
			: base(list)
		{
			// NOP
		}
	}
}
