/*
 * Defines a fixed report built in code. The constructor creates a detail band plus a page header
 * and page footer, each 30 units high, and places a bold 15-point Tahoma label reading Hello,
 * World! in the detail band. Instances need no layout file to produce output.
 */
using System;
using System.Collections.Generic;

namespace ReportEngine
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.InteropServices;

    using DevExpress.XtraPrinting;
    using DevExpress.XtraReports.UI;

    [ComVisible(false)]
    public class PDRTemplateReporter : XtraReport
    {
        private DetailBand Detail;
        private PageHeaderBand PageHeader;
        private PageFooterBand PageFooter;
        private TopMarginBand topMarginBand1;
        private DetailBand detailBand1;
        private BottomMarginBand bottomMarginBand1;
        private XRLabel HelloWorldLabel;
        public PDRTemplateReporter()
        {
            // Creates the report's bands.
            Detail = new DetailBand();
            PageHeader = new PageHeaderBand();
            PageFooter = new PageFooterBand();
            // Sets the heights of the PageHeader and PageFooter.
            PageHeader.Height = PageFooter.Height = 30;
            // Adds the Detail, PageHeader and PageFooter bands to the report.
            Bands.AddRange(new Band[] { Detail, PageHeader, PageFooter });

            // Creates a label to show the Hello, World! text
            HelloWorldLabel = new XRLabel();
            HelloWorldLabel.Text = "Hello, World!";
            HelloWorldLabel.Font = new Font("Tahoma", 15, FontStyle.Bold);
            // The label is added without an explicit position or size, so it uses the control's
            // defaults.
            Detail.Controls.Add(HelloWorldLabel);
        }

       #region Private Methods
        private void InitializeComponent()
        {
            this.topMarginBand1 = new DevExpress.XtraReports.UI.TopMarginBand();
            this.detailBand1 = new DevExpress.XtraReports.UI.DetailBand();
            this.bottomMarginBand1 = new DevExpress.XtraReports.UI.BottomMarginBand();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // topMarginBand1
            // 
            this.topMarginBand1.Name = "topMarginBand1";
            // 
            // detailBand1
            // 
            this.detailBand1.Name = "detailBand1";
            // 
            // bottomMarginBand1
            // 
            this.bottomMarginBand1.Name = "bottomMarginBand1";
            // 
            // Template
            // 
            this.Bands.AddRange(new DevExpress.XtraReports.UI.Band[] {
            this.topMarginBand1,
            this.detailBand1,
            this.bottomMarginBand1});
            this.Version = "10.2";
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion
    }
}
