/*
 * Exposes report building to COM callers through IReportConfigurable. A caller first loads a
 * layout file with SetTemplate, then queues parameter values, tables, columns, rows, cells and
 * images. It applies them with ExecuteParameters and ExecuteTables, and finally previews, prints
 * or exports through ReportHandlerClass. State lives on the instance: the loaded Report, the
 * template path, the parameter list, and the table and image dictionaries keyed by name. Most
 * operations check that the template file exists and a report is loaded, and otherwise return
 * false or do nothing.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Reporter
{   
    using ReportClasses;

    [Guid("8086E253-88BB-4292-A1F1-E241614E6218")]
    [ComVisible(true)]
    [Serializable]
    public class ReportConfigurable : InterfaceDefinition.IReportConfigurable
    {
        /// <summary>
        /// Items added by SetSettingValue, appended in call order and never deduplicated.
        /// </summary>
        private System.Collections.ArrayList ParameterList;
        private string TemplateFile;
        private ReportHandlerClass ReportHandler;
        private ParameterClass Parameter;
        public DevExpress.XtraReports.UI.XtraReport Report;
        /// <summary>
        /// Tables keyed by name; they are built into the report only when ExecuteTables runs.
        /// </summary>
        Dictionary<string, Table> TableList; 
        /// <summary>
        /// Images keyed by file path; AddImage places each one on the report immediately.
        /// </summary>
        Dictionary<string, ReportImage> ReportImageList; 

        #region Public Methods
        /// <summary>
        /// Creates the empty collections and helpers; no report exists until SetTemplate succeeds.
        /// </summary>
        public ReportConfigurable()
        {
            this.ParameterList = new System.Collections.ArrayList();
            if (this.ParameterList == null)
            {
                throw new ArgumentException("Could not create ConfigurableList.");
            }
            this.Parameter = new ParameterClass();
            if (this.Parameter == null)
            {
                throw new ArgumentException("Could not create parameter Class.");
            }
            this.TableList = new Dictionary<String, Table>();
            if (this.TableList == null)
            {
                throw new ArgumentException("Could not create Table List.");
            }
            this.ReportHandler = new ReportHandlerClass();
            if (this.ReportHandler == null)
            {
                throw new ArgumentException("Could not create ReportHandler.");
            }
            this.ReportImageList = new Dictionary<string, ReportImage>();
            if (this.ReportImageList == null)
            {
                throw new ArgumentException("Could not create ReportImageList.");
            }
        }
        //properties
        int InterfaceDefinition.IReportConfigurable.SettingCount
        {
            get
            {
                // Counts every queued setting, including repeated names.
                if (this.ParameterList != null)
                {
                    return this.ParameterList.Count;
                }
                else
                {
                    return 0;
                }
            }
        }
        bool InterfaceDefinition.IReportConfigurable.SetTemplate(string FileName)
        {
            // Returns true when the file exists and its layout loads. When LoadLayout fails,
            // Report is cleared and false is returned.
            if (System.IO.File.Exists(FileName) == true)
            {
                // A fresh report replaces any previous one; settings, tables and images already
                // queued are kept across templates.
                this.Report = null;
                this.Report = new DevExpress.XtraReports.UI.XtraReport();
                // TemplateFile is updated before loading. After a failed load it names the new
                // file while Report is null, so the view, print and execute methods stay inactive
                // until a later load succeeds.
                this.TemplateFile = FileName;
                try
                {
                    this.Report.LoadLayout(this.TemplateFile);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("{0} Exception caught.", ex);
                    this.Report = null;
                    return false;
                }
                return true;
            }
            else
            {
                return false;
            }
        }
        void InterfaceDefinition.IReportConfigurable.SetLandscape()
        {
            if (this.Report != null)
            {
                this.Report.Landscape = true;
            }
        }
        bool InterfaceDefinition.IReportConfigurable.SetSettingValue(string Name, string Value)
        {
            // An empty name or value is rejected. The same name may be queued more than once, and
            // the later value wins when the parameters are applied.
            if ((Name != "") && (Value != ""))
            {
                ConfigurableItem Setting = new ConfigurableItem();
                Setting.Name = Name;
                Setting.Text = Value;
                this.ParameterList.Add(Setting);
                return true;
            }
            else
            {
                return false;
            }
        }
        void InterfaceDefinition.IReportConfigurable.ViewReport()
        {
            // TemplateFile is null until SetTemplate is called, and File.Exists returns false for
            // null, so this and the output methods below do nothing before a template is set.
            if ((System.IO.File.Exists(this.TemplateFile) == true) && (this.ParameterList != null) && (this.Report != null))
            {
                this.ReportHandler.ViewReport(this.Report, this.ParameterList);
            }
        }
        Boolean InterfaceDefinition.IReportConfigurable.PrintToFile(string FileName, string FileFormat, Boolean ShowPrintDialog)
        {
            if ((System.IO.File.Exists(this.TemplateFile) == true) && (this.ParameterList != null) && (this.Report != null))
            {
                // Returns true once the template and report are present, even when the format name
                // matches no export.
                this.ReportHandler.PrintToFile(this.Report, FileName, FileFormat, ShowPrintDialog, this.ParameterList);
                return true;
            }
            else
            {
                return false;
            }
        }
        void InterfaceDefinition.IReportConfigurable.PrintToPrinter(string PrinterName, bool ShowPrintDialog)
        {
            if ((System.IO.File.Exists(this.TemplateFile) == true) && (this.ParameterList != null) && (this.Report != null))
            {
                this.ReportHandler.PrintToPrinter(this.Report, PrinterName, ShowPrintDialog, this.ParameterList);
            }
        }
        bool InterfaceDefinition.IReportConfigurable.ExecuteParameters()
        {
            if ((System.IO.File.Exists(this.TemplateFile) == true) && (this.ParameterList != null) && (this.Report != null))
            {
                // The result of applying the parameter list is passed straight back to the caller.
                return this.Parameter.ExecuteParameterList(this.Report, this.TemplateFile,this.ParameterList);
            }
            else 
            {
                return false;
            }
        }
        void InterfaceDefinition.IReportConfigurable.ExecuteTables()
        {
            try
            {
                // Does nothing when no tables were added or no report is loaded. An exception
                // during building is logged and stops the remaining tables, and tables already
                // added stay on the report.
                if (this.TableList.Count > 0)
                {
                    if (this.Report != null)
                    {
                        CXtraReportTables ReportTables = new CXtraReportTables(this.Report, this.TableList);
                        ReportTables.ExecuteTables();
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("{0} Exception caught.", ex);
            }
        }
        bool InterfaceDefinition.IReportConfigurable.AddTable(
            string TableName,
            string Band,
            int xpos,
            int ypos,
            int HeaderAlignment,
            int ColumnAlignment
        )
        {
            // Only the template file's existence is checked here, not whether Report loaded, so
            // the new Table receives the current Report, which may be null.
            if (System.IO.File.Exists(this.TemplateFile) == false)
            {
                return false;
            }
            else
            {
                // A name already present keeps its existing table and still returns true.
                if (this.TableList.ContainsKey(TableName) == false)
                {
                    // The same band name serves as both the header band and the body band.
                    ReportClasses.Table Table = new ReportClasses.Table(Band, Band, TableName, this.Report);
                    try
                    {
                        Table.Xpos = xpos;
                        Table.Ypos = ypos;
                        Table.SetHeaderAlignment(HeaderAlignment);
                        Table.SetColumnAlignment(ColumnAlignment);
                        this.TableList.Add(TableName, Table);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("{0} Exception caught.", ex);
                    }
                    return true;
                }
                else
                {
                    return true;
                }
            }
        }
        bool InterfaceDefinition.IReportConfigurable.AddTableWithHeader(
            string TableName,
            string HeaderBand,
            string BodyBand,
            int xpos,
            int ypos,
            int HeaderAlignment,
            int ColumnAlignment
        )
        {
            if (System.IO.File.Exists(this.TemplateFile) == false)
            {
                return false;
            }
            else
            {
                if (this.TableList.ContainsKey(TableName) == false)
                {
                    // Same as AddTable, except that the header and body bands are named
                    // separately.
                    ReportClasses.Table Table = new ReportClasses.Table(HeaderBand, BodyBand, TableName, this.Report);
                    try
                    {
                        Table.Xpos = xpos;
                        Table.Ypos = ypos;
                        Table.SetHeaderAlignment(HeaderAlignment);
                        Table.SetColumnAlignment(ColumnAlignment);
                        this.TableList.Add(TableName, Table);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("{0} Exception caught.", ex);
                    }
                    return true;
                }
                else
                {
                    return true;
                }
            }

        }
        bool InterfaceDefinition.IReportConfigurable.SetColumnAlignment(
            string TableName,
            int Column,
            int ColumnAlignment
        )
        {
            ReportClasses.Table Table;
            // An unknown table name gives false; otherwise the table's own result is returned, and
            // the setters below follow the same pattern.
            if ((this.TableList.TryGetValue(TableName, out Table) == true))
            {
                return Table.SetColumnAlignment(Column, ColumnAlignment);
            }
            else
            {
                return false;
            }
        }
        bool InterfaceDefinition.IReportConfigurable.AddTableHeaderFont(
            string TableName,
            string FontName,
            int FontSize,
            int Style
        )
        {
            ReportClasses.Table Table;
            if ((this.TableList.TryGetValue(TableName, out Table) == true))
            {
                return Table.SetHeaderFont(FontName, FontSize, Style);
            }
            else
            {
                return false;
            }

        }
        bool InterfaceDefinition.IReportConfigurable.AddTableBodyFont(
            string TableName,
            string FontName,
            int FontSize,
            int Style
        )
        {
            ReportClasses.Table Table;
            if ((this.TableList.TryGetValue(TableName, out Table) == true))
            {
                return Table.SetBodyFont(FontName, FontSize, Style);
            }
            else
            {
                return false;
            }
        }
        bool InterfaceDefinition.IReportConfigurable.AddTableHeaderBorderColor(
             string TableName,
             int Color
        )
        {
            ReportClasses.Table Table;
            if ((this.TableList.TryGetValue(TableName, out Table) == true))
            {
                return Table.SetHeaderBorderColor(Color);
            }
            else
            {
                return false;
            }
        }
        bool InterfaceDefinition.IReportConfigurable.AddTableBodyBorderColor(
             string TableName,
             int Color
        )
        {
            ReportClasses.Table Table;
            if ((this.TableList.TryGetValue(TableName, out Table) == true))
            {
                return Table.SetBodyBorderColor(Color);
            }
            else
            {
                return false;
            }
        }
        bool InterfaceDefinition.IReportConfigurable.AddTableHeaderBorderWidth(
             string TableName,
             int BorderWidth
        )
        {
            ReportClasses.Table Table;
            if ((this.TableList.TryGetValue(TableName, out Table) == true))
            {
                return Table.SetHeaderBorderWidth(BorderWidth);
            }
            else
            {
                return false;
            }

        }
        bool InterfaceDefinition.IReportConfigurable.AddTableBodyBorderWidth(
             string TableName,
             int BorderWidth
        )
        {
            ReportClasses.Table Table;
            if ((this.TableList.TryGetValue(TableName, out Table) == true))
            {
                return Table.SetBodyBorderWidth(BorderWidth);
            }
            else
            {
                return false;
            }
        }
        int InterfaceDefinition.IReportConfigurable.AddTableRow
        (
             string TableName
        )
        {
            ReportClasses.Table Table;
            // Returns -1 for an unknown table name, otherwise whatever Table.AddRow returns.
            if ((this.TableList.TryGetValue(TableName, out Table) == true))
            {
                return Table.AddRow();
            }
            else
            {
                return -1;
            }
        }
        int InterfaceDefinition.IReportConfigurable.AddColumn
        (
            string TableName,
            string Title,
            int Width
        )
        {
            ReportClasses.Table Table;
            // Returns -1 for an unknown table name, otherwise whatever Table.AddColumn returns for
            // the title and width.
            if ((this.TableList.TryGetValue(TableName, out Table) == true))
            {
                return Table.AddColumn(Title, Width);
            }
            else
            {
                return -1;
            }
        }
        Boolean InterfaceDefinition.IReportConfigurable.AddCellValue
        (
            string TableName,
            int Row,
            int Column,
            string Value
        )
        {
            ReportClasses.Table Table;
            if ((this.TableList.TryGetValue(TableName, out Table) == true))
            {
                // Row and Column are passed on unchanged; an unknown table gives false.
                return Table.AddCellValue(Row, Column, Value);
            }
            else
            {
                return false;
            }
        }
        Boolean InterfaceDefinition.IReportConfigurable.AddImage
        (
            string ImageName,
            string Band,
            int xpos,
            int ypos,
            int xwidth,
            int ywidth,
            int sizing
        )
        {
            // The image name is a file path that must exist. It is also the dictionary key, so
            // adding the same path again returns true without placing a second picture.
            if (System.IO.File.Exists(ImageName) == false)
            {
                return false;
            }
            else
            {
                if (this.ReportImageList.ContainsKey(ImageName) == false)
                {
                    ReportClasses.ReportImage ReportImage = new ReportClasses.ReportImage(ImageName, xpos, ypos, xwidth, ywidth, sizing);
                    try
                    {
                        this.ReportImageList.Add(ImageName, ReportImage);
                        // An empty band name puts the picture straight into the report's top-level
                        // controls. With no report loaded, this access throws, the exception is
                        // caught below and false is returned.
                        if (Band == "")
                        {
                            this.Report.Controls.Add(ReportImage.XrPictureBox);
                        }
                        else
                        {
                            // FindControl searches nested controls by name; an unknown band
                            // returns null, and the resulting exception is caught below. The image
                            // is then removed from ReportImageList and false is returned.
                            this.Report.FindControl(Band, true).Controls.Add(ReportImage.XrPictureBox);
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("{0} Exception caught.", ex);
                        // Removing the entry on failure lets the same path be added again later.
                        this.ReportImageList.Remove(ImageName);
                        return false;
                    }
                    return true;
                }
                else
                {
                    return true;
                }
            }
        }
        Boolean InterfaceDefinition.IReportConfigurable.DisposeReport()
        {
            // After disposal Report is null, so the view, print and execute methods do nothing
            // until SetTemplate loads another layout; queued tables and settings remain.
            this.Report.Dispose();
            this.Report = null;
            // Passing true lets GetTotalMemory wait for a garbage collection before returning; the
            // returned size is discarded.
            GC.GetTotalMemory(true);
            return true;
        }
        #endregion
    }
}
