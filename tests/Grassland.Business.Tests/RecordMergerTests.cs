/*
 * Round-trips parts through an Excel sheet with RecordMerger. One PartMerger fills its record
 * table and exports it, the test edits the saved workbook with EPPlus, and a second PartMerger
 * imports the file and classifies each row. retrieveItem compares each row with the importer's
 * Stored dictionary. Merge then passes each row to saveItem, which records saves and deletions in
 * lists. Columns follow SetColumn order, so Id, Part Name and Price are sheet columns 1 to 3, with
 * the header on row 1.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using OfficeOpenXml;
using Xunit;

namespace Grassland.Business.Tests
{
    public class Part
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public decimal? Price { get; set; }
    }

    /// <summary>Merges parts by Id as 017's mergers do: Id 0 is new, an empty name deletes.</summary>
    public class PartMerger : RecordMerger<Part>
    {
        public Dictionary<int, Part> Stored = new Dictionary<int, Part>();
        public List<Part> Saved = new List<Part>(), Deleted = new List<Part>();

        public PartMerger()
        {
            // The remark becomes the header cell's comment and the caption becomes its text, as
            // ExportAndEdit checks; Price keeps its property name as header.
            recordTable.SetColumn(x => x.Id, remark: "Do not remove")
                       .SetColumn(x => x.Name, caption: "Part Name")
                       .SetColumn(x => x.Price);
        }

        /// <summary>
        /// Called for each imported row to find the record that row edits.
        /// </summary>
        protected override Part retrieveItem(RecordMergeRow<Part> row, out bool isNew, out bool toDelete)
        {
            var id = (int)row.DataRow["Id"];
            isNew = id == 0;
            // Only an existing row can be deleted: a row with Id 0 and an empty name still counts
            // as new.
            toDelete = !isNew && string.IsNullOrEmpty(row.DataRow["Part Name"].ToString());
            if (isNew) return new Part();
            // An Id missing from Stored throws KeyNotFoundException.
            var p = Stored[id];
            // Returns a copy, so the row's edits land on it and not on the stored part.
            return new Part { Id = p.Id, Name = p.Name, Price = p.Price };
        }

        protected override void saveItem(Part item, RecordMergeRow<Part> row)
        {
            // Delete results go to Deleted and every other row Merge passes in goes to Saved; the
            // status set here is what the tests read after Merge.
            if (row.Result == RecordMergeResult.Delete) { Deleted.Add(item); row.Status = RecordMergeRowStatus.Deleted; }
            else { Saved.Add(item); row.Status = RecordMergeRowStatus.Saved; }
        }
    }

    public class RecordMergerTests : IDisposable
    {
        readonly FileInfo file = new FileInfo(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xlsx"));
        readonly List<Part> parts = new List<Part>
        {
            new Part { Id = 1, Name = "Bolt", Price = 1.5m },
            new Part { Id = 2, Name = "Nut", Price = 0.25m },
            new Part { Id = 3, Name = "Washer" },
        };

        /// <summary>
        /// xUnit calls Dispose after each test, removing that test's workbook.
        /// </summary>
        public void Dispose() { file.Delete(); }

        /// <summary>
        /// Exports the three parts to sheet rows 2 to 4 and lets edit change the sheet. It then
        /// saves the workbook and imports the file into a merger that knows the original parts.
        /// </summary>
        PartMerger ExportAndEdit(Action<ExcelWorksheet> edit)
        {
            var exporter = new PartMerger();
            exporter.FillTable(parts);
            exporter.Export(file);
            using (var package = new ExcelPackage(file))
            {
                var sheet = package.Workbook.Worksheets["Grassland Import"];
                Assert.Equal("Do not remove", sheet.Cells[1, 1].Comment.Text);
                Assert.Equal("Part Name", sheet.Cells[1, 2].Value);
                edit(sheet);
                package.Save();
            }
            // A separate merger, so the import starts from an empty table and sees only what is in
            // the file.
            var importer = new PartMerger { Stored = parts.ToDictionary(x => x.Id) };
            importer.Import(new FileInfo(file.FullName));
            return importer;
        }

        [Fact]
        public void Edited_sheet_merges_back_as_changes_deletions_and_new_records()
        {
            var merger = ExportAndEdit(sheet =>
            {
                sheet.Cells[2, 3].Value = 2.0;        // Bolt's price
                sheet.Cells[3, 2].Value = null;       // Nut: empty name deletes
                // Row 5 is past the last part; Id 0 makes it a new record.
                sheet.Cells[5, 1].Value = 0;
                sheet.Cells[5, 2].Value = "Spring";
            });

            // One result per row in sheet order: Bolt's price changed, Nut's name emptied, Washer
            // untouched and Spring added.
            Assert.Equal(new[] { RecordMergeResult.Modified, RecordMergeResult.Delete, RecordMergeResult.Unchanged, RecordMergeResult.New },
                merger.RecordTable.Rows.Select(x => x.Result).ToArray());

            merger.Merge();

            // Washer is unchanged, so Merge saves only Bolt and Spring, in row order, and Nut (Id
            // 2) goes to Deleted.
            Assert.Equal(new[] { "Bolt", "Spring" }, merger.Saved.Select(x => x.Name).ToArray());
            Assert.Equal(2.0m, merger.Saved[0].Price);
            Assert.Equal(2, merger.Deleted.Single().Id);
            Assert.Equal(RecordMergeRowStatus.Saved, merger.RecordTable.Rows[0].Status);
        }

        [Fact]
        public void Cell_that_does_not_convert_marks_its_row_as_error()
        {
            // Puts a word in the decimal Price column of Bolt's row.
            var merger = ExportAndEdit(sheet => sheet.Cells[2, 3].Value = "cheap");

            var row = merger.RecordTable.Rows[0];
            Assert.Equal(RecordMergeRowStatus.Error, row.Status);
            Assert.Contains("FormatException", row.ErrorMessage);
            // The failure stays on its own row: Nut's row imports as usual.
            Assert.Equal(RecordMergeRowStatus.Imported, merger.RecordTable.Rows[1].Status);
        }
    }
}
