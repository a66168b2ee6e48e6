/*
 * Splits a merged range such as "B2:D3" at the colon into its two corner addresses. Contains tests
 * whether an address lies inside that rectangle, with the corners included.
 */
using System;

namespace Ixvalin.IO.Excel2007
{
	public sealed class MergeCell
	{
		internal MergeCell(string path)
		{
			var parts = (path ?? string.Empty).Split(':');
			if (parts.Length != 2)
			{
				throw new FormatException("Not a merged range: " + path);
			}

			this.From = new Address(parts[0]);
			this.To = new Address(parts[1]);
		}

		public Address From { get; private set; }

		internal Address To { get; private set; }

		public bool Contains(Address address)
		{
			return this.From <= address && address <= this.To;
		}
	}
}
