/*
 * Applies a list of parameters to a report through UtilityClass, then turns off the report's own
 * parameter prompt, and reports any thrown exception as false.
 */
using DevExpress.XtraReports.UI;
using DevExpress.XtraPrinting;
using System.Collections;

namespace ReportClasses
{
    class ParameterClass
    {
        internal bool ExecuteParameterList(XtraReport Report, string TemplateFile, ArrayList ParameterList)
        {
            try
            {
                UtilityClass uc = new UtilityClass();
                uc.SetReportParameter(Report, ParameterList);
                Report.RequestParameters = false;

                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
