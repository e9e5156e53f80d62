/*
 * Stores one PLS measurement result as a flat row, either built from a live Measurement together
 * with its model's limits, or split from a wide row that carries values for several doors. Each
 * door (LHFR, LHRR, RHFR, RHRR, Hood, Trunk) has five columns: Enabled, Average, Eval, WindowEval
 * and WindowDisplacement. GetDoor and SetDoor are the only code that maps a DoorLocation to those
 * columns, through the private DoorValues struct. The constructor writes the measured door's group
 * through SetDoor. SplitPLSMeasurement reads each group back with GetDoor and clones the row once
 * per enabled door.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using CalvoMex.EZAnything.Utils;

namespace CalvoMex.EZAnything.Data.Models
{
    /// <summary>
    /// A stored PLS result (table PLSMeasurements, DbSet PLSValues). A row holds one reading at
    /// one door; the per-door columns (LHFRAverage, LHFREval, LHFRWindowEval, ...) hold the
    /// door's values in the wide form older rows use, which SplitPLSMeasurement takes apart.
    /// </summary>
    public class PLSMeasurements : ICloneable
    {
        public Guid Id { get; set; }

        public string Vin { get; set; }

        /// <summary>
        /// Unix time in seconds.
        /// </summary>
        public double TimeStamp { get; set; }

        public string CreatedDate { get; set; }

        public string ModelId { get; set; }

        public string CarModel { get; set; }

        public int Age { get; set; }

        public string DeviceSerialNumber { get; set; }

        public string ActiveProfileName { get; set; }

        public string OperationName { get; set; }

        public int GapTolerance { get; set; }

        public DoorLocation DoorLocation { get; set; }

        /// <summary>
        /// A PLSMeasurementType; a row made from a measurement takes its MeasurementType's number.
        /// </summary>
        public int PLSMeasurementType { get; set; }

        public int PointNumber { get; set; }

        public string PointName { get; set; }

        public double RawAverageValue { get; set; }

        public int LedState { get; set; }

        public int Evaluation { get; set; }

        public int Verdict { get; set; }

        public double Radius { get; set; }

        public double WindowRadius { get; set; }

        public bool UpperToleranceEnabled { get; set; }
        public double UpperTolerance { get; set; }
        public bool UpperWarningEnabled { get; set; }
        public double UpperWarning { get; set; }
        public bool LowerToleranceEnabled { get; set; }
        public double LowerTolerance { get; set; }
        public bool LowerWarningEnabled { get; set; }
        public double LowerWarning { get; set; }
        public bool NominalEnabled { get; set; }
        public double Nominal { get; set; }

        public double LowestClosed { get; set; }

        public double HighestNotClosed { get; set; }

        public bool LHFREnabled { get; set; }
        public double LHFRAverage { get; set; }
        public int LHFREval { get; set; }
        public int LHFRWindowEval { get; set; }
        public double LHFRWindowDisplacement { get; set; }

        public bool LHRREnabled { get; set; }
        public double LHRRAverage { get; set; }
        public int LHRREval { get; set; }
        public int LHRRWindowEval { get; set; }
        public double LHRRWindowDisplacement { get; set; }

        public bool RHFREnabled { get; set; }
        public double RHFRAverage { get; set; }
        public int RHFREval { get; set; }
        public int RHFRWindowEval { get; set; }
        public double RHFRWindowDisplacement { get; set; }

        public bool RHRREnabled { get; set; }
        public double RHRRAverage { get; set; }
        public int RHRREval { get; set; }
        public int RHRRWindowEval { get; set; }
        public double RHRRWindowDisplacement { get; set; }

        public bool HoodEnabled { get; set; }
        public double HoodAverage { get; set; }
        public int HoodEval { get; set; }
        public int HoodWindowEval { get; set; }
        public double HoodWindowDisplacement { get; set; }

        public bool TrunkEnabled { get; set; }
        public double TrunkAverage { get; set; }
        public int TrunkEval { get; set; }
        public int TrunkWindowEval { get; set; }
        public double TrunkWindowDisplacement { get; set; }

        [NotMapped]
        public Location Location { get; set; }

        [NotMapped]
        public Guid BubbleAngleMeasurementId { get; set; }

        /// <summary>
        /// The value PLS shows for the row, in the display unit.
        /// </summary>
        [NotMapped]
        public double EvaluationString { get; set; }

        public DateTime DateTime => GetTimeStampAsDateTime();

        public PLSMeasurements()
        {
        }

        /// <summary>
        /// The row of a measurement, with the model's limits for its door at the vehicle's age.
        /// </summary>
        public PLSMeasurements(Measurement measurement, string vin, string createdDate, Model model, string operationName)
        {
            Id = Guid.NewGuid();
            Vin = vin;
            // Stored as Unix seconds; GetTimeStampAsDateTime converts it back for the DateTime
            // property.
            TimeStamp = Converter.ConvertDateTimeToUnix(measurement.TimeStamp);
            CreatedDate = createdDate;
            ModelId = model?.Id;
            CarModel = model?.DisplayName;
            OperationName = operationName;
            DeviceSerialNumber = measurement.Device?.SerialNumber;
            ActiveProfileName = measurement.Device?.ActiveProfile?.Name;
            // With no device the tolerance falls back to 0, and with no vehicle the age falls back
            // to 0. Age 0 then selects the model's limits for that age.
            GapTolerance = measurement.Device?.GapTolerance ?? 0;
            Location = measurement.Location;
            Age = Location?.Vehicle?.Age ?? 0;
            // If the measurement has no door, the row gets DoorLocation.None. SetDoor at the end
            // of the constructor then matches no case, so every per-door column keeps its default.
            DoorLocation = Location?.Door ?? DoorLocation.None;
            PLSMeasurementType = ConvertToPLSMeasurementType(measurement.Type);
            PointName = measurement.PointName;
            RawAverageValue = measurement.RawAverageValue;
            // The lamp state is stored as its integer value. It becomes the door's Eval below, and
            // SplitPLSMeasurement copies Eval back into LedState.
            LedState = (int)measurement.Leds;
            Evaluation = (int)measurement.Evaluation;
            Verdict = (int)measurement.Verdict;
            Radius = measurement.Radius ?? 0;
            Nominal = measurement.Nominal;
            // A nominal of exactly 0 counts as disabled, so a real zero nominal cannot be told
            // apart from "no nominal".
            NominalEnabled = Nominal != 0;
            LowestClosed = measurement.LowestClosedValue;
            HighestNotClosed = measurement.HighestUnclosedValue;

            // Without a model, WindowRadius and all four limits stay 0 and their Enabled flags
            // stay false.
            if (model != null)
            {
                WindowRadius = model.WindowRadius(DoorLocation);
                UpperTolerance = model.UpperTolerance(DoorLocation, Age);
                LowerTolerance = model.LowerTolerance(DoorLocation, Age);
                UpperWarning = model.UpperWarning(DoorLocation, Age);
                LowerWarning = model.LowerWarning(DoorLocation, Age);
                // Each limit's Enabled flag means only that the model returned a non-zero value.
                // For example, UpperTolerance 1.5 sets the flag to true, and 0 leaves it false.
                UpperToleranceEnabled = UpperTolerance != 0;
                LowerToleranceEnabled = LowerTolerance != 0;
                UpperWarningEnabled = UpperWarning != 0;
                LowerWarningEnabled = LowerWarning != 0;
            }

            // Fills only the measured door's column group. It sets Enabled to true so that
            // SplitPLSMeasurement will later produce a row for this door.
            SetDoor(DoorLocation, new DoorValues
            {
                Enabled = true,
                Average = RawAverageValue,
                Eval = LedState,
                WindowEval = measurement.Type == MeasurementType.DISPLACEMENT ? LedState : 0,
                WindowDisplacement = measurement.WindowDisplacement,
            });
        }

        /// <summary>
        /// The stored number is the enum's underlying value, so renumbering MeasurementType changes
        /// how existing rows are read.
        /// </summary>
        public static int ConvertToPLSMeasurementType(MeasurementType type) => (int)type;

        public DateTime GetTimeStampAsDateTime() => TimeStamp.ConvertUnixToDateTime();

        /// <summary>
        /// MemberwiseClone copies fields shallowly. The clone keeps the same Id and shares the
        /// Location object with the source row.
        /// </summary>
        public object Clone() => MemberwiseClone();

        /// <summary>
        /// One row per enabled door, in the order LHFR, LHRR, RHFR, RHRR, Hood, Trunk: a copy
        /// with that door's location, average and lamp, and only that door's per-door values.
        /// </summary>
        public IEnumerable<PLSMeasurements> SplitPLSMeasurement()
        {
            // This is an iterator, so nothing runs until the result is enumerated. Each
            // enumeration clones the row's current state again. Doors fixes the output order.
            foreach (var door in Doors)
            {
                var values = GetDoor(door);
                // Disabled doors produce no row, so a row with no enabled door yields nothing.
                if (!values.Enabled)
                    continue;

                var part = (PLSMeasurements)Clone();
                // Every door's columns are cleared before the chosen door is written back. Without
                // this step, each part would keep the other doors' values. For example, a row with
                // LHFR and Hood enabled yields two parts. The LHFR part has zeroed Hood columns,
                // and its RawAverageValue is taken from LHFRAverage.
                foreach (var other in Doors)
                    part.SetDoor(other, new DoorValues());
                part.SetDoor(door, values);
                part.DoorLocation = door;
                // The door's average and Eval replace the row-level average and lamp, so every
                // part reads like a single-door row.
                part.RawAverageValue = values.Average;
                part.LedState = values.Eval;
                yield return part;
            }
        }

        /// <summary>
        /// Lists every door that has its own column group. This array sets both the order of the
        /// split and which doors it visits.
        /// </summary>
        private static readonly DoorLocation[] Doors =
        {
            DoorLocation.LHFR, DoorLocation.LHRR, DoorLocation.RHFR, DoorLocation.RHRR, DoorLocation.Hood, DoorLocation.Trunk
        };

        /// <summary>
        /// Carries one door's five columns between GetDoor and SetDoor, so that the column mapping
        /// is written out only in those two switches.
        /// </summary>
        private struct DoorValues
        {
            public bool Enabled;
            public double Average;
            public int Eval;
            public int WindowEval;
            public double WindowDisplacement;
        }

        private DoorValues GetDoor(DoorLocation door)
        {
            switch (door)
            {
                case DoorLocation.LHFR: return new DoorValues { Enabled = LHFREnabled, Average = LHFRAverage, Eval = LHFREval, WindowEval = LHFRWindowEval, WindowDisplacement = LHFRWindowDisplacement };
                case DoorLocation.LHRR: return new DoorValues { Enabled = LHRREnabled, Average = LHRRAverage, Eval = LHRREval, WindowEval = LHRRWindowEval, WindowDisplacement = LHRRWindowDisplacement };
                case DoorLocation.RHFR: return new DoorValues { Enabled = RHFREnabled, Average = RHFRAverage, Eval = RHFREval, WindowEval = RHFRWindowEval, WindowDisplacement = RHFRWindowDisplacement };
                case DoorLocation.RHRR: return new DoorValues { Enabled = RHRREnabled, Average = RHRRAverage, Eval = RHRREval, WindowEval = RHRRWindowEval, WindowDisplacement = RHRRWindowDisplacement };
                case DoorLocation.Hood: return new DoorValues { Enabled = HoodEnabled, Average = HoodAverage, Eval = HoodEval, WindowEval = HoodWindowEval, WindowDisplacement = HoodWindowDisplacement };
                case DoorLocation.Trunk: return new DoorValues { Enabled = TrunkEnabled, Average = TrunkAverage, Eval = TrunkEval, WindowEval = TrunkWindowEval, WindowDisplacement = TrunkWindowDisplacement };
                // A door with no column group, such as None, reads as all zeros with Enabled
                // false.
                default: return new DoorValues();
            }
        }

        private void SetDoor(DoorLocation door, DoorValues v)
        {
            // A door that matches no case is ignored, and no column changes. A door added to Doors
            // needs a case here and in GetDoor, otherwise its values are silently dropped.
            switch (door)
            {
                case DoorLocation.LHFR: LHFREnabled = v.Enabled; LHFRAverage = v.Average; LHFREval = v.Eval; LHFRWindowEval = v.WindowEval; LHFRWindowDisplacement = v.WindowDisplacement; break;
                case DoorLocation.LHRR: LHRREnabled = v.Enabled; LHRRAverage = v.Average; LHRREval = v.Eval; LHRRWindowEval = v.WindowEval; LHRRWindowDisplacement = v.WindowDisplacement; break;
                case DoorLocation.RHFR: RHFREnabled = v.Enabled; RHFRAverage = v.Average; RHFREval = v.Eval; RHFRWindowEval = v.WindowEval; RHFRWindowDisplacement = v.WindowDisplacement; break;
                case DoorLocation.RHRR: RHRREnabled = v.Enabled; RHRRAverage = v.Average; RHRREval = v.Eval; RHRRWindowEval = v.WindowEval; RHRRWindowDisplacement = v.WindowDisplacement; break;
                case DoorLocation.Hood: HoodEnabled = v.Enabled; HoodAverage = v.Average; HoodEval = v.Eval; HoodWindowEval = v.WindowEval; HoodWindowDisplacement = v.WindowDisplacement; break;
                case DoorLocation.Trunk: TrunkEnabled = v.Enabled; TrunkAverage = v.Average; TrunkEval = v.Eval; TrunkWindowEval = v.WindowEval; TrunkWindowDisplacement = v.WindowDisplacement; break;
            }
        }
    }
}
