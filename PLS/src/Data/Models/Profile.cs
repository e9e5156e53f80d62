/*
 * Holds what a device profile demands: its identity, age, door and window radii, tolerance items,
 * point names and the list of required measurements.
 */
using CalvoMex.EZAnything.Data;
using CalvoMex.EZAnything.Data.SettingProfiles;
using CalvoMex.EZAnything.Data.SettingProfiles.Persistence;

using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace PLS.Data.Models
{
    public class Profile
    {
        public SettingProfile.ID ProfileID { get; set; }

        public string Name { get; set; }

        public DeviceType DeviceType { get; set; }

        public int Age { get; set; }

        public float Radius { get; set; }

        public float WindowRadius { get; set; }

        public List<WindowTolItem> TolItemList { get; set; }

        public List<string> PointNames { get; set; }

        /// <summary>
        /// Settable only inside the class, so callers add entries through
        /// AddMeasurementTypeToRequiredMeasurements.
        /// </summary>
        public List<MeasurementType> RequiredMeasurements { get; private set; }

        public Profile(string name, DeviceType deviceType, SettingProfile.ID profileID)
        {
            Name = name;
            DeviceType = deviceType;
            ProfileID = profileID;
            RequiredMeasurements = new List<MeasurementType>();
            PointNames = new List<string>();
        }

        /// <summary>
        /// Leaves ProfileID at its default value. Both constructors start with empty
        /// RequiredMeasurements and PointNames lists but leave TolItemList null.
        /// </summary>
        public Profile(string name, DeviceType deviceType)
        {
            Name = name;
            DeviceType = deviceType;
            RequiredMeasurements = new List<MeasurementType>();
            PointNames = new List<string>();
        }

        /// <summary>
        /// Appends without checking for duplicates, so adding the same type twice lists it twice.
        /// </summary>
        public void AddMeasurementTypeToRequiredMeasurements(MeasurementType measurementType)
        {
            RequiredMeasurements.Add(measurementType);
        }
    }
}
