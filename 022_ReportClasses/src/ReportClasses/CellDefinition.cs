/*
 * Holds one body cell's text, its width and the index of the column it belongs to. The values are
 * fixed at construction and only readable afterwards; CXtraReportTables reads them when building
 * table rows.
 */
using System;

namespace ReportClasses
{
    class CellDefinition
    {
        private String text;
        private int width;
        private int columnindex;

        #region Public Methods
        public CellDefinition(String Text, int Width, int ColumnIndex)
        {
            // An empty string is stored as a single space; null is kept as given.
            if (Text == "")
            {
                this.text = " ";
            }
            else
            {
                this.text = Text;
            }
            this.width = Width;
            this.columnindex = ColumnIndex;
        }
        public String Text { get { return this.text; } }
        public int Width { get { return this.width; } }
        public int ColumnIndex { get { return this.columnindex; } }
        #endregion 
    }
}
