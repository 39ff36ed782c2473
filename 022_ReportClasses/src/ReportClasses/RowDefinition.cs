/*
 * Keeps the cells of one body row in the order they were added. CXtraReportTables reads CellCount
 * and fetches the cells by index to build each XRTableRow.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ReportClasses
{
    class RowDefinition
    {
        private List<CellDefinition> cellCollection;

        #region Public Methods
        public RowDefinition()
        {
            this.cellCollection = new List<CellDefinition>();
        }
        internal void Add(CellDefinition aCell)
        {
            this.cellCollection.Add(aCell);
        }
        public int CellCount
        {
            get
            {
                return this.cellCollection.Count;
            }
        }
        internal CellDefinition Cell(int Index)
        {
            // An index outside 0 to CellCount-1 returns null instead of throwing.
            if ((this.cellCollection.Count > 0) && (Index < this.cellCollection.Count) && (Index > -1))
            {
                return this.cellCollection.ElementAt(Index);
            }
            else
            {
                return null;
            }
        }
        #endregion
    }
}
