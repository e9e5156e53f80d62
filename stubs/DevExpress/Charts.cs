// Stand-in for DevExpress.Xpf.Charts (DevExpress 22.1): the chart, diagrams, axes, series and points
// that the project's XAML and code set, as inert WPF controls that hold what they are given (no
// plotting). ExportToImage writes the chart control as it is drawn on screen.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing.Imaging;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DevExpress.XtraPrinting;

namespace DevExpress.Xpf.Charts
{
    /// <summary>
    /// Chart settings here are plain CLR properties, unlike DevExpress, where they are dependency
    /// properties, so in this stub a XAML binding cannot target them, setting one raises no change
    /// notice and redraws nothing. Only the collections (Series, Points, Titles, Legends, axes,
    /// lines and strips) notify, since they are ObservableCollections.
    /// </summary>
    public enum ScaleType
    {
        Qualitative,
        Numerical
    }

    public enum CrosshairLabelMode
    {
        ShowCommonForAllSeries
    }

    public enum HorizontalPosition
    {
        Left,
        Right
    }

    public enum VerticalPosition
    {
        Top,
        Bottom
    }

    [ContentProperty("Diagram")]
    public class ChartControl : Control
    {
        public Diagram Diagram { get; set; }
        public Legend Legend { get; set; }
        public ObservableCollection<Legend> Legends { get; } = new ObservableCollection<Legend>();
        public ObservableCollection<Title> Titles { get; } = new ObservableCollection<Title>();
        public CrosshairOptions CrosshairOptions { get; set; } = new CrosshairOptions();

        /// <summary>Series are not animated here.</summary>
        public void Animate()
        {
        }

        public void ExportToImage(string filePath)
        {
            using (var stream = File.Create(filePath))
                ExportToImage(stream, new ImageExportOptions(ImageFormat.Png));
        }

        /// <summary>Writes the control as drawn; a chart not laid out yet has no size and writes nothing.</summary>
        public void ExportToImage(Stream stream, ImageExportOptions options)
        {
            int width = (int)Math.Ceiling(ActualWidth), height = (int)Math.Ceiling(ActualHeight);
            if (width <= 0 || height <= 0)
                return;
            var bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(this);
            ImageFormat format = options.Format;
            // Only JPEG and BMP get their own encoder here, and any other format asked for, such
            // as GIF or TIFF, is written as PNG, always at 96 DPI, unlike DevExpress, which writes
            // the format and resolution the options give.
            BitmapEncoder encoder = format.Equals(ImageFormat.Jpeg) ? new JpegBitmapEncoder()
                : format.Equals(ImageFormat.Bmp) || format.Equals(ImageFormat.MemoryBmp) ? new BmpBitmapEncoder()
                : (BitmapEncoder)new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            encoder.Save(stream);
        }
    }

    public class Diagram : Control
    {
        public SeriesCollection Series { get; } = new SeriesCollection();
    }

    public class SeriesCollection : ObservableCollection<Series>
    {
        public void AddRange(IEnumerable<Series> series)
        {
            foreach (var item in series)
                Add(item);
        }
    }

    [ContentProperty("Series")]
    public class XYDiagram2D : Diagram
    {
        public static readonly DependencyProperty SeriesAxisXProperty = DependencyProperty.RegisterAttached(
            "SeriesAxisX", typeof(SecondaryAxisX2D), typeof(XYDiagram2D));

        public static void SetSeriesAxisX(Series series, SecondaryAxisX2D axis)
        {
            series.SetValue(SeriesAxisXProperty, axis);
        }

        public AxisX2D AxisX { get; set; } = new AxisX2D();
        public AxisY2D AxisY { get; set; } = new AxisY2D();
        public ObservableCollection<SecondaryAxisX2D> SecondaryAxesX { get; } = new ObservableCollection<SecondaryAxisX2D>();
        public AxisX2D ActualAxisX => AxisX;
        public AxisY2D ActualAxisY => AxisY;
        public bool EnableAxisXNavigation { get; set; }
        public bool EnableAxisYNavigation { get; set; }
    }

    [ContentProperty("Series")]
    public class SimpleDiagram2D : Diagram
    {
    }

    public class Axis2D : Control
    {
        public Range WholeRange { get; set; }
        public Range VisualRange { get; set; }
        public Range ActualWholeRange => WholeRange ?? (WholeRange = new Range());
        public Range ActualVisualRange => VisualRange ?? (VisualRange = new Range());
        public ObservableCollection<ConstantLine> ConstantLinesInFront { get; } = new ObservableCollection<ConstantLine>();
        public ObservableCollection<Strip> Strips { get; } = new ObservableCollection<Strip>();
        public AxisTitle Title { get; set; }
        public AxisLabel Label { get; set; } = new AxisLabel();
    }

