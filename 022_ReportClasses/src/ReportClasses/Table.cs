/*
 * Models one table to be laid out in a report. It finds a header band and a body band by name,
 * collects column definitions and rows of cell definitions, and keeps font, border colour, border
 * width and alignment settings for callers to read back. Columns and rows are addressed by the
 * zero-based index that AddColumn and AddRow return. AddCellValue copies the column's width into
 * the cell when the cell is added, so columns should exist before cells are filled. Integer codes
 * from outside are turned into font styles, text alignments and colours here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraReports.UI;
using System.Drawing;
using DevExpress.XtraPrinting;

namespace ReportClasses
{
    class Table
    {
        private string HeaderBandName = "";
        private string BodyBandName = "";
        private Band bodyBand;
        public Band BodyBand
        {
          get { return bodyBand; }
        }
        private Band headerBand;
        private string tableName;
        private XtraReport Report;
        private int xpos;
        private int ypos;
        private List<ColumnDefinition> columns;
        private List<RowDefinition> rows;
        private Font headerfont;
        private Font contentfont;
        private PointF location;
        private Color headerbordercolor;
        private Color contentbordercolor;
        private TextAlignment headeralignment;
        private TextAlignment columnalignment;
        /// <summary>
        /// These are static, so both widths are shared by every Table; each constructor resets both
        /// to 1, and the setters change them for all tables at once.
        /// </summary>
        static private int headerborderwidth;
        static private int contentborderwidth;

        /// <summary>
        /// Bands are looked up once here. Defaults are Arial 10 regular fonts, black borders,
        /// position 0,0 and border widths of 1.
        /// </summary>
        public Table(string HeaderBandName, string BodyBandName, string TableName, XtraReport xtraReport)
        {
            this.HeaderBandName = HeaderBandName;
            this.BodyBandName = BodyBandName;
            this.tableName = TableName;
            this.Report = xtraReport;
            this.headerBand = GetHeaderBand(Report, HeaderBandName);
            this.bodyBand = GetBodyBand(Report, BodyBandName);
            columns = new List<ColumnDefinition>();
            rows = new List<RowDefinition>();

            FontFamily Ffamily;
            Ffamily = new FontFamily("Arial");

            headerfont = new Font(Ffamily, 10, FontStyle.Regular);
            contentfont = new Font(Ffamily, 10, FontStyle.Regular);
            headerbordercolor = Color.Black;
            contentbordercolor = Color.Black;
            xpos = 0;
            ypos = 0;
            location = new Point(xpos, ypos);
            headerborderwidth = 1;
            contentborderwidth = 1;
        }

        public Band HeaderBand
        {
            get { return this.headerBand; }
        }

        /// <summary>
        /// The result of FindControl is cast to Band, so a control with that name that is not a
        /// band throws InvalidCastException.
        /// </summary>
        private Band GetHeaderBand(XtraReport report, string Identifier)
        {
            return (Band)report.FindControl(Identifier, true);
        }

        private Band GetBodyBand(XtraReport report, string Identifier)
        {
            return (Band)report.FindControl(Identifier, true);
        }

        /// <summary>
        /// Setting Xpos or Ypos rebuilds Location from both values; setting Location directly
        /// leaves Xpos and Ypos unchanged.
        /// </summary>
        public int Xpos
        {
            get { return this.xpos; }
            set
            {
                this.xpos = value;
                this.location = new PointF(xpos, ypos);
            }
        }

        public int Ypos
        {
            get { return this.ypos; }
            set
            {
                this.ypos = value;
                this.location = new PointF(xpos, ypos);
            }
        }

        /// <summary>
        /// Returns the new row's zero-based index, e.g. 0 for the first row, which callers pass
        /// back to AddCellValue.
        /// </summary>
        internal int AddRow()
        {
            RowDefinition rd = new RowDefinition();
            this.rows.Add(rd);
            return this.rows.Count - 1;
        }

        /// <summary>
        /// Returns the zero-based index of the new column; duplicate titles are kept as separate
        /// columns.
        /// </summary>
        internal int AddColumn(string Title, int Width)
        {
            ColumnDefinition cd = new ColumnDefinition(Title);
            cd.Text = Title;
            cd.Width = Width;
            columns.Add(cd);
            return this.columns.Count - 1;
        }

        /// <summary>
        /// Codes are single bits for the nine positions plus three justify values; an unknown code
        /// such as 8 or 0 gives MiddleLeft.
        /// </summary>
        private TextAlignment GetTextAlignemtFromInt(int TextAlignment)
        {
            switch (TextAlignment)
            {
                case 1:
                    return DevExpress.XtraPrinting.TextAlignment.TopLeft;
                case 2:
                    return DevExpress.XtraPrinting.TextAlignment.TopCenter;
                case 4:
                    return DevExpress.XtraPrinting.TextAlignment.TopRight;
                case 16:
                    return DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
                case 32:
                    return DevExpress.XtraPrinting.TextAlignment.MiddleCenter;
                case 64:
                    return DevExpress.XtraPrinting.TextAlignment.MiddleRight;
                case 256:
                    return DevExpress.XtraPrinting.TextAlignment.BottomLeft;
                case 512:
                    return DevExpress.XtraPrinting.TextAlignment.BottomCenter;
                case 1024:
                    return DevExpress.XtraPrinting.TextAlignment.BottomRight;
                case 2048:
                    return DevExpress.XtraPrinting.TextAlignment.TopJustify;
                case 4096:
                    return DevExpress.XtraPrinting.TextAlignment.MiddleJustify;
                case 8192:
                    return DevExpress.XtraPrinting.TextAlignment.BottomJustify;
                default:
                    return DevExpress.XtraPrinting.TextAlignment.MiddleLeft;
            }
        }

        /// <summary>
        /// Returns 0 when the index is past the last column, e.g. index 3 when there are three
        /// columns (0 to 2).
        /// </summary>
        internal int GetColWidthFromColumnIndex(int Index)
        {
            //return the width of the column specified by the index
            if (this.columns.Count > -1 && Index <= this.columns.Count - 1)
            {
                ColumnDefinition cd = this.columns.ElementAt(Index);
                if (cd != null)
                    return cd.Width;
                else
                    return 0;
            }
            else
                return 0;
        }
        /// <summary>
        /// Appends a cell to the given row, using the width the matching column has at this moment;
        /// if that column does not exist yet, the cell gets width 0. Returns false when the row
        /// index is past the end. Several cells may be added for the same row and column.
        /// </summary>
        internal bool AddCellValue(int Row, int Column, string Value)
        {
            if (rows.Count > -1 && Row <= rows.Count - 1)
            {
                RowDefinition rd = rows.ElementAt(Row);
                if (rd != null)
                {
                    CellDefinition cd = new CellDefinition(Value, GetColWidthFromColumnIndex(Column), Column);
                    rd.Add(cd);
                    return true;
                }
                else
                    return false;
            }
            else
                return false;
        }

        public string TableName
        {
            get { return tableName; }
            set { tableName = value; }
        }

        public Font HeaderFont
        {
            get { return headerfont; }
            set { headerfont = value; }
        }

        public Font ContentFont
        {
            get { return contentfont; }
            set { contentfont = value; }
        }

        public Color HeaderBorderColor
        {
            get { return headerbordercolor; }
            set { headerbordercolor = value; }
        }

        public Color ContentBorderColor
        {
            get { return contentbordercolor; }
            set { contentbordercolor = value; }
        }

        public PointF Location
        {
            get { return location; }
            set { location = value; }
        }

        public List<ColumnDefinition> Columns
        {
            get { return columns; }
        }

        public List<RowDefinition> Rows
        {
            get { return rows; }
        }

        /// <summary>
        /// Only codes 0, 1, 2, 4 and 8 give a single style and return true. A combined code such as
        /// 3 still replaces the font with a regular one and returns false. An unknown font name
        /// makes the FontFamily constructor throw ArgumentException.
        /// </summary>
        internal bool SetHeaderFont(string FontName, int FontSize, int Style)
        {
            FontFamily family = new FontFamily(FontName);
            switch (Style)
            {
                case 0:
                    headerfont = new Font(family, FontSize, FontStyle.Regular);
                    return true;
                case 1:
                    headerfont = new Font(family, FontSize, FontStyle.Bold);
                    return true;
                case 2:
                    headerfont = new Font(family, FontSize, FontStyle.Italic);
                    return true;
                case 4:
                    headerfont = new Font(family, FontSize, FontStyle.Underline);
                    return true;
                case 8:
                    headerfont = new Font(family, FontSize, FontStyle.Strikeout);
                    return true;
            }
            headerfont = new Font(family, FontSize, FontStyle.Regular);
            return false;
        }

        /// <summary>
        /// Uses the same style codes and fallback as SetHeaderFont, applied to the body font.
        /// </summary>
        internal bool SetBodyFont(string FontName, int FontSize, int Style)
        {
            FontFamily family = new FontFamily(FontName);
            switch (Style)
            {
                case 0:
                    contentfont = new Font(family, FontSize, FontStyle.Regular);
                    return true;
                case 1:
                    contentfont = new Font(family, FontSize, FontStyle.Bold);
                    return true;
                case 2:
                    contentfont = new Font(family, FontSize, FontStyle.Italic);
                    return true;
                case 4:
                    contentfont = new Font(family, FontSize, FontStyle.Underline);
                    return true;
                case 8:
                    contentfont = new Font(family, FontSize, FontStyle.Strikeout);
                    return true;
            }
            contentfont = new Font(family, FontSize, FontStyle.Regular);
            return false;
        }

        /// <summary>
        /// The low byte is red, the next byte green and the third blue, with full opacity and the
        /// top byte ignored; e.g. 0x00FF8000 gives red 0, green 128, blue 255.
        /// </summary>
        internal bool SetBodyBorderColor(int aColor)
        {
            contentbordercolor = Color.FromArgb((aColor & 0xff), (aColor & 0xff00) >> 8, (aColor & 0xff0000) >> 16);
            return true;
        }
        
        /// <summary>
        /// Uses the same byte order as SetBodyBorderColor, applied to the header border.
        /// </summary>
        internal bool SetHeaderBorderColor(int aColor)
        {
            headerbordercolor = Color.FromArgb((aColor & 0xff), (aColor & 0xff00) >> 8, (aColor & 0xff0000) >> 16);
            return true;
        }

        /// <summary>
        /// Stores the translated alignment; HeaderAlignment and ColumnAlignment read it back.
        /// </summary>
        public void SetHeaderAlignment(int Align)
        {
            this.headeralignment = GetTextAlignemtFromInt(Align);
        }

        public void SetColumnAlignment(int Align)
        {
            this.columnalignment = GetTextAlignemtFromInt(Align);
        }

        public TextAlignment HeaderAlignment
        {
            get { return this.headeralignment; }
        }

        public TextAlignment ColumnAlignment
        {
            get { return this.columnalignment; }
        }

        /// <summary>
        /// Stores the raw integer code on the column without translating it, unlike the
        /// one-argument SetColumnAlignment. Returns false when the column index is past the end.
        /// </summary>
        internal bool SetColumnAlignment(int Column, int ColumnAlignment)
        {
            if (this.columns.Count > -1 && Column <= this.columns.Count - 1)
            {
                ColumnDefinition cd = this.columns.ElementAt(Column);
                cd.TextAlignment = ColumnAlignment;
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// These are static reads, so they return the last width set through any Table.
        /// </summary>
        public static int HeaderBorderWidth
        {
            get 
            { 
                return headerborderwidth; 
            }
        }
        public static int ContentBorderWidth
        {
            get
            {
                return contentborderwidth;
            }
        }

        /// <summary>
        /// The width is stored as given and the method always returns true; the change applies to
        /// every Table because the field is static.
        /// </summary>
        internal bool SetHeaderBorderWidth(int BorderWidth)
        {
            headerborderwidth = BorderWidth;
            return true;
        }

        internal bool SetBodyBorderWidth(int BorderWidth)
        {
            contentborderwidth = BorderWidth;
            return true;
        }
    }
}
