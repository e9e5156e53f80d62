/*
 * Describes a saved set of graph queries. Each definition pairs a selection mode with a list of
 * measurement types, models or door locations, and adds optional sample, day and age limits and
 * drawing options.
 */
using System.Collections.Generic;

namespace PLS.Data.Models
{
    public class GraphQuerySettingsFile
    {
        /// <summary>
        /// Starts as an empty list, so callers can add queries without a null check unless it is
        /// replaced with null.
        /// </summary>
        public List<GraphQueryDefinition> Queries { get; set; } = new List<GraphQueryDefinition>();
    }

    public class GraphQueryDefinition
    {
        public string ChartID { get; set; }

        public string Name { get; set; }

        public SelectionMode MeasurementTypeMode { get; set; }

        public List<string> MeasurementType { get; set; } = new List<string>();

        public SelectionMode ModelMode { get; set; }

        public List<string> Model { get; set; } = new List<string>();

        public SelectionMode DoorLocationMode { get; set; }

        public List<string> DoorLocation { get; set; } = new List<string>();

        /// <summary>
        /// These limits are nullable, so an absent value stays null instead of reading as 0.
        /// </summary>
        public int? MaxSamples { get; set; }

        public int? MaxDays { get; set; }

        public int? MinAge { get; set; }

        public int? MaxAge { get; set; }

        public GraphType GraphType { get; set; }

        public int? MarkerSize { get; set; }

        public int? LineThickness { get; set; }
    }
}
