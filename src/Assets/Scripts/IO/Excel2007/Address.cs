/*
 * Parses an A1-style cell reference into 1-based column and row numbers and compares addresses.
 * Letters are read in base 26 with A as 1, so "AB12" gives column 1*26+2 = 28 and row 12. The
 * pattern allows up to three letters and a row of one to seven digits with no leading zero;
 * anything else throws FormatException. The <= and >= operators compare both coordinates, so they
 * test whether one cell is above and to the left of another, not a total order.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Ixvalin.IO.Excel2007
{
	public struct Address
	{
		private static readonly Regex Pattern = new Regex("^([A-Za-z]{1,3})([1-9][0-9]{0,6})\\z", RegexOptions.CultureInvariant);

		public Address(string path)
			: this()
		{
			var match = Pattern.Match(path ?? string.Empty);
			if (!match.Success)
			{
				throw new FormatException("Not an A1-style cell address: " + path);
			}

			foreach (var letter in match.Groups[1].Value.ToUpperInvariant())
			{
				this.Column = this.Column * 26 + letter - 'A' + 1;
			}

			this.Row = int.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture);
		}

		internal Address(int column, int row)
			: this()
		{
			this.Column = column;
			this.Row = row;
		}

		internal int Column { get; private set; }

		internal int Row { get; private set; }

		public static bool IsValid(string path)
		{
			return path != null && Pattern.IsMatch(path);
		}

		public static bool operator ==(Address a, Address b)
		{
			return a.Column == b.Column && a.Row == b.Row;
		}

		public static bool operator !=(Address a, Address b)
		{
			return !(a == b);
		}

		public static bool operator <=(Address a, Address b)
		{
			return a.Column <= b.Column && a.Row <= b.Row;
		}

		public static bool operator >=(Address a, Address b)
		{
			return a.Column >= b.Column && a.Row >= b.Row;
		}

		public override bool Equals(object obj)
		{
			return obj is Address && this == (Address)obj;
		}

		public override int GetHashCode()
		{
			return this.Row * 32768 + this.Column;
		}
	}
}
