/*
 * Runs the report component from the command line: it checks the arguments, loads the template
 * from the program folder, sets the title, builds the "Data" table from a CSV file and outputs the
 * report to a file, a printer or a preview. Every call goes through one IReportConfigurable
 * instance, and each table call names the table "Data". Most return values are written to the
 * console, so a run shows the result of each step in order.
 */
using System;
using System.IO;
using InterfaceDefinition;
using Microsoft.VisualBasic.FileIO;
using Reporter;

namespace Reports
{
    /// <summary>
    /// Does the COM client's part: creates ReportConfigurable, loads Template.repx (beside the
    /// program), fills a table from a CSV file (first line: the column titles) and prints to a file.
    /// </summary>
    internal static class Program
    {
        // usage: Reports.exe <data.csv> <output file or printer name> <PDF|CSV|HTML|JPG|MHT|RTF|TEXT|XLS|XLSX|PREVIEW|PRINTER> [title]
        private static int Main(string[] args)
        {
            // With fewer than three arguments the usage is printed and the exit code is 1; the
            // fourth argument, the title, is optional.
            if (args.Length < 3)
            {
                Console.WriteLine("usage: Reports.exe <data.csv> <output file or printer name> <PDF|CSV|HTML|JPG|MHT|RTF|TEXT|XLS|XLSX|PREVIEW|PRINTER> [title]");
                return 1;
            }
            // BaseDirectory is the program's folder, so Template.repx and logo.png are found there
            // whatever the working directory is.
            var dir = AppDomain.CurrentDomain.BaseDirectory;
            IReportConfigurable report = new ReportConfigurable();

            Console.WriteLine($"SetTemplate: {report.SetTemplate(Path.Combine(dir, "Template.repx"))}");
            // Without a fourth argument the title is the CSV file's name; for example,
            // data\sales.csv gives sales.csv.
            Console.WriteLine($"SetSettingValue: {report.SetSettingValue("Title", args.Length > 3 ? args[3] : Path.GetFileName(args[0]))}");
            Console.WriteLine($"ExecuteParameters: {report.ExecuteParameters()}");

            Console.WriteLine($"AddTableWithHeader: {report.AddTableWithHeader("Data", "PageHeader", "Detail", 0, 30, 32, 16)}");
            report.AddTableHeaderFont("Data", "Arial", 10, 1);
            report.AddTableBodyFont("Data", "Arial", 10, 0);
            report.AddTableHeaderBorderColor("Data", 0x000000);
            report.AddTableBodyBorderColor("Data", 0x808080);
            report.AddTableHeaderBorderWidth("Data", 2);
            report.AddTableBodyBorderWidth("Data", 1);
            int lastColumn = 0;
            using (var parser = new TextFieldParser(args[0]) { TextFieldType = FieldType.Delimited, Delimiters = new[] { "," } })
            {
                // The first CSV record supplies the column titles, with one column of width 150
                // for each title.
                foreach (var title in parser.ReadFields())
                {
                    lastColumn = report.AddColumn("Data", title, 150);
                    Console.WriteLine($"AddColumn '{title}': {lastColumn}");
                }
                while (!parser.EndOfData)
                {
                    var fields = parser.ReadFields();
                    // Each later record gets a new row, and its fields fill columns by position,
                    // so field 0 goes to column 0.
                    int row = report.AddTableRow("Data");
                    for (int column = 0; column < fields.Length; column++)
                    {
                        report.AddCellValue("Data", row, column, fields[column]);
                    }
                    Console.WriteLine($"AddTableRow {row}: {string.Join(" | ", fields)}");
                }
            }
            // Uses the value the last AddColumn call returned, which stays 0 if no column was
            // added.
            Console.WriteLine($"SetColumnAlignment(last column, right): {report.SetColumnAlignment("Data", lastColumn, 64)}");
            Console.WriteLine($"AddCellValue(unknown table): {report.AddCellValue("Unknown", 0, 0, "x")}");
            report.ExecuteTables();
            Console.WriteLine($"AddImage: {report.AddImage(Path.Combine(dir, "logo.png"), "PageHeader", 1200, 0, 150, 150, 2)}");

            // The comparison is case-sensitive: only PREVIEW and PRINTER are handled here, and any
            // other text, such as pdf, is passed to PrintToFile as the format.
            if (args[2] == "PREVIEW")
            {
                report.ViewReport();
            }
            else if (args[2] == "PRINTER")
            {
                report.PrintToPrinter(args[1], false);
            }
            else
            {
                Console.WriteLine($"PrintToFile {args[2]}: {report.PrintToFile(args[1], args[2], false)}");
            }
            Console.WriteLine($"DisposeReport: {report.DisposeReport()}");
            return 0;
        }
    }
}
