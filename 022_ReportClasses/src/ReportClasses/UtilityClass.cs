/*
 * Copies name/value items into a report's parameters by matching each item's Name to a parameter's
 * Name, stopping at the first match.
 */
using System.Collections;
using System.Linq;

using DevExpress.XtraReports.UI;

namespace ReportClasses
{ 
    #region Public Methods
    #endregion
    #region Private
    class UtilityClass
    {
        internal void SetReportParameter(XtraReport Report, ArrayList ParameterList)
        {
            if((Report != null) && (ParameterList != null))
            {
                for(int i = 0; i < ParameterList.Count; i++)
                {
                    /* find value with matching name in parameter list*/
                    for (int j = 0; j < Report.Parameters.Count; j++)
                    {
                        // Each list entry must be a ConfigurableItem or the cast throws. An item
                        // with no matching parameter is ignored, and when two items share a name
                        // the later one's value wins.
                        ConfigurableItem Item = (ConfigurableItem)ParameterList[i];
                        if (Report.Parameters.ElementAt(j).Name == Item.Name)
                        {
                            Report.Parameters.ElementAt(j).Value = Item.Text;
                            break;
                        }
                    }
                }
            }
        }
    }
    #endregion
}
