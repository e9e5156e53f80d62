/*
 * Records which door and window measurements have finished at each of six door locations, plus a
 * separate count of completed angle measurements. The Set methods raise a flag for a location, and
 * the Get methods read it back. GetCompletedMeasurementCount totals the flags together with the
 * angle count, and ResetAllLocation clears everything. Outside a reset, flags only ever move from
 * false to true.
 */
using CalvoMex.EZAnything.Data;

using System.ComponentModel.DataAnnotations;

namespace PLS.Data.Models
{
    public class LocationFinishedHolder
    {
        public bool LHFRDoor { get; set; }
        public bool LHFRWindow { get; set; }
        public bool LHRRDoor { get; set; }
        public bool LHRRWindow { get; set; }
        public bool RHFRDoor { get; set; }
        public bool RHFRWindow { get; set; }
        public bool RHRRDoor { get; set; }
        public bool RHRRWindow { get; set; }
        public bool TrunkDoor { get; set; }
        public bool TrunkWindow { get; set; }
        public bool HoodDoor { get; set; }
        public bool HoodWindow { get; set; }

        /// <summary>
        /// Added as-is to the flag total, so it acts as a count rather than a flag, and nothing
        /// here limits its range.
        /// </summary>
        public int AngleCompleted { get; set; }

        /// <summary>
        /// Returns the holder to its initial state, so GetCompletedMeasurementCount reads 0
        /// afterwards.
        /// </summary>
        public void ResetAllLocation()
        {
            LHFRDoor = false;
            LHFRWindow = false;
            LHRRDoor = false;
            LHRRWindow = false;
            RHFRDoor = false;
            RHFRWindow = false;
            RHRRDoor = false;
            RHRRWindow = false;
            TrunkDoor = false;
            TrunkWindow = false;
            HoodDoor = false;
            HoodWindow = false;

            AngleCompleted = 0;
        }

        /// <summary>
        /// There is no default branch, so a DoorLocation other than the six listed leaves every
        /// flag unchanged. Setting an already finished location again has no further effect.
        /// </summary>
        public void SetFinishedDoorAtLocation(DoorLocation location)
        {
            switch (location)
            {
                case DoorLocation.Trunk:
                    TrunkDoor = true;
                    break;

                case DoorLocation.RHRR:
                    RHRRDoor = true;
                    break;

                case DoorLocation.RHFR:
                    RHFRDoor = true;
                    break;

                case DoorLocation.LHRR:
                    LHRRDoor = true;
                    break;

                case DoorLocation.LHFR:
                    LHFRDoor = true;
                    break;

                case DoorLocation.Hood:
                    HoodDoor = true;
                    break;
            }
        }

        /// <summary>
        /// Mirrors SetFinishedDoorAtLocation for the window flags, and an unlisted location is
        /// likewise a silent no-op.
        /// </summary>
        public void SetFinishedWindowAtLocation(DoorLocation location)
        {
            switch (location)
            {
                case DoorLocation.Trunk:
                    TrunkWindow = true;
                    break;

                case DoorLocation.RHRR:
                    RHRRWindow = true;
                    break;

                case DoorLocation.RHFR:
                    RHFRWindow = true;
                    break;

                case DoorLocation.LHRR:
                    LHRRWindow = true;
                    break;

                case DoorLocation.LHFR:
                    LHFRWindow = true;
                    break;

                case DoorLocation.Hood:
                    HoodWindow = true;
                    break;
            }
        }

        /// <summary>
        /// Any location outside the six listed reads as not finished.
        /// </summary>
        public bool GetFinishedDoorAtLocation(DoorLocation location)
        {
            switch (location)
            {
                case DoorLocation.Trunk:
                    return TrunkDoor;

                case DoorLocation.RHRR:
                    return RHRRDoor;

                case DoorLocation.RHFR:
                    return RHFRDoor;

                case DoorLocation.LHRR:
                    return LHRRDoor;

                case DoorLocation.LHFR:
                    return LHFRDoor;

                case DoorLocation.Hood:
                    return HoodDoor;

                default:
                    return false;
            }
        }

        public bool GetFinishedWindowAtLocation(DoorLocation location)
        {
            switch (location)
            {
                case DoorLocation.Trunk:
                    return TrunkWindow;

                case DoorLocation.RHRR:
                    return RHRRWindow;

                case DoorLocation.RHFR:
                    return RHFRWindow;

                case DoorLocation.LHRR:
                    return LHRRWindow;

                case DoorLocation.LHFR:
                    return LHFRWindow;

                case DoorLocation.Hood:
                    return HoodWindow;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Counts the raised flags, at most 12, and adds AngleCompleted. For example, with LHFRDoor
        /// and HoodWindow set and AngleCompleted at 3, the result is 2 + 3 = 5.
        /// </summary>
        public int GetCompletedMeasurementCount()
        {
            int count = 0;
            if (LHFRDoor) count++;
            if (LHFRWindow) count++;
            if (LHRRDoor) count++;
            if (LHRRWindow) count++;
            if (RHFRDoor) count++;
            if (RHFRWindow) count++;
            if (RHRRDoor) count++;
            if (RHRRWindow) count++;
            if (HoodDoor) count++;
            if (HoodWindow) count++;
            if (TrunkDoor) count++;
            if (TrunkWindow) count++;

            return count + AngleCompleted;
        }
    }
}
