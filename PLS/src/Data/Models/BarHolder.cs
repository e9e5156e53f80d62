/*
 * Groups chart bar series for one model into six lists: LF, LR, RF, RR, TK and HD. The constructor
 * sets only Model, so every series list stays null until a caller assigns it.
 */
using CalvoMex.EZAnything.Data.Models;

using DevExpress.Xpf.Charts;

using System.Collections.Generic;

namespace PLS.Data.Models
{
    public class BarHolder
    {
        public CalvoMex.EZAnything.Data.Models.Model Model { get; set; }

        public List<BarSideBySideSeries2D> LFSeries { get; set; }

        public List<BarSideBySideSeries2D> LRSeries { get; set; }

        public List<BarSideBySideSeries2D> RFSeries { get; set; }

        public List<BarSideBySideSeries2D> RRSeries { get; set; }

        public List<BarSideBySideSeries2D> TKSeries { get; set; }

        public List<BarSideBySideSeries2D> HDSeries { get; set; }

        public BarHolder(CalvoMex.EZAnything.Data.Models.Model model)
        {
            Model = model;
        }
    }
}