    public class AxisX2D : Axis2D
    {
    }

    public class AxisY2D : Axis2D
    {
    }

    public class SecondaryAxisX2D : AxisX2D
    {
    }

    /// <summary>The limits of an axis; null limits are set automatically from the data.</summary>
    public class Range : DependencyObject
    {
        public object MinValue { get; set; }
        public object MaxValue { get; set; }

        public void SetAuto()
        {
            MinValue = null;
            MaxValue = null;
        }
    }

    public class AxisTitle : ContentControl
    {
    }

    public class AxisLabel : Control
    {
        public string TextPattern { get; set; }
    }

    public class Title : ContentControl
    {
    }

    public class Legend : Control
    {
        public bool Visible { get; set; } = true;
        public HorizontalPosition HorizontalPosition { get; set; }
        public VerticalPosition VerticalPosition { get; set; }
    }

    public class CrosshairOptions : DependencyObject
    {
        public CrosshairLabelMode CrosshairLabelMode { get; set; }
        public bool ShowArgumentLabels { get; set; } = true;
        public bool ShowCrosshairLabels { get; set; } = true;
    }

    public class ConstantLine : Control
    {
        public object Value { get; set; }
        public Brush Brush { get; set; }
        public bool Visible { get; set; } = true;
        public ConstantLineTitle Title { get; set; }
        public string LegendText { get; set; }
        public LineStyle LineStyle { get; set; }
    }

    public class ConstantLineTitle : ContentControl
    {
        public bool Visible { get; set; } = true;
    }

    public class Strip : Control
    {
        public object MinLimit { get; set; }
        public object MaxLimit { get; set; }
        public bool Visible { get; set; } = true;
    }

    public class LineStyle : DependencyObject
    {
        public LineStyle()
        {
        }

        public LineStyle(int thickness)
        {
            Thickness = thickness;
        }

        public int Thickness { get; set; } = 1;
    }

    public class Series : Control
    {
        public ObservableCollection<SeriesPoint> Points { get; } = new ObservableCollection<SeriesPoint>();
        public string DisplayName { get; set; }
        public ScaleType ArgumentScaleType { get; set; }
        public Brush Brush { get; set; }
        public SeriesLabel Label { get; set; } = new SeriesLabel();
        public bool LabelsVisibility { get; set; }
        public string CrosshairLabelPattern { get; set; }
        public string LegendTextPattern { get; set; }
        public string ToolTipSeriesPattern { get; set; }
        public bool ShowInLegend { get; set; } = true;
        public bool Visible { get; set; } = true;
        public string ArgumentDataMember { get; set; }
        public string ValueDataMember { get; set; }
        public object DataSource { get; set; }
        public bool? CrosshairEnabled { get; set; }
    }

    public class SeriesLabel : Control
    {
        public int Indent { get; set; }
        public string TextPattern { get; set; }
    }

    public class SeriesPoint : DependencyObject
    {
        public SeriesPoint()
        {
        }

        public SeriesPoint(string argument, double value)
        {
            Argument = argument;
            Value = value;
        }

        public SeriesPoint(double argument)
            : this(argument, 0)
        {
        }

        public SeriesPoint(double argument, double value)
            : this(Convert.ToString(argument), value)
        {
            NumericalArgument = argument;
        }

        /// <summary>
        /// The date is kept only as text in Argument, unlike DevExpress, which also keeps it as
        /// DateTimeArgument.
        /// </summary>
        public SeriesPoint(DateTime argument, double value)
            : this(Convert.ToString(argument), value)
        {
        }

        public string Argument { get; set; }
        public double NumericalArgument { get; set; }
        public double Value { get; set; }
    }

    public class Bar2DModel
    {
    }

    public class BorderlessSimpleBar2DModel : Bar2DModel
    {
    }

    public class BarSideBySideSeries2D : Series
    {
        public double BarWidth { get; set; } = 0.6;
        public Bar2DModel Model { get; set; }
    }

    public class BarSideBySideStackedSeries2D : BarSideBySideSeries2D
    {
        public object StackedGroup { get; set; }
    }

    public class BarSideBySideFullStackedSeries2D : BarSideBySideStackedSeries2D
    {
    }

    public class LineSeries2D : Series
    {
        public LineStyle LineStyle { get; set; }
        public bool? MarkerVisible { get; set; }
        public int MarkerSize { get; set; }
    }

    public class SplineSeries2D : LineSeries2D
    {
    }

    public class PointSeries2D : Series
    {
    }

    public class PieSeries2D : Series
    {
    }
}
