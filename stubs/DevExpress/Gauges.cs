// Stand-in for DevExpress.Xpf.Gauges (DevExpress 22.1): the gauges that the project's XAML and code
// set, as inert WPF controls that hold their scales, bars, needles, text and state (no drawing).
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DevExpress.Xpf.Gauges
{
    public class CircularGaugeControl : Control
    {
        public ObservableCollection<ArcScale> Scales { get; } = new ObservableCollection<ArcScale>();
        public bool EnableAnimation { get; set; }
    }

    public class ArcScale : Control
    {
        public double StartValue { get; set; }
        public double EndValue { get; set; } = 100;
        public ObservableCollection<ArcScaleRangeBar> RangeBars { get; } = new ObservableCollection<ArcScaleRangeBar>();
        public ObservableCollection<ArcScaleNeedle> Needles { get; } = new ObservableCollection<ArcScaleNeedle>();
    }

    public class ArcScaleRangeBar : Control
    {
        public double AnchorValue { get; set; }
        /// <summary>
        /// Value is a plain CLR property here, where DevExpress backs it with a dependency
        /// property, so a XAML binding on it fails and setting it redraws nothing.
        /// </summary>
        public double Value { get; set; }
        public ArcScaleRangeBarOptions Options { get; set; }
        public DefaultArcScaleRangeBarPresentation Presentation { get; set; }
    }

    public class ArcScaleRangeBarOptions : DependencyObject
    {
        public double Offset { get; set; }
        public double Thickness { get; set; }
    }

    public class DefaultArcScaleRangeBarPresentation : DependencyObject
    {
        public Brush Fill { get; set; }
    }

    public class ArcScaleNeedle : Control
    {
        public bool IsInteractive { get; set; }
        public double Value { get; set; }
    }

    public class DigitalGaugeControl : Control
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            nameof(Text), typeof(string), typeof(DigitalGaugeControl));

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
    }

    public class StateIndicatorControl : Control
    {
        public static readonly DependencyProperty StateIndexProperty = DependencyProperty.Register(
            nameof(StateIndex), typeof(int), typeof(StateIndicatorControl));

        public int StateIndex { get => (int)GetValue(StateIndexProperty); set => SetValue(StateIndexProperty, value); }
    }
}
