// Stands in for DevExpress.XtraReports.UI (DevExpress XtraReports 10.2, not served): the report,
// its bands and controls as 022_ReportClasses builds them. Exports, preview and print are plain
// (see PlainRenderer.cs).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Xml.Linq;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.Parameters;

namespace DevExpress.XtraReports.UI
{
    public class XRControlCollection : List<XRControl>
    {
    }

    /// <summary>
    /// Position and size in report units (1/100 inch).
    /// </summary>
    public class XRControl : Component
    {
        public string Name { get; set; }
        public string Text { get; set; }
        public bool Multiline { get; set; }
        public Font Font { get; set; }
        public TextAlignment TextAlignment { get; set; } = TextAlignment.TopLeft;
        public PaddingInfo Padding { get; set; }
        public float BorderWidth { get; set; }
        public Color BorderColor { get; set; } = Color.Black;
        public BorderSide Borders { get; set; }
        public PointF LocationF { get; set; }
        public SizeF SizeF { get; set; }
        public XRControlCollection Controls { get; } = new XRControlCollection();

        public float WidthF
        {
            get { return SizeF.Width; }
            set { SizeF = new SizeF(value, SizeF.Height); }
        }

        public float HeightF
        {
            get { return SizeF.Height; }
            set { SizeF = new SizeF(SizeF.Width, value); }
        }

        public int Height
        {
            get { return (int)HeightF; }
            set { HeightF = value; }
        }

        /// <summary>
        /// The first control with this name among the children (and, deep, their children); null
        /// when none has it.
        /// </summary>
        public XRControl FindControl(string name, bool ignoreCase)
        {
            var comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            foreach (var control in Controls)
            {
                if (string.Equals(control.Name, name, comparison))
                {
                    return control;
                }
                var found = control.FindControl(name, ignoreCase);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }

    public class Band : XRControl
    {
    }

    public class TopMarginBand : Band { }
    public class ReportHeaderBand : Band { }
    public class PageHeaderBand : Band { }
    public class DetailBand : Band { }
    public class PageFooterBand : Band { }
    public class ReportFooterBand : Band { }
    public class BottomMarginBand : Band { }

    public class XRLabel : XRControl
    {
    }

    public class XRPictureBox : XRControl
    {
        public Image Image { get; set; }
        public ImageSizeMode Sizing { get; set; }
    }

    public class XRTableCell : XRControl
    {
    }

    public class XRTableRow : XRControl
    {
        public List<XRTableCell> Cells { get; } = new List<XRTableCell>();
    }

    public class XRTable : XRControl
    {
        public List<XRTableRow> Rows { get; } = new List<XRTableRow>();

        public static XRTable CreateTable(RectangleF bounds, int rowCount, int columnCount)
        {
            var table = new XRTable { LocationF = bounds.Location, SizeF = bounds.Size };
            for (int i = 0; i < rowCount; i++)
            {
                var row = new XRTableRow { HeightF = bounds.Height / rowCount };
                for (int j = 0; j < columnCount; j++)
                {
                    row.Cells.Add(new XRTableCell { WidthF = bounds.Width / columnCount });
                }
                table.Rows.Add(row);
            }
            return table;
        }

        /// <summary>
        /// The plain renderer lays nothing out, so there is nothing to hold back between these two.
        /// </summary>
        public void BeginInit() { }

        public void EndInit() { }
    }

    /// <summary>
    /// The report: its bands (and any control added to it directly) in Controls, in order.
    /// </summary>
    public class XtraReport : XRControl
    {
        public bool Landscape { get; set; }
        public bool RequestParameters { get; set; } = true;
        public string Version { get; set; }
        public ParameterCollection Parameters { get; } = new ParameterCollection();
        public ExportOptions ExportOptions { get; } = new ExportOptions();
        public XRControlCollection Bands => Controls;

        /// <summary>
        /// Reads a plain XML layout: &lt;Parameters&gt; with &lt;Parameter Name Value/&gt;,
        /// and &lt;Bands&gt; whose elements are band classes (DetailBand, PageHeaderBand, ...) holding
        /// XRLabel elements; attributes Name, Text, HeightF, X, Y, Width; root attribute Landscape.
        /// Replaces what the report held.
        /// </summary>
        public void LoadLayout(string fileName)
        {
            var root = XDocument.Load(fileName).Root;
            Controls.Clear();
            Parameters.Clear();
            Landscape = (bool?)root.Attribute("Landscape") ?? false;
            foreach (var element in root.Elements("Parameters").Elements("Parameter"))
            {
                Parameters.Add(new Parameter { Name = (string)element.Attribute("Name"), Value = (string)element.Attribute("Value") });
            }
            foreach (var element in root.Elements("Bands").Elements())
            {
                Controls.Add(CreateControl(element));
            }
        }

        private static XRControl CreateControl(XElement element)
        {
            var type = typeof(XRControl).Assembly.GetType("DevExpress.XtraReports.UI." + element.Name.LocalName);
            if (type == null || !typeof(XRControl).IsAssignableFrom(type))
            {
                throw new FormatException($"Unknown report control '{element.Name.LocalName}'");
            }
            var control = (XRControl)Activator.CreateInstance(type);
            control.Name = (string)element.Attribute("Name");
            control.Text = (string)element.Attribute("Text");
            control.LocationF = new PointF((float?)element.Attribute("X") ?? 0, (float?)element.Attribute("Y") ?? 0);
            control.SizeF = new SizeF((float?)element.Attribute("Width") ?? 0, (float?)element.Attribute("HeightF") ?? 0);
            control.Controls.AddRange(element.Elements().Select(CreateControl));
            return control;
        }

        public void ShowPreviewDialog()
        {
            PlainRenderer.ToConsole(this, "preview");
        }

        public void Print(string printerName)
        {
            PlainRenderer.ToConsole(this, $"print to printer '{printerName}'");
        }

        public void ExportToPdf(string path) => PlainRenderer.WritePdf(this, path);
        public void ExportToCsv(string path) => PlainRenderer.WriteCsv(this, path, null);
        public void ExportToHtml(string path) => PlainRenderer.WriteHtml(this, path, false);
        public void ExportToMht(string path) => PlainRenderer.WriteHtml(this, path, true);
        public void ExportToRtf(string path) => PlainRenderer.WriteRtf(this, path);
        public void ExportToText(string path) => PlainRenderer.WriteText(this, path);
        public void ExportToImage(string path) => PlainRenderer.WriteImage(this, path, ExportOptions.Image.Format);
        public void ExportToXls(string path) => PlainRenderer.WriteCsv(this, path, "XLS");
        public void ExportToXlsx(string path) => PlainRenderer.WriteCsv(this, path, "XLSX");
    }
}

namespace DevExpress.XtraReports.Parameters
{
    public class Parameter
    {
        public string Name { get; set; }
        public object Value { get; set; }
        public bool Visible { get; set; } = true;
    }

    public class ParameterCollection : List<Parameter>
    {
    }
}
