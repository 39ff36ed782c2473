/*
 * Builds a picture control for a report from an image file. It scales the given integer position
 * and size by a fixed factor and maps an integer code to an image sizing mode. The control is
 * created once in the constructor and handed out through XrPictureBox.
 */
using System;
using System.Drawing;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;

namespace ReportClasses
{
    public class ReportImage
    {
        private XRPictureBox xrPictureBox;
        /// <summary>
        /// Factor applied to every position and size value; for example, xpos 100 becomes 39.37.
        /// </summary>
        private const Single Inchtomm = 0.3937F;

        public ReportImage(string imageName, int xpos, int ypos, int xwidth, int ywidth, int sizing)
        {
            this.xrPictureBox = new XRPictureBox();
            this.xrPictureBox.Image = Image.FromFile(imageName);
            this.xrPictureBox.LocationF = new PointF(xpos * Inchtomm, ypos * Inchtomm);
            this.xrPictureBox.SizeF = new SizeF(xwidth * Inchtomm, ywidth * Inchtomm);
            this.xrPictureBox.Sizing = GetSizingFromInt(sizing);
        }

        public XRPictureBox XrPictureBox
        {
            get { return this.xrPictureBox; }
        }

        /// <summary>
        /// Codes follow the sizing list on the interface; any other value, such as 8, falls back to
        /// Normal.
        /// </summary>
        private static ImageSizeMode GetSizingFromInt(int sizing)
        {
            switch (sizing)
            {
                case 1:
                    return ImageSizeMode.Normal;
                case 2:
                    return ImageSizeMode.ZoomImage;
                case 4:
                    return ImageSizeMode.AutoSize;
                case 16:
                    return ImageSizeMode.CenterImage;
                case 32:
                    return ImageSizeMode.Squeeze;
                case 64:
                    return ImageSizeMode.StretchImage;
                default:
                    return ImageSizeMode.Normal;
            }
        }
    }
}
