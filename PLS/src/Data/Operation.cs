/*
 * Keeps a checklist of measurements for one door operation. AddProfile records the device profiles
 * in use and opens an empty slot for each measurement they require, and AddMeasurement files
 * incoming results into those slots. IsFinished, GetMostRecentMeasurements and
 * GetMissingMeasurementKeys read the slots back. Slots are keyed by door, type, pin number and
 * point name, and every key built here uses pin number 0. Profiles must be added before results
 * arrive, because a result with no matching slot is dropped.
 */
using CalvoMex.EZAnything.Data;
using CalvoMex.EZAnything.Data.Models;
using CalvoMex.MVVM;
using PLS.Data.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Annotations;

namespace PLS.Data
{
    public class Operation : BindableBase
    {
        private Dictionary<(DoorLocation doorLocation, MeasurementType measurementType, int pinNumber, string pointName), List<Measurement>> _requiredMeasurements;

        public Guid OperationId { get; private set; }
        public string Name { get; set; }
        public DoorLocation DoorLocation { get; private set; }
        public Dictionary<DeviceType, Profile> ProfilesInUsed { get; set; }
        public Dictionary<(DoorLocation doorLocation, MeasurementType measurementType, int pinNumber, string pointName), List<Measurement>> RequiredMeasurements
        {
            get
            {
                return _requiredMeasurements;
            }
            set
            {
                // Only assigning a different dictionary raises the notification here, so methods
                // that change entries in place call OnPropertyChanged themselves.
                if (_requiredMeasurements != value)
                {
                    _requiredMeasurements = value;
                    OnPropertyChanged(nameof(RequiredMeasurements));
                }
            }
        }

        public Operation(DoorLocation doorLocation)
        {
            OperationId = Guid.NewGuid();
            this.DoorLocation = doorLocation;
            ProfilesInUsed = new Dictionary<DeviceType, Profile>();
            RequiredMeasurements = new Dictionary<(DoorLocation doorLocation, MeasurementType measurementType, int pinNumber, string pointName), List<Measurement>>();
        }

        /// <summary>
        /// Slots are keyed by the doorLocation argument, not the DoorLocation property. Only the
        /// first profile stored for a device type is kept, but a later profile's measurement types
        /// still add slots.
        /// </summary>
        public void AddProfile(DeviceType deviceType, Profile profile, DoorLocation doorLocation)
        {
            if (profile == null) { return; }

            if (!ProfilesInUsed.ContainsKey(deviceType))
            {
                ProfilesInUsed.Add(deviceType, profile);
            }
            foreach (var measurementType in profile.RequiredMeasurements)
            {
                // A non-STEP type gets one slot with a null point name. STEP gets one slot per
                // point name, so a STEP profile with points "A" and "B" adds two keys.
                if (measurementType != MeasurementType.STEP)
                {
                    var key = (doorLocation, measurementType, 0, (string)null);
                    if (!RequiredMeasurements.ContainsKey(key))
                    {
                        RequiredMeasurements.Add(key, new List<Measurement>());
                        OnPropertyChanged(nameof(RequiredMeasurements));
                    }
                }
                else
                {
                    foreach (var point in profile.PointNames)
                    {
                        var key = (doorLocation, measurementType, 0, point);
                        if (!RequiredMeasurements.ContainsKey(key))
                        {
                            RequiredMeasurements.Add(key, new List<Measurement>());
                            OnPropertyChanged(nameof(RequiredMeasurements));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The slot for the measurement's own door is tried first, then a DoorLocation.NONE slot.
        /// If neither exists, the measurement is discarded, though the change is still announced.
        /// </summary>
        public void AddMeasurement(Measurement measurement)
        {
            var key = (measurement.Location.Door, measurement.Type, 0, measurement.PointName);
            if (RequiredMeasurements.ContainsKey(key))
            {
                RequiredMeasurements[key].Add(measurement);
            }
            else
            {
                var noDoorKey = (DoorLocation.NONE, measurement.Type, 0, measurement.PointName);
                if (RequiredMeasurements.ContainsKey(noDoorKey))
                {
                    RequiredMeasurements[noDoorKey].Add(measurement);
                }
            }
            OnPropertyChanged(nameof(RequiredMeasurements));
        }
        
        public void ClearValuesInRequiredMeasurements()
        {
            // The ToList snapshot lets values be replaced during the loop. Keys stay, so every
            // slot reopens empty and IsFinished returns false until all are refilled.
            foreach (var key in RequiredMeasurements.Keys.ToList())
            {
                RequiredMeasurements[key] = new List<Measurement>();
                OnPropertyChanged(nameof(RequiredMeasurements));
            }
        }

        /// <summary>
        /// The operation is finished when every slot holds a measurement and none has NOK as its
        /// newest-by-TimeStamp result. An earlier NOK followed by a later OK passes, and an empty
        /// dictionary counts as finished.
        /// </summary>
        public bool IsFinished()
        {
            foreach (var kvp in RequiredMeasurements)
            {
                var measurements = kvp.Value;
                if (measurements == null || measurements.Count == 0)
                {
                    return false;
                }
                var latestMeasurement = measurements.OrderByDescending(m => m.TimeStamp).FirstOrDefault();
                if (latestMeasurement != null && latestMeasurement.Evaluation == Evaluation.NOK)
                {
                    return false;
                }
            }
            return true;
        }

        public List<Measurement> GetMostRecentMeasurements()
        {
            // Returns the newest measurement from each slot and skips empty slots, so the list can
            // be shorter than the number of slots.
            return RequiredMeasurements.Values
                .Select(measurements => measurements.OrderByDescending(m => m.TimeStamp).FirstOrDefault())
                .Where(measurement => measurement != null)
                .ToList();
        }

        public List<(DoorLocation doorLocation, MeasurementType measurementType, int pinNumber, string pointName)> GetMissingMeasurementKeys()
        {
            // Lists only empty or null slots; slots whose latest result is NOK are not included
            // even though IsFinished rejects them.
            return RequiredMeasurements
                .Where(kvp => kvp.Value == null || kvp.Value.Count == 0)
                .Select(kvp => kvp.Key)
                .ToList();
        }
    }
}
