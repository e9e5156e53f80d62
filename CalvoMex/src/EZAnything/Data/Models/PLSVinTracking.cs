using System.ComponentModel.DataAnnotations;

namespace CalvoMex.EZAnything.Data.Models
{
    /// <summary>
    /// One scanned vehicle (table PLSVinTrackings, keyed by Vin).
    /// </summary>
    public class PLSVinTracking
    {
        [Key]
        public string Vin { get; set; }

        public bool IsScanned { get; set; }

        public bool IsSoftClose { get; set; }

        public int MeasurementCount { get; set; }
    }
}
