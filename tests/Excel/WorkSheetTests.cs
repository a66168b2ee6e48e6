/*
 * Checks the Excel 2007 reader. Open zips the given part-name-to-xml pairs into a temporary .xlsx,
 * has WorkSheet.Open read it, then deletes the file. Sheet builds the two parts these tests need,
 * sheet1 and the shared strings table. The tests cover typed cell values, range selection within
 * and across rows, merged ranges, and a workbook without a sheet part.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Ixvalin.IO.Excel2007;
using Xunit;

namespace Ixvalin.Tests
{
    public class WorkSheetTests
    {
        private const string Ns = "xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"";

        // Writes an .xlsx (a zip of the given part name -> xml) to a temp file and reads it back.
        private static WorkSheet Open(Dictionary<string, string> parts)
        {
            // A random name per call keeps calls from colliding on the same file.
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xlsx");
            try
            {
                // The archive is disposed before WorkSheet.Open, since ZipArchive writes its
                // central directory on dispose.
                using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
                {
                    foreach (var part in parts)
                    {
                        using (var writer = new StreamWriter(zip.CreateEntry(part.Key).Open()))
                        {
                            writer.Write(part.Value);
                        }
                    }
                }

                // The file is deleted in finally even when Open throws, so the returned sheet must
                // already hold everything it read.
                return WorkSheet.Open(path);
            }
            finally
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// Strings become &lt;si&gt; entries in the order given. A t="s" cell's value is a
        /// zero-based index into them.
        /// </summary>
        private static WorkSheet Sheet(string body, params string[] strings)
        {
            return Open(new Dictionary<string, string>
            {
                ["xl/worksheets/sheet1.xml"] = $"<worksheet {Ns}>{body}</worksheet>",
                ["xl/sharedStrings.xml"] = $"<sst {Ns}>{string.Concat(strings.Select(s => $"<si><t>{s}</t></si>"))}</sst>",
            });
        }

        [Fact]
        public void Select_GivesTheTypedValueOfACell()
        {
            // A3 holds index 1, which is "Alice" since "x" is index 0. D3, with t="b" and value 1,
            // reads as true.
            var sheet = Sheet("<sheetData><row r=\"3\"><c r=\"A3\" t=\"s\"><v>1</v></c><c r=\"B3\"><v>42</v></c>"
                + "<c r=\"C3\"><v>3.5</v></c><c r=\"D3\" t=\"b\"><v>1</v></c></row></sheetData>", "x", "Alice");
            // The int indexer is the row's position, not its number: sheet[0] is this row, whose
            // number is 3.
            var row = sheet[0];

            Assert.Equal("Alice", row.Select("A3").String);
            Assert.Equal(42, row.Select("B3").Integer);
            // ValueOf<double> converts the integer 42 to 42.0.
            Assert.Equal(42.0, row.Select("B3").ValueOf<double>());
            Assert.Equal(3.5, row.Select("C3").Double);
            Assert.True(row.Select("D3").Boolean);
            // "3B" puts the row before the column, so it does not parse as an address.
            Assert.Throws<FormatException>(() => row.Select("3B"));
        }

        [Fact]
        public void SelectRange_GivesTheCellsInTheRange()
        {
            var sheet = Sheet("<sheetData>"
                + "<row r=\"1\"><c r=\"A1\"><v>1</v></c><c r=\"B1\"><v>2</v></c><c r=\"C1\"><v>3</v></c><c r=\"D1\"><v>4</v></c></row>"
                + "<row r=\"2\"><c r=\"A2\"><v>5</v></c><c r=\"B2\"><v>6</v></c><c r=\"C2\"><v>7</v></c><c r=\"D2\"><v>8</v></c></row>"
                + "</sheetData>");

            // Within row 1, A1:C1 gives 1, 2, 3, and B1:B1 gives just 2.
            Assert.Equal(new[] { 1, 2, 3 }, sheet[0].SelectRange("A1:C1").Select(c => c.Integer));
            Assert.Equal(new[] { 2 }, sheet[0].SelectRange("B1:B1").Select(c => c.Integer));
            // Both rows' cells are joined into one Row, from which B1:C2 gives 2, 3, 6, 7 in row
            // order.
            var all = new Row(sheet.SelectMany(r => r).ToList());
            Assert.Equal(new[] { 2, 3, 6, 7 }, all.SelectRange("B1:C2").Select(c => c.Integer));
            // A range whose end column comes before its start is refused.
            Assert.Throws<ArgumentException>(() => sheet[0].SelectRange("C1:A1"));
        }

        [Fact]
        public void MergedCells_CarryTheValueOfTheFirstCell()
        {
            // The merge A1:B2 spans rows 1 and 2, though only row 1 is in sheetData. Each of its
            // four cells reads "Title" from A1.
            var sheet = Sheet("<sheetData><row r=\"1\"><c r=\"A1\" t=\"s\"><v>0</v></c><c r=\"B1\"/><c r=\"C1\"><v>9</v></c></row></sheetData>"
                + "<mergeCells count=\"1\"><mergeCell ref=\"A1:B2\"/></mergeCells>", "Title");

            foreach (var path in new[] { "A1", "B1", "A2", "B2" })
            {
                Assert.Equal("Title", sheet[new Address(path)].String);
            }

            // sheet[1] is row 2, which only the merge brings in. C1, outside the merge, keeps its
            // own 9.
            Assert.True(sheet[1].Select("B2").IsMerged);
            Assert.Equal(9, sheet[0].Select("C1").Integer);
        }

        [Fact]
        public void Open_WithoutASheetPart_Throws()
        {
            // Only the shared strings part is present, so opening fails for want of a sheet.
            Assert.Throws<InvalidDataException>(() => Open(new Dictionary<string, string> { ["xl/sharedStrings.xml"] = $"<sst {Ns}/>" }));
        }
    }
}
