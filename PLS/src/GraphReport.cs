/*
 * Builds a landscape report with near-zero margins whose detail band shows a single picture
 * decoded from the given stream, sized to the image itself.
 */
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using System.Drawing;
using System.IO;

namespace PLS
{
    class GraphReport : XtraReport
    {
        private readonly DetailBand Detail;
        private readonly PageHeaderBand PageHeader;
        private readonly PageFooterBand PageFooter;
        private readonly XRPictureBox Picture;

        public GraphReport(Stream s)
        {
            Landscape = true;
            Detail = new DetailBand();
            PageHeader = new PageHeaderBand();
            PageFooter = new PageFooterBand();
            Margins.Left = 1;
            Margins.Right = 1;
            Margins.Top = 1;
            Margins.Bottom = 1;
            Bands.AddRange(new Band[] { Detail, PageHeader, PageFooter });

            Picture = new XRPictureBox();
            // Copying into a new Bitmap gives an image whose pixels no longer depend on s staying
            // open. The two false arguments skip embedded color management and image data
            // validation.
            Image image = new Bitmap(Image.FromStream(s, false, false));


            Picture.Location = new Point(10, 10);
            Picture.Size = new Size(Detail.Width, Detail.Height);
            // AutoSize lets the image's own dimensions replace the size taken from the detail
            // band.
            Picture.Sizing = ImageSizeMode.AutoSize;
            Picture.Image = image;
            Detail.Controls.Add(Picture);
            Picture.AnchorVertical = DevExpress.XtraReports.UI.VerticalAnchorStyles.Both;
        }
    }
}
