// Stand-in for DevExpress.XtraReports.UI and DevExpress.XtraPrinting (DevExpress 22.1): the report of
// bands and picture boxes that PLS's GraphReport builds, and the print tool that previews it. The
// preview is a plain window that shows the report's pictures; there is no page layout or printing.
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using DevExpress.XtraPrinting;
using Image = System.Drawing.Image;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;

namespace DevExpress.XtraPrinting
{
    public enum ImageSizeMode
    {
        Normal,
        AutoSize
    }

    public class ImageExportOptions
    {
        public ImageExportOptions(ImageFormat format)
        {
            Format = format;
        }

        public ImageFormat Format { get; set; }
    }
}

namespace DevExpress.XtraReports.UI
{
    public enum VerticalAnchorStyles
    {
        None,
        Both
    }

    public class XRControl
    {
        public Point Location { get; set; }
        public virtual Size Size { get; set; }
    }

    public class XRPictureBox : XRControl
    {
        private Image image;

        public ImageSizeMode Sizing { get; set; }
        public VerticalAnchorStyles AnchorVertical { get; set; }

        /// <summary>With ImageSizeMode.AutoSize the box takes the size of its image.</summary>
        public Image Image
        {
            get { return image; }
            set
            {
                image = value;
                if (Sizing == ImageSizeMode.AutoSize && value != null)
                    Size = value.Size;
            }
        }
    }

    public class XRControlCollection : Collection<XRControl>
    {
    }

    public class Band
    {
        public XRControlCollection Controls { get; } = new XRControlCollection();
        public int Height { get; set; }
        public int Width { get; set; }
    }

    public class DetailBand : Band
    {
    }

    public class PageHeaderBand : Band
    {
    }

    public class PageFooterBand : Band
    {
    }

    public class BandCollection : Collection<Band>
    {
        public void AddRange(Band[] bands)
        {
            foreach (var band in bands)
                Add(band);
        }
    }

    public class XtraReport
    {
        public bool Landscape { get; set; }
        public Margins Margins { get; set; } = new Margins();
        public BandCollection Bands { get; } = new BandCollection();

        /// <summary>The document is the bands as they stand; the preview reads them directly.</summary>
        public void CreateDocument()
        {
        }

        /// <summary>
        /// DevExpress builds the pages here, in the background when asked; this stub ignores the
        /// flag.
        /// </summary>
        public void CreateDocument(bool buildPagesInBackground)
        {
            CreateDocument();
        }
    }

    public class ReportPrintTool
    {
        public ReportPrintTool(XtraReport report)
            : this(report, true)
        {
        }

        public ReportPrintTool(XtraReport report, bool createDocument)
        {
            Report = report;
            if (createDocument)
                report.CreateDocument(false);
        }

        public XtraReport Report { get; }

        /// <summary>Shows the report's pictures, band by band, in a modal window.</summary>
        public void ShowPreviewDialog()
        {
            // DevExpress opens a paged preview with printing and export. This window only stacks
            // each band's picture images at natural size, ignoring locations, band heights,
            // margins and all other controls.
            var pages = new StackPanel();
            foreach (var band in Report.Bands)
                foreach (var control in band.Controls)
                    if (control is XRPictureBox picture && picture.Image != null)
                        pages.Children.Add(new System.Windows.Controls.Image { Source = ToBitmapSource(picture.Image), Stretch = System.Windows.Media.Stretch.None });
            new Window
            {
                Title = "Preview",
                Content = new ScrollViewer { Content = pages, HorizontalScrollBarVisibility = ScrollBarVisibility.Auto },
                Width = Report.Landscape ? 1100 : 850,
                Height = Report.Landscape ? 850 : 1100
            }.ShowDialog();
        }

        private static BitmapSource ToBitmapSource(Image image)
        {
            using (var stream = new MemoryStream())
            {
                image.Save(stream, ImageFormat.Png);
                stream.Position = 0;
                return BitmapFrame.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            }
        }
    }
}
