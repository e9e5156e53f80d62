using System;
using System.Collections.Generic;
using System.Linq;

namespace PLS.ResultRow
{
    /// <summary>
    /// The record kept for each vehicle: its model, soft-close cycle, gauge errors and results.
    /// </summary>
    public class ModelLookup
    {
        public string SoftCloseCycle { get; set; }
        public bool VehicleAge { get; set; }
        public List<Helper.GageCCErrors> GageCCErrors { get; set; }
        public List<Helper.GageFCErrors> GageFCErrors { get; set; }
        public EventArgs VehicleDataPreparationEventArgs { get; set; }
        public List<Helper.MeasurementResult> Measurements { get; set; }
        public Helper.ModelInfo ModelInfo { get; set; }
        public string VIN { get; set; }
    }

    public static class Helper
    {
        // The vehicle's gauge errors and results; a new record starts with none.
        public class GageCCErrors { }
        public class GageFCErrors { }
        public class MeasurementResult { }

        public class ModelInfo
        {
            public string Name { get; set; }
            public object ModelNumber { get; set; }
            public object ModelYear { get; set; }
            public object ServerId { get; set; }
            public object Version { get; set; }
        }
    }

    /// <summary>
    /// The verdicts of one measurement type at one door of the vehicle.
    /// </summary>
    public class MeasurementTypeResult
    {
        public List<int> Verdicts { get; } = new List<int>();
        public int Verdict { get; set; }
        public Guid BubbleAngle { get; set; }
        public int TotalMeasurements => Verdicts.Count;

        public double Average() => Verdicts.Count == 0 ? 0 : Verdicts.Average();
    }
}
