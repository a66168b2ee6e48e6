/*
 * Reads the sheet part and the optional shared string table of an .xlsx archive into cells keyed
 * by address, then groups those cells into rows. Open parses each c element with Read, fills every
 * merged range with placeholder cells, sorts the rows and cells, and builds the WorkSheet. Only
 * after that does it call ApplyMerge on every cell, because ApplyMerge needs the finished sheet.
 * The indexer returns null for an address that has no cell.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Ixvalin.IO.Excel2007
{
	/// <summary>
	/// The first sheet of an .xlsx file (xl/worksheets/sheet1.xml): its non-empty rows in order, each
	/// holding its cells in column order. Values only: no styles, formulas give their cached value.
	/// </summary>
	public sealed class WorkSheet : ReadOnlyCollection<Row>
	{
		private const string SheetPart = "xl/worksheets/sheet1.xml";
		private const string SharedStringsPart = "xl/sharedStrings.xml";
		private static readonly XNamespace Main = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";

		private readonly Dictionary<Address, Cell> _cells;

		private WorkSheet(IList<Row> rows, IList<MergeCell> mergeCells)
			: base(rows)
		{
			this._cells = rows.SelectMany(row => row).ToDictionary(cell => cell.Address);
			this.MergeCells = new ReadOnlyCollection<MergeCell>(mergeCells);
		}

		public ReadOnlyCollection<MergeCell> MergeCells { get; private set; }

		public Cell this[Address address]
		{
			get
			{
				Cell cell;
				return this._cells.TryGetValue(address, out cell) ? cell : null;
			}
		}

		public static WorkSheet Open(string path)
		{
			using (var stream = File.OpenRead(path))
			{
				return Open(stream);
			}
		}

		public static WorkSheet Open(Stream stream)
		{
			// Because leaveOpen is true, the caller's stream stays open after the archive is
			// disposed; the path overload closes its own file.
			using (var archive = new ZipArchive(stream, ZipArchiveMode.Read, true))
			{
				var sheet = Load(archive, SheetPart);
				if (sheet == null)
				{
					throw new InvalidDataException(SheetPart + " is missing");
				}

				var table = Load(archive, SharedStringsPart);
				var strings = new SharedStringCollection(table == null
					? new List<string>()
					: table.Root.Elements(Main + "si").Select(Text).ToList());

				var cells = new Dictionary<Address, Cell>();
				foreach (var element in sheet.Root.Elements(Main + "sheetData").Elements(Main + "row").Elements(Main + "c"))
				{
					var cell = Read(element, strings);
					if (cell != null)
					{
						// Assignment is used instead of Add, so a repeated address keeps the last
						// element read.
						cells[cell.Address] = cell;
					}
				}

				// every cell of a merged range but the first is a placeholder that takes the first one's value
				var mergeCells = sheet.Root.Elements(Main + "mergeCells").Elements(Main + "mergeCell")
					.Select(element => new MergeCell((string)element.Attribute("ref"))).ToList();
				foreach (var span in mergeCells)
				{
					for (var row = span.From.Row; row <= span.To.Row; row++)
					{
						for (var column = span.From.Column; column <= span.To.Column; column++)
						{
							var address = new Address(column, row);
							// The top-left cell keeps its parsed value. Every other address in the
							// range, and the top-left one if it had no value, gets an empty Cell:
							// A1:B2 with a value in A1 adds placeholders at B1, A2 and B2.
							if (address != span.From || !cells.ContainsKey(address))
							{
								cells[address] = new Cell(address);
							}
						}
					}
				}

				// Rows come out in ascending row number with cells in ascending column, whatever
				// the XML order; a row with no cells does not appear.
				var rows = cells.Values
					.GroupBy(cell => cell.Address.Row)
					.OrderBy(group => group.Key)
					.Select(group => new Row(group.OrderBy(cell => cell.Address.Column).ToList()))
					.ToList();

				var result = new WorkSheet(rows, mergeCells);
				foreach (var cell in cells.Values)
				{
					cell.ApplyMerge(result);
				}

				return result;
			}
		}

		private static XDocument Load(ZipArchive archive, string name)
		{
			var entry = archive.GetEntry(name);
			if (entry == null)
			{
				return null;
			}

			using (var stream = entry.Open())
			{
				// PreserveWhitespace keeps whitespace-only text, such as a t element holding a
				// single space.
				return XDocument.Load(stream, LoadOptions.PreserveWhitespace);
			}
		}

		private static Cell Read(XElement element, SharedStringCollection strings)
		{
			// A missing or malformed r attribute throws FormatException from Address.
			var address = new Address((string)element.Attribute("r"));
			var type = (string)element.Attribute("t");
			if (type == "inlineStr")
			{
				var inline = element.Element(Main + "is");
				return inline == null ? null : new Cell(Text(inline), address);
			}

			var value = element.Element(Main + "v");
			if (value == null)
			{
				// A cell that has no v element is skipped.
				return null;
			}

			switch (type)
			{
				case "s":
					// The value is an index into the shared string table.
					return new Cell(strings[int.Parse(value.Value, CultureInfo.InvariantCulture)], address);
				case "b":
					return new Cell(XmlConvert.ToBoolean(value.Value), address);
				case null:
				case "n":
					int integer;
					// A number with no type attribute is numeric. A whole number within int range
					// becomes an int and anything else a double: "42" gives 42 and "1.5E3" gives
					// 1500.0.
					return int.TryParse(value.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out integer)
						? new Cell(integer, address)
						: new Cell(double.Parse(value.Value, NumberStyles.Float, CultureInfo.InvariantCulture), address);
				default:
					// "str" (a formula's text result), "e" (an error such as #DIV/0!)
					return new Cell(value.Value, address);
			}
		}

		private static string Text(XElement element)
		{
			// plain <t>, or rich-text runs <r><t>; phonetic hints <rPh> are not part of the text
			return string.Concat(element.Descendants(Main + "t")
				.Where(t => t.Parent.Name != Main + "rPh")
				.Select(t => t.Value));
		}
	}
}
