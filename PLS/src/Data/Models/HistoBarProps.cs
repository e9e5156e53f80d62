/*
 * Holds the data for one bar: two bounds, First and Last, plus a Value and its ToolTip text, all
 * set by the constructor and writable afterwards.
 */
namespace PLS.Data.Models
{
    public class HistoBarProps
    {
        public double First { get; set; }
        public double Last { get; set; }
        public double Value { get; set; }

        public string ToolTip { get; set; }

        public HistoBarProps(double first, double last, double value, string tooltip)
        {
            First = first;
            Last = last;
            Value = value;
            ToolTip = tooltip;
        }
    }
}
