/*
 * Describes one table column: header text, name, width and a text alignment code. Text and Width
 * feed the header cells and the table width in CXtraReportTables. TextAlignment starts at -1,
 * which CXtraReportTables treats as "use the table's default column alignment".
 */
using System;

namespace ReportClasses
{
    #region Public
    public class ColumnDefinition
    {
        /// <summary>
        /// These public fields back the properties below, so writing either a field or its property
        /// changes the same value.
        /// </summary>
        public String text;
        public String name;
        public int width;

        private String Title;
        private int textalignment;
        
        public ColumnDefinition(String Title)
        {
            this.Title = Title;
            this.textalignment = -1;
        }

        public int Width { 
            get 
            {
                return this.width;
            }
            set
            {
                this.width = value;
            }
        }
        public String Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }
        public String Text
        {
            get
            {
                return this.text;
            }
            set
            {
                this.text = value;
            }
        }
        public int TextAlignment
        {
            get
            {
                return this.textalignment;
            }
            set
            {
                this.textalignment = value;
            }
        }
    }
    #endregion
    #region Private
    #endregion
    #region Internal
    #endregion

}
