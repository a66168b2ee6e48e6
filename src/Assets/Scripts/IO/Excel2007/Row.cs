/*
 * Wraps a list of cells read-only, without copying it, and finds cells by address strings checked
 * with Address.IsValid.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixvalin.IO.Excel2007
{
	public sealed class Row : System.Collections.ObjectModel.ReadOnlyCollection<Cell>
	{
		public Row(IList<Cell> list)
			: base(list)
		{
			// NOP
		}

		public Cell Select(string path)
		{
			if (!Address.IsValid(path))
			{
				throw new FormatException();
			}

			var address = new Address(path);
			// Returns null when no cell has that address.
			return this.FirstOrDefault(cell => cell.Address == address);
		}

		public Cell[] SelectRange(string path)
		{
			// "A1:C1" gives two addresses. Empty pieces are dropped, so "A1::C1" passes too.
			var parts = path.Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length != 2)
			{
				throw new FormatException();
			}

			if (!Address.IsValid(parts[0]) || !Address.IsValid(parts[1]))
			{
				throw new FormatException();
			}

			var min = new Address(parts[0]);
			var max = new Address(parts[1]);

			// Only a min greater than max is rejected, so "A1:A1" selects the single cell A1.
			if (!(min <= max))
			{
				// sanity check
				throw new ArgumentException("Min address is larger than or equal to max address");
			}

			return this.Where(cell => cell.Address >= min && cell.Address <= max).ToArray();
		}
	}
}
