/*
 * Applies collected parameter values to a loaded XtraReport, then previews, prints or exports it.
 * Every output method first calls Initialize, which copies the name/value pairs into the report's
 * parameters and turns off the report's own parameter prompt. The preview paths also hide each
 * parameter so the preview shows no input boxes. StartProcess launches an external program or file
 * and waits until it is idle.
 */
using System;
using System.Collections;
using System.Linq;

using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;

namespace ReportClasses
{
    internal class ReportHandlerClass
    {
        internal void PrintToPrinter(XtraReport Report, String PrinterName, Boolean ShowPrintDialog, ArrayList ParameterList)
        {
            this.Initialize(Report, ParameterList);

            // With ShowPrintDialog set, the preview is shown first; the report is printed to
            // PrinterName afterwards in either case.
            if (ShowPrintDialog == true)
            {
                //so no input boxes
                for (int i = 0; i < Report.Parameters.Count; i++)
                {
                    Report.Parameters.ElementAt(i).Visible = false;
                }

                Report.ShowPreviewDialog();
            }

            Report.Print(PrinterName);
        }
        /// <summary>
        /// Like the other entry points this calls Initialize, so the collected values are exported.
        /// </summary>
        internal void PrintToFile(XtraReport Report, String FileName, String Format, Boolean ShowPrintDialog, ArrayList ParameterList)
        {
            this.Initialize(Report, ParameterList);

            if (ShowPrintDialog == true)
            {
                //so no input boxes
                for (int i = 0; i < Report.Parameters.Count; i++)
                {
                    Report.Parameters.ElementAt(i).Visible = false;
                }
                Report.ShowPreviewDialog();
            }
            // Format must match one of these upper-case names exactly; any other value exports
            // nothing and raises no error.
            if (Format == "PDF")
            {
                Report.ExportToPdf(FileName);
            } 
            if (Format == "CSV")
            {
                Report.ExportToCsv(FileName);	
            } 
            if (Format == "HTML")
            {
                Report.ExportToHtml(FileName);	
            } 
            if (Format == "JPG")
            {
                // For JPG, the report's image export format is set to JPEG before exporting.
                ImageExportOptions option = Report.ExportOptions.Image;
                option.Format = System.Drawing.Imaging.ImageFormat.Jpeg;
                Report.ExportToImage(FileName);
            } 
            if (Format == "MHT")
            {
                Report.ExportToMht(FileName);	
            } 
            if (Format == "RTF")
            {
                Report.ExportToRtf(FileName);
            } 
            if (Format == "TEXT")
            {
                Report.ExportToText(FileName);	
            }
            if (Format == "XLS")
            {
                Report.ExportToXls(FileName);
            }
            if (Format == "XLSX")
            {
                Report.ExportToXlsx(FileName);	
            }
        }
        internal void ViewReport(XtraReport Report,System.Collections.ArrayList ParameterList)
        {
            // Any exception from applying parameters or showing the preview is written to the
            // console and not rethrown.
            try
            {
                this.Initialize(Report, ParameterList);
                //so no input boxes
                for (int i = 0; i < Report.Parameters.Count; i++)
                {
                    Report.Parameters.ElementAt(i).Visible = false;
                }
                Report.ShowPreviewDialog();
            }
            catch (Exception ex)
            {
                Console.WriteLine("{0} Exception caught.", ex);
            }	
        }
        public void StartProcess(string path)
        {
            System.Diagnostics.Process prc = new System.Diagnostics.Process();
            try
            {
                prc.StartInfo.FileName = path;
                prc.Start();
                // Waits until the started process is ready for input; a failure to start or to
                // wait is logged to the console and swallowed.
                prc.WaitForInputIdle();
            }
            catch (Exception ex)
            {
                Console.WriteLine("{0} Exception caught.", ex);
            }
        }  
        private void Initialize(XtraReport Report,  System.Collections.ArrayList ParameterList)
        {
            UtilityClass Utility = new UtilityClass();
            Utility.SetReportParameter(Report, ParameterList);
            // Disabled after the values are applied, so the report does not ask the user for them.
            Report.RequestParameters = false;
        }
    }
}
