/*
 * Turns the in-memory table descriptions collected for a report into DevExpress XRTable controls
 * placed on the report's bands. ExecuteTables walks every stored Table, and MakeTable records it
 * in the Table field, which CreateHeader and CreateTable then read, so those two must only run
 * after MakeTable has set it. CreateHeader adds a one-row header table to the header band.
 * CreateTable adds one row per non-empty RowDefinition to the body band, just below the header.
 * Table width is the sum of the column widths, and cell alignment falls back to the table's
 * defaults when a column has none.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Drawing;

using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;

namespace ReportClasses
{
    class CXtraReportTables
    {
        private XtraReport Report;
        private Dictionary<string, Table> TableList;
        /// <summary>
        /// The table currently being built; it is overwritten on each MakeTable call, so only one
        /// table is processed at a time.
        /// </summary>
        private Table Table;

        #region Public Methods
        public CXtraReportTables(XtraReport report, Dictionary<string, Table> TableList)
        {
            this.Report = report;
            this.TableList = TableList;
        }
        /// <summary>
        /// Does nothing when no report or no table dictionary was given; otherwise builds the
        /// tables in the dictionary's enumeration order, and each call adds new controls to the
        /// bands.
        /// </summary>
        internal void ExecuteTables()
        {
            if ((this.Report != null) && (this.TableList != null))
            {
                foreach (KeyValuePair<String, Table> kvp in this.TableList)
                {
                    this.MakeTable(kvp.Value);
                }            	    
            }
        }
        #endregion
        #region Private Methods
        private void MakeTable(Table table)
        {
            // A table missing either band, or with an empty name, is skipped without error; the
            // header is always built before the body.
            if ((table.HeaderBand != null) && (table.BodyBand != null) && (table.TableName != ""))
            {
                PointF Location = table.Location;
                this.Table = table;    
                this.CreateHeader();
                this.CreateTable();
            }
        }
        private void CreateHeader()
        {
            // No columns means no header at all, although the body may still be built.
            if ((this.Table.Columns != null) && (this.Table.Columns.Count > 0))
            {
                XRTableRow TableRow;
                XRTableCell TableCell;

                // Sum of all column widths; for example, columns of 100, 80 and 120 give 300.
                int width = this.GetTableWidthFromColumns(this.Table.Columns);
                
                //creating table
                XRTable Table = this.GetTable(
                    this.Table.TableName + "_Header", 
                    this.Table.Location.X,
                    this.Table.Location.Y,
                    width, 
                    ReportClasses.Table.HeaderBorderWidth, 
                    this.Table.HeaderBorderColor
                );
    
                // BeginInit and EndInit bracket all changes so the table lays out once; the
                // finally block makes sure EndInit runs even if building a cell throws.
                Table.BeginInit();
                
                try
                {
                    //creating table row
                    TableRow = new XRTableRow();

                    //creating cells
                    for (int i = 0; i < this.Table.Columns.Count; i++)
                    {
                        // Header cells are single-line and take the column's own text and width,
                        // with the table's header alignment.
                        TableCell = GetCell(this.Table.Columns.ElementAt(i).Text, this.Table.Columns.ElementAt(i).Width, false, this.Table.HeaderAlignment);
                        TableRow.Cells.Add(TableCell);
                    }
                    
                    //adding data to tabel/header
                    Table.Rows.Add(TableRow);
                    // Size, position, font and the fixed 22-unit height are applied after the
                    // table joins the header band, replacing the starting bounds from GetTable.
                    this.Table.HeaderBand.Controls.AddRange(new XRControl[] { Table });
                    Table.WidthF = width;
                    Table.LocationF = this.Table.Location;
                    Table.Font = this.Table.HeaderFont;
                    Table.HeightF = 22;
                }
                finally
                {
                    Table.EndInit();
                }

            }
        }
        /// <summary>
        /// Builds the body table from the row definitions; each row is 20 units high, and height
        /// accumulates only for rows that contain cells.
        /// </summary>
        private void CreateTable()
        {
            XRTableRow TableRow;
            XRTableCell TableCell;
            CellDefinition Cell;
            RowDefinition Row;
            int height = 0;
            if ((this.Table.Rows != null) && (this.Table.Rows.Count > 0))
            {
                // The table width still comes from the columns, while each cell below takes its
                // width from its own CellDefinition.
                int width = this.GetTableWidthFromColumns(this.Table.Columns);
                
                //creating table
                XRTable Table = this.GetTable(
                    this.Table.TableName, 
                    this.Table.Location.X, 
                    (this.Table.Location.Y + 22),
                    width,
                    ReportClasses.Table.ContentBorderWidth, 
                    this.Table.ContentBorderColor
                );

                // Two units of left and right padding and none at top or bottom, used for every
                // body cell.
                PaddingInfo padding = new PaddingInfo(2, 2, 0, 0, 100F);
                
                Table.BeginInit();
                try
                {

                    //creating table rows
                    for (int i = 0; i < this.Table.Rows.Count; i++)
                    {
                        Row = this.Table.Rows.ElementAt(i);

                        // A row with no cells produces no XRTableRow and adds no height; for
                        // example, three rows of which one is empty give a height of 40.
                        if (this.Table.Rows.ElementAt(i).CellCount > 0)
                        {
                            TableRow = new XRTableRow();

                            //creating table cells
                            for (int j = 0; j < Row.CellCount; j++)
                            {
                                // j stays below CellCount, so Row.Cell never returns null here.
                                Cell = Row.Cell(j);
                                TableCell = new XRTableCell();
                                TableCell.Multiline = true;
                                // Alignment is chosen from the column index the cell carries, not
                                // from the cell's position in the row.
                                TableCell.TextAlignment = GetAlignmentFromColumnOrDefault(Cell.ColumnIndex);
                                TableCell.Text = Cell.Text;
                                TableCell.WidthF = Cell.Width;
                                TableCell.Padding = padding;
                                TableRow.Cells.Add(TableCell);
                            }

                            height = height + 20;

                            TableRow.HeightF = 20;
                            Table.Rows.Add(TableRow);
                        }
                    }

                    //adding data to table/content
                    this.Table.BodyBand.Controls.AddRange(new XRControl[] { Table });
                    Table.WidthF = width;
                    Table.HeightF = height;
                    PointF point = this.Table.Location;

                    //header geldetect
                    PointF loc = new PointF(point.X, (this.Table.Location.Y + 23));
                    // The body ends up 23 units below the table location, one unit beneath the
                    // 22-unit header; a location of (50, 100) puts the header at y 100 and the
                    // body at y 123.
                    Table.LocationF = loc;
                    Table.Font = this.Table.ContentFont;
                }
                finally
                {
                    Table.EndInit();
                }
            }
        }
        /// <summary>
        /// Returns the table-wide ColumnAlignment when the index is past the last column or the
        /// column's TextAlignment is still -1, and otherwise maps the column's code. For example,
        /// with three columns, index 5 gives the default, while a column set to 64 gives
        /// MiddleRight.
        /// </summary>
        private TextAlignment GetAlignmentFromColumnOrDefault(int ColumnIndex)
        {
            if ((this.Table.Columns.Count > -1) && (ColumnIndex <= (this.Table.Columns.Count - 1)))
            {
                ColumnDefinition Column = this.Table.Columns.ElementAt(ColumnIndex);

                if (Column.TextAlignment == -1)
                {
                    return this.Table.ColumnAlignment;
                }
                else
                {
                    return this.GetTextAlignemtFromInt(Column.TextAlignment);
                }
            }
            else
            {
                return this.Table.ColumnAlignment;
            }
        }
        /// <summary>
        /// Returns 0 for a null or empty list.
        /// </summary>
        private int GetTableWidthFromColumns(List<ColumnDefinition> Columns)
        {
            int result = 0;
            if ((Columns != null) && (Columns.Count > 0))
            {
                for (int i = 0; i < Columns.Count; i++)
                {
                    result = result + Columns.ElementAt(i).Width;
                }
            }
            return result;
        }
        private XRTableCell GetCell(String Text, int Width, bool Multiline, TextAlignment Alignement)
        {
            XRTableCell tableCell = new XRTableCell();
            tableCell.TextAlignment = Alignement;
            tableCell.Text = Text;
            tableCell.Multiline = Multiline;
            tableCell.WidthF = Width;
            return tableCell;
        }
        /// <summary>
        /// The 10-unit height in the bounds is only a starting value; callers set the real width,
        /// height and location afterwards.
        /// </summary>
        private XRTable GetTable(String Name, float x, float y, int tableWidth, int BorderWidth, Color Color)
        {
            RectangleF tableBounds = new RectangleF(x, y, tableWidth, 10);
            
            // Create a table with 0 rows and 0 cells.
            XRTable table = XRTable.CreateTable(tableBounds, 0, 0);
            
            table.BorderWidth = BorderWidth;
            table.BorderColor = Color;
            // Borders are drawn on all four sides of the table.
            table.Borders = DevExpress.XtraPrinting.BorderSide.Left | DevExpress.XtraPrinting.BorderSide.Top | DevExpress.XtraPrinting.BorderSide.Right | DevExpress.XtraPrinting.BorderSide.Bottom;
            
            return table;
        }
        /// <summary>
        /// Maps single-bit integer codes to DevExpress alignments; any other value, such as 0 or 3,
        /// falls back to MiddleLeft.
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
        #endregion
    }
}
