using System.Collections.Generic;

namespace CalvoMex.EZAnything.Data.Models
{
    /// <summary>
    /// The limits of one door, each table keyed by vehicle age: a row holds from its age up to
    /// the next row's age.
    /// </summary>
    public class ToleranceGroup
    {
        public Dictionary<int, double> UpperTolerances { get; set; } = new Dictionary<int, double>();

        public Dictionary<int, double> LowerTolerances { get; set; } = new Dictionary<int, double>();

        public Dictionary<int, double> UpperWarnings { get; set; } = new Dictionary<int, double>();

        public Dictionary<int, double> LowerWarnings { get; set; } = new Dictionary<int, double>();
    }
}
