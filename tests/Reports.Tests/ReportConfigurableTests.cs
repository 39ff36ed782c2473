/*
 * Drives ReportConfigurable through its IReportConfigurable interface, using a small report
 * template written into a temp folder for each test: a Title parameter shown in a page header
 * label, and an empty detail band. Values are first collected by calls such as SetSettingValue,
 * AddColumn, AddTableRow and AddCellValue; ExecuteTables then builds the table controls from them,
 * and PrintToFile writes the files and applies the collected parameters even when
 * ExecuteParameters was not called. The assertions read either the built report, through the
 * concrete class, or the exported CSV and PDF files.
 */
using System;
using System.IO;
using System.Linq;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using InterfaceDefinition;
using Reporter;
using Xunit;

namespace Reports.Tests
{
    public class ReportConfigurableTests
    {
        /// <summary>
        /// xUnit creates a new instance for every test, so each test gets its own folder and
        /// reporter.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "reports-" + Guid.NewGuid().ToString("N"));
        private readonly ReportConfigurable _reporter = new ReportConfigurable();
        /// <summary>
        /// Calls go through the interface; _reporter.Report is used only to inspect the built
        /// controls.
        /// </summary>
        private IReportConfigurable Report => _reporter;

        public ReportConfigurableTests()
        {
            Directory.CreateDirectory(_folder);
            File.WriteAllText(Path.Combine(_folder, "t.repx"),
                "<XtraReport><Parameters><Parameter Name=\"Title\" Value=\"default\" /></Parameters>" +
                "<Bands><PageHeaderBand Name=\"Header\"><XRLabel Name=\"L\" Text=\"Title: [Parameters.Title]\" /></PageHeaderBand>" +
                "<DetailBand Name=\"Detail\" /></Bands></XtraReport>");
        }

        /// <summary>
        /// Loads the template and adds table T with its header in the Header band and its rows in
        /// Detail; the alignment flags default to 32 for the header and 16 for the columns.
        /// </summary>
        private void LoadTemplateWithTable(int headerAlignment = 32, int columnAlignment = 16)
        {
            Assert.True(Report.SetTemplate(Path.Combine(_folder, "t.repx")));
            Assert.True(Report.AddTableWithHeader("T", "Header", "Detail", 0, 30, headerAlignment, columnAlignment));
        }

        /// <summary>
        /// Searches the named band through all nested controls and returns the rows of the single
        /// table it must hold.
        /// </summary>
        private XRTableRow[] Rows(string band) => _reporter.Report.FindControl(band, true).Controls.OfType<XRTable>().Single().Rows.ToArray();

        [Fact]
        public void BuildsTableAndExportsCsvAndPdf()
        {
            LoadTemplateWithTable();
            Assert.True(Report.SetSettingValue("Title", "Parts"));
            Assert.True(Report.ExecuteParameters());
            // AddColumn returns the index of the new column, 0 and then 1.
            Assert.Equal(0, Report.AddColumn("T", "Part", 100));
            Assert.Equal(1, Report.AddColumn("T", "Qty", 80));
            foreach (var (part, qty) in new[] { ("A,1", "5"), ("B", "7") })
            {
                int row = Report.AddTableRow("T");
                Assert.True(Report.AddCellValue("T", row, 0, part));
                Assert.True(Report.AddCellValue("T", row, 1, qty));
            }
            Report.ExecuteTables();

            var csv = Path.Combine(_folder, "r.csv");
            var pdf = Path.Combine(_folder, "r.pdf");
            Assert.True(Report.PrintToFile(csv, "CSV", false));
            Assert.True(Report.PrintToFile(pdf, "PDF", false));

            // The CSV starts with the header label line, then the header row and the data rows;
            // "A,1" is quoted because it contains a comma.
            Assert.Equal(new[] { "Title: Parts", "Part,Qty", "\"A,1\",5", "B,7" }, File.ReadAllLines(csv));
            var pdfText = File.ReadAllText(pdf);
            Assert.StartsWith("%PDF-1.4", pdfText);
            // The PDF is read as text: each row is drawn as one string, with the cells padded to
            // fixed widths between bars.
            Assert.Contains("(|A,1         |5         |) Tj", pdfText);
            Assert.EndsWith("%%EOF\n", pdfText);
        }

        [Fact]
        public void ExportAppliesTheCollectedParameters()
        {
            Assert.True(Report.SetTemplate(Path.Combine(_folder, "t.repx")));
            Assert.True(Report.SetSettingValue("Title", "Parts"));
            var csv = Path.Combine(_folder, "p.csv");
            Assert.True(Report.PrintToFile(csv, "CSV", false));
            Assert.Equal("Title: Parts", File.ReadLines(csv).First());
        }

        [Fact]
        public void AlignmentFlagsMapToTextAlignment()
        {
            // Header flag 8192 gives BottomJustify on every header cell, and column flag 64 gives
            // MiddleRight; columns 1 and 2 are then set to 2 and 3, which give TopCenter and
            // MiddleLeft.
            LoadTemplateWithTable(headerAlignment: 8192, columnAlignment: 64);
            Report.AddColumn("T", "A", 50);
            Report.AddColumn("T", "B", 50);
            Report.AddColumn("T", "C", 50);
            Assert.True(Report.SetColumnAlignment("T", 1, 2));
            Assert.True(Report.SetColumnAlignment("T", 2, 3));
            int row = Report.AddTableRow("T");
            for (int column = 0; column < 3; column++) Report.AddCellValue("T", row, column, "x");
            Report.ExecuteTables();

            Assert.All(Rows("Header")[0].Cells, c => Assert.Equal(TextAlignment.BottomJustify, c.TextAlignment));
            Assert.Equal(new[] { TextAlignment.MiddleRight, TextAlignment.TopCenter, TextAlignment.MiddleLeft },
                         Rows("Detail")[0].Cells.Select(c => c.TextAlignment).ToArray());
        }

        [Fact]
        public void RefusesUnknownTableAndColumn_AndChecksRowIndexes()
        {
            // AddTable fails while no template has been set.
            Assert.False(Report.AddTable("T", "Detail", 0, 0, 1, 1));
            LoadTemplateWithTable();
            Report.AddColumn("T", "A", 50);

            Assert.False(Report.AddCellValue("Unknown", 0, 0, "x"));
            Assert.Equal(-1, Report.AddTableRow("Unknown"));
            Assert.Equal(-1, Report.AddColumn("Unknown", "A", 10));
            // Only column 0 exists, so alignment for column 1 is refused.
            Assert.False(Report.SetColumnAlignment("T", 1, 2));
            // Row 0 does not exist yet, so the cell is refused; AddTableRow then returns 0 and 1
            // in turn.
            Assert.False(Report.AddCellValue("T", 0, 0, "no row yet"));
            Assert.Equal(0, Report.AddTableRow("T"));
            Assert.Equal(1, Report.AddTableRow("T"));
            Assert.True(Report.AddCellValue("T", 1, 0, "a"));
            // A cell index beyond the defined columns is still accepted.
            Assert.True(Report.AddCellValue("T", 1, 5, "past the columns"));
            Report.ExecuteTables();

            // The row without cells is left out; a cell past the columns gets width 0.
            var cells = Assert.Single(Rows("Detail")).Cells;
            Assert.Equal(new[] { 50f, 0f }, cells.Select(c => c.WidthF).ToArray());
        }
    }
}
