using System;
using System.Runtime.InteropServices;

namespace InterfaceDefinition
{
    //The interface made visible to client
    [Guid("90630E5B-CE48-424F-9A6B-AECD6749CDD9"), ComVisible(true)]
    public interface IReportConfigurable
    {
        int SettingCount { get; }
        bool SetTemplate(string FileName);
        void SetLandscape();
        bool SetSettingValue(string Identifier, string Value);
        void ViewReport();
        void PrintToPrinter(string PrinterName, bool ShowPrintDialog);
        bool PrintToFile(string FileName, string FileFormat, bool ShowPrintDialog);
        bool ExecuteParameters();
        /// <summary>
        /// Alignment arguments use the flags 1/2/4 top, 16/32/64 middle and 256/512/1024 bottom,
        /// each row ordered left, center, right.
        /// </summary>
        bool AddTable(string TableName, string Band, int xpos, int ypos, int HeaderAlignment, int ColumnAlignment);
        bool AddTableWithHeader(string TableName, string HeaderBand, string BodyBand, int xpos, int ypos, int HeaderAlignment, int ColumnAlignment);
        /// <summary>
        /// Style is one of 0 regular, 1 bold, 2 italic, 4 underline or 8 strikeout; these are not
        /// combined.
        /// </summary>
        bool AddTableHeaderFont(string TableName, string FontName, int FontSize, int Style);
        bool AddTableBodyFont(string TableName, string FontName, int FontSize, int Style);
        /// <summary>
        /// Color is packed BGR, with red in the low byte.
        /// </summary>
        bool AddTableHeaderBorderColor(string TableName, int Color);
        bool AddTableBodyBorderColor(string TableName, int Color);
        /// <summary>
        /// The border width is shared by all tables rather than kept per table.
        /// </summary>
        bool AddTableHeaderBorderWidth(string TableName, int BorderWidth);
        bool AddTableBodyBorderWidth(string TableName, int BorderWidth);
        /// <summary>
        /// Returns the new zero-based row index, to be passed as Row to AddCellValue.
        /// </summary>
        int AddTableRow(string TableName);
        /// <summary>
        /// Returns the new zero-based column index; add columns before cells so that cells get
        /// their width.
        /// </summary>
        int AddColumn(string TableName, string Title, int Width);
        bool AddCellValue(string TableName, int Row, int Column, string Value);
        void ExecuteTables();
        /// <summary>
        /// Add an image to the definitive layout of the report before rendering - each object added here can be seen as an repository
        /// </summary>
        /// <param name="sizing">1 = Normal, 2 = Zoom, 4 = AutoSize, 16 = CenterImage, 32 = Squeeze, 64 = Stretch</param>
        /// <returns>true for correct execution</returns>
        bool AddImage(string ImageName, string Band, int xpos, int ypos, int xwidth, int ywidth, int sizing);
        bool SetColumnAlignment(string TableName, int Column, int ColumnAlignment);
        /// <summary>
        /// This should be called in order to immediately release the Report memory.
        /// </summary>
        /// <returns>True for correct execution, false if not.</returns>
        bool DisposeReport();
    }

}
