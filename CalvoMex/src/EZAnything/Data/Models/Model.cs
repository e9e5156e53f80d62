/*
 * Holds a vehicle model's per-door configuration and answers lookups by DoorLocation. Each door
 * feature is six parallel properties (LHFR, LHRR, RHFR, RHRR, Hood, Trunk), and each lookup
 * switches on the location to pick one. Any second name of a door (LF, LeftFront, ...) has the
 * same value and lands in the same case, while None, combined flags and the other places fall to
 * the default. Limits come from a ToleranceGroup per door whose tables are keyed by an int row:
 * the Overwrite methods write a row by profile index, and the limit getters read the row for a
 * given age.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;

namespace CalvoMex.EZAnything.Data.Models
{
    /// <summary>
    /// A vehicle model: which VINs belong to it (VinMask), and per door whether it is measured,
    /// how, its radius, names, images, profile and limits.
    /// </summary>
    public class Model
    {
        public string Id { get; set; }

        public string DisplayName { get; set; }

        /// <summary>
        /// One entry per VIN character, each followed by '-': "?" takes any character, otherwise
        /// the VIN character must be one of the entry's characters, in any case. "A-?-1-" matches
        /// "AX1" and no VIN of another length.
        /// </summary>
        public string VinMask { get; set; }

        public string AsString { get; set; }

        public int MeasurementCount { get; set; }

        // Held as object so that Model loads where WPF is not present (the tests run on Mono).
        private object vehicleImage;

        public BitmapImage VehicleImage
        {
            get => (BitmapImage)vehicleImage;
            set => vehicleImage = value;
        }

        public string VehicleImageString { get; set; }

        public string Custom1 { get; set; }

        public string Custom2 { get; set; }

        public string Custom3 { get; set; }

        /// <summary>
        /// The model number and release data that the AIIS result rows carry; the spec sets none.
        /// </summary>
        public ModelNumberInfo ModelNumber { get; set; } = new ModelNumberInfo();
        public string Year { get; set; }
        public string ServerId { get; set; }
        public string Version { get; set; }

        /// <summary>
        /// Holds the model name for ModelNumber, which starts as an empty instance, so callers can
        /// set ModelName without a null check.
        /// </summary>
        public class ModelNumberInfo
        {
            public string ModelName { get; set; }
        }

        /// <summary>
        /// Read by HasLocationEnabled; a place other than the six doors reads as disabled.
        /// </summary>
        public bool IsLHFREnabled { get; set; }
        public bool IsLHRREnabled { get; set; }
        public bool IsRHFREnabled { get; set; }
        public bool IsRHRREnabled { get; set; }
        public bool IsHoodEnabled { get; set; }
        public bool IsTrunkEnabled { get; set; }

        /// <summary>
        /// Read by HaasWindowEnabled and written by OverwriteWindowEnabled, which both ignore
        /// places other than the six doors.
        /// </summary>
        public bool IsLHFRWindowEnabled { get; set; }
        public bool IsLHRRWindowEnabled { get; set; }
        public bool IsRHFRWindowEnabled { get; set; }
        public bool IsRHRRWindowEnabled { get; set; }
        public bool IsHoodWindowEnabled { get; set; }
        public bool IsTrunkWindowEnabled { get; set; }

        /// <summary>
        /// Model has no lookup by DoorLocation for these modes, so callers read the property for
        /// the door directly.
        /// </summary>
        public DoorMode LHFRMode { get; set; }
        public DoorMode LHRRMode { get; set; }
        public DoorMode RHFRMode { get; set; }
        public DoorMode RHRRMode { get; set; }
        public DoorMode HoodMode { get; set; }
        public DoorMode TrunkMode { get; set; }

        /// <summary>
        /// Read by GetDoorRadiusByDoorLocation (times a scale) and written by SetRadius; window
        /// radii are kept apart in windowRadii.
        /// </summary>
        public double LHFRRadius { get; set; }
        public double LHRRRadius { get; set; }
        public double RHFRRadius { get; set; }
        public double RHRRRadius { get; set; }
        public double HoodRadius { get; set; }
        public double TrunkRadius { get; set; }

        /// <summary>
        /// Returned by DoorDisplayName; a door whose name is unset yields null there, not the enum
        /// name.
        /// </summary>
        public string LHFRDisplayName { get; set; }
        public string LHRRDisplayName { get; set; }
        public string RHFRDisplayName { get; set; }
        public string RHRRDisplayName { get; set; }
        public string HoodDisplayName { get; set; }
        public string TrunkDisplayName { get; set; }

        /// <summary>
        /// Each starts as an empty group so the limit getters find tables; assigning null makes
        /// that door's getters return 0 and its Overwrite calls do nothing.
        /// </summary>
        public ToleranceGroup LHFRToleranceGroup { get; set; } = new ToleranceGroup();
        public ToleranceGroup LHRRToleranceGroup { get; set; } = new ToleranceGroup();
        public ToleranceGroup RHFRToleranceGroup { get; set; } = new ToleranceGroup();
        public ToleranceGroup RHRRToleranceGroup { get; set; } = new ToleranceGroup();
        public ToleranceGroup HoodToleranceGroup { get; set; } = new ToleranceGroup();
        public ToleranceGroup TrunkToleranceGroup { get; set; } = new ToleranceGroup();

        /// <summary>
        /// DoorImage turns these into a Uri, relative or absolute; null or empty means no image.
        /// </summary>
        public string LHFRImageString { get; set; }
        public string LHRRImageString { get; set; }
        public string RHFRImageString { get; set; }
        public string RHRRImageString { get; set; }
        public string HoodImageString { get; set; }
        public string TrunkImageString { get; set; }

        public string LHFRWindowImageString { get; set; }
        public string LHRRWindowImageString { get; set; }
        public string RHFRWindowImageString { get; set; }
        public string RHRRWindowImageString { get; set; }
        public string HoodWindowImageString { get; set; }
        public string TrunkWindowImageString { get; set; }

        public string LHFRSpeedPodProfile { get; set; }
        public string LHRRSpeedPodProfile { get; set; }
        public string RHFRSpeedPodProfile { get; set; }
        public string RHRRSpeedPodProfile { get; set; }
        public string HoodSpeedPodProfile { get; set; }
        public string TrunkSpeedPodProfile { get; set; }

        public string LFAisPass { get; set; }
        public string LRAisPass { get; set; }
        public string RFAisPass { get; set; }
        public string RRAisPass { get; set; }
        public string HoodAisPass { get; set; }
        public string TrunkAisPass { get; set; }
        public string LFAisFail { get; set; }
        public string LRAisFail { get; set; }
        public string RFAisFail { get; set; }
        public string RRAisFail { get; set; }
        public string HoodAisFail { get; set; }
        public string TrunkAisFail { get; set; }
        public string LFWAisPass { get; set; }
        public string LRWAisPass { get; set; }
        public string RFWAisPass { get; set; }
        public string RRWAisPass { get; set; }
        public string HoodWAisPass { get; set; }
        public string TrunkWAisPass { get; set; }
        public string LFWAisFail { get; set; }
        public string LRWAisFail { get; set; }
        public string RFWAisFail { get; set; }
        public string RRWAisFail { get; set; }
        public string HoodWAisFail { get; set; }
        public string TrunkWAisFail { get; set; }

        /// <summary>
        /// Filled by SetWindowRadius and read by WindowRadius; unlike the door radii it takes any
        /// DoorLocation value, combined flags included.
        /// </summary>
        private readonly Dictionary<DoorLocation, double> windowRadii = new Dictionary<DoorLocation, double>();

        /// <summary>
        /// Splits the mask into one entry per VIN character and checks each position. Trace
        /// "A-?-1-" against "ax1": Trim then TrimEnd drop the trailing '-', Split gives
        /// ["A","?","1"], the lengths match at 3, 'a' is in "A", "?" skips, '1' is in "1", so it
        /// returns true. An empty entry, as in "A--1", holds no character and never matches; an
        /// entry "AB" accepts A or B.
        /// </summary>
        public bool MatchesMask(string vin)
        {
            // A null or empty mask matches nothing, and so does a null VIN.
            if (string.IsNullOrEmpty(VinMask) || vin == null)
                return false;

            // TrimEnd removes every trailing '-', so "A-?--" also gives two entries; the VIN is
            // not trimmed, so surrounding spaces change its length and fail the next check.
            string[] entries = VinMask.Trim().TrimEnd('-').Split('-');
            if (entries.Length != vin.Length)
                return false;

            for (int i = 0; i < entries.Length; i++)
            {
                // Both sides go through ToUpperInvariant, so case never matters.
                if (entries[i] != "?" && entries[i].ToUpperInvariant().IndexOf(char.ToUpperInvariant(vin[i])) < 0)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// The door's limit for a vehicle of the given age: the row with the largest age key not
        /// above it. 0 when the door has no such row (0 means the limit is not set).
        /// </summary>
        public double UpperTolerance(DoorLocation location, double age = 0) => RowFor(ToleranceGroupAt(location)?.UpperTolerances, age);

        public double LowerTolerance(DoorLocation location, double age = 0) => RowFor(ToleranceGroupAt(location)?.LowerTolerances, age);

        public double UpperWarning(DoorLocation location, double age = 0) => RowFor(ToleranceGroupAt(location)?.UpperWarnings, age);

        public double LowerWarning(DoorLocation location, double age = 0) => RowFor(ToleranceGroupAt(location)?.LowerWarnings, age);

        /// <summary>
        /// Writes the tolerance, widened from float to double, into the row keyed by profileIndex.
        /// Because the getters treat row keys as ages, a row written at index 2 is the one read for
        /// ages from 2 up to the next larger key.
        /// </summary>
        public void OverwriteUpperTolerance(DoorLocation location, float tolerance, int profileIndex) => SetRow(location, g => g.UpperTolerances, profileIndex, tolerance);

        public void OverwriteLowerTolerance(DoorLocation location, float tolerance, int profileIndex) => SetRow(location, g => g.LowerTolerances, profileIndex, tolerance);

        public void OverwriteUpperWarning(DoorLocation location, float warning, int profileIndex) => SetRow(location, g => g.UpperWarnings, profileIndex, warning);

        public void OverwriteLowerWarning(DoorLocation location, float warning, int profileIndex) => SetRow(location, g => g.LowerWarnings, profileIndex, warning);

        /// <summary>
        /// Picks the row with the largest key not above age. With rows {0: 5, 3: 4, 6: 3}, age 4
        /// keeps keys 0 and 3 and returns 4, age 6 returns 3, and age -1 keeps none and returns 0,
        /// as does a null table. Fractional ages compare against the int keys, so 2.9 picks row 0
        /// and returns 5.
        /// </summary>
        private static double RowFor(Dictionary<int, double> rows, double age)
        {
            if (rows == null)
                return 0;
            var keys = rows.Keys.Where(k => k <= age).ToList();
            return keys.Count == 0 ? 0 : rows[keys.Max()];
        }

        /// <summary>
        /// Adds or replaces the row through the dictionary indexer; for a place without a group
        /// (not one of the six doors) the value is dropped.
        /// </summary>
        private void SetRow(DoorLocation location, Func<ToleranceGroup, Dictionary<int, double>> table, int row, double value)
        {
            var group = ToleranceGroupAt(location);
            if (group != null)
                table(group)[row] = value;
        }

        /// <summary>
        /// Matches exact values only: a second name such as LF or LeftFront hits the LHFR case,
        /// while a combination like LHFR|RHFR, the Left/Right/Front/Rear flags or None returns
        /// null.
        /// </summary>
        private ToleranceGroup ToleranceGroupAt(DoorLocation location)
        {
            switch (location)
            {
                case DoorLocation.LHFR: return LHFRToleranceGroup;
                case DoorLocation.LHRR: return LHRRToleranceGroup;
                case DoorLocation.RHFR: return RHFRToleranceGroup;
                case DoorLocation.RHRR: return RHRRToleranceGroup;
                case DoorLocation.Hood: return HoodToleranceGroup;
                case DoorLocation.Trunk: return TrunkToleranceGroup;
                default: return null;
            }
        }

        public bool HasLocationEnabled(DoorLocation location)
        {
            switch (location)
            {
                case DoorLocation.LHFR: return IsLHFREnabled;
                case DoorLocation.LHRR: return IsLHRREnabled;
                case DoorLocation.RHFR: return IsRHFREnabled;
                case DoorLocation.RHRR: return IsRHRREnabled;
                case DoorLocation.Hood: return IsHoodEnabled;
                case DoorLocation.Trunk: return IsTrunkEnabled;
                default: return false;
            }
        }

        public bool HaasWindowEnabled(DoorLocation location)
        {
            switch (location)
            {
                case DoorLocation.LHFR: return IsLHFRWindowEnabled;
                case DoorLocation.LHRR: return IsLHRRWindowEnabled;
                case DoorLocation.RHFR: return IsRHFRWindowEnabled;
                case DoorLocation.RHRR: return IsRHRRWindowEnabled;
                case DoorLocation.Hood: return IsHoodWindowEnabled;
                case DoorLocation.Trunk: return IsTrunkWindowEnabled;
                default: return false;
            }
        }

        /// <summary>
        /// Places other than the six doors fall through the switch and change nothing.
        /// </summary>
        public void OverwriteWindowEnabled(DoorLocation location, bool enabled)
        {
            switch (location)
            {
                case DoorLocation.LHFR: IsLHFRWindowEnabled = enabled; break;
                case DoorLocation.LHRR: IsLHRRWindowEnabled = enabled; break;
                case DoorLocation.RHFR: IsRHFRWindowEnabled = enabled; break;
                case DoorLocation.RHRR: IsRHRRWindowEnabled = enabled; break;
                case DoorLocation.Hood: IsHoodWindowEnabled = enabled; break;
                case DoorLocation.Trunk: IsTrunkWindowEnabled = enabled; break;
            }
        }

        /// <summary>
        /// Falls back to the enum name only for places that are not one of the six doors. A value
        /// with several names may print as any of them, and a combination such as LHFR|RHFR (3)
        /// matches no member and prints as "3".
        /// </summary>
        public string DoorDisplayName(DoorLocation location)
        {
            switch (location)
            {
                case DoorLocation.LHFR: return LHFRDisplayName;
                case DoorLocation.LHRR: return LHRRDisplayName;
                case DoorLocation.RHFR: return RHFRDisplayName;
                case DoorLocation.RHRR: return RHRRDisplayName;
                case DoorLocation.Hood: return HoodDisplayName;
                case DoorLocation.Trunk: return TrunkDisplayName;
                default: return location.ToString();
            }
        }

        /// <summary>
        /// The door's image, or null when the model names none.
        /// </summary>
        public BitmapImage DoorImage(DoorLocation location)
        {
            string path;
            switch (location)
            {
                case DoorLocation.LHFR: path = LHFRImageString; break;
                case DoorLocation.LHRR: path = LHRRImageString; break;
                case DoorLocation.RHFR: path = RHFRImageString; break;
                case DoorLocation.RHRR: path = RHRRImageString; break;
                case DoorLocation.Hood: path = HoodImageString; break;
                case DoorLocation.Trunk: path = TrunkImageString; break;
                default: path = null; break;
            }
            // A null or empty path yields null; any other string becomes a Uri of kind
            // RelativeOrAbsolute and a new BitmapImage on each call.
            return string.IsNullOrEmpty(path) ? null : new BitmapImage(new Uri(path, UriKind.RelativeOrAbsolute));
        }

        /// <summary>
        /// Uses string ==, an ordinal comparison where null equals null, so a door with no profile
        /// set matches a null profileName.
        /// </summary>
        public bool UsesProfileAtLocation(string profileName, DoorLocation location)
        {
            switch (location)
            {
                case DoorLocation.LHFR: return LHFRSpeedPodProfile == profileName;
                case DoorLocation.LHRR: return LHRRSpeedPodProfile == profileName;
                case DoorLocation.RHFR: return RHFRSpeedPodProfile == profileName;
                case DoorLocation.RHRR: return RHRRSpeedPodProfile == profileName;
                case DoorLocation.Hood: return HoodSpeedPodProfile == profileName;
                case DoorLocation.Trunk: return TrunkSpeedPodProfile == profileName;
                default: return false;
            }
        }

        /// <summary>
        /// The door's radius times scale; 0 for a place that is no door.
        /// </summary>
        public double GetDoorRadiusByDoorLocation(DoorLocation location, int scale)
        {
            // Multiplies the stored radius by scale: an LHFR radius of 0.85 with scale 1000 gives
            // 850, and scale 1 returns the radius as stored.
            switch (location)
            {
                case DoorLocation.LHFR: return LHFRRadius * scale;
                case DoorLocation.LHRR: return LHRRRadius * scale;
                case DoorLocation.RHFR: return RHFRRadius * scale;
                case DoorLocation.RHRR: return RHRRRadius * scale;
                case DoorLocation.Hood: return HoodRadius * scale;
                case DoorLocation.Trunk: return TrunkRadius * scale;
                default: return 0;
            }
        }

        /// <summary>
        /// A null location, or one whose Door is not one of the six doors, gives 0.
        /// </summary>
        public double GetDoorRadius(Location location) => GetDoorRadiusByDoorLocation(location?.Door ?? DoorLocation.None, 1);

        /// <summary>
        /// Places other than the six doors are ignored; window radii go through SetWindowRadius.
        /// </summary>
        public void SetRadius(DoorLocation location, double radius)
        {
            switch (location)
            {
                case DoorLocation.LHFR: LHFRRadius = radius; break;
                case DoorLocation.LHRR: LHRRRadius = radius; break;
                case DoorLocation.RHFR: RHFRRadius = radius; break;
                case DoorLocation.RHRR: RHRRRadius = radius; break;
                case DoorLocation.Hood: HoodRadius = radius; break;
                case DoorLocation.Trunk: TrunkRadius = radius; break;
            }
        }

        /// <summary>
        /// Adds or replaces the entry for the exact location value; second names share one entry
        /// because they share a value.
        /// </summary>
        public void SetWindowRadius(DoorLocation location, double radius) => windowRadii[location] = radius;

        /// <summary>
        /// Returns 0 for a location never set, the same value a door with radius 0 would give.
        /// </summary>
        internal double WindowRadius(DoorLocation location) => windowRadii.TryGetValue(location, out var radius) ? radius : 0;
    }
}
