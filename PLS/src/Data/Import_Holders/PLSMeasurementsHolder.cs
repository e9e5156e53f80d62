/*
 * Carries one imported measurement record whose values all arrive as strings and are converted
 * into typed public fields. The constructor fills the record-level fields such as VIN, timestamps,
 * age and gap tolerance, and SetMeasurements then fills the per-point fields such as tolerances,
 * limits and verdict. The two steps touch separate fields. Every conversion in SetMeasurements
 * runs inside its own try block, so a bad string leaves only that one field at whatever it held
 * before, which on a fresh object is its type default.
 */
using System;

namespace PLS.Data.Import_Holders
{
    public class PLSMeasurementsHolder
    {
        public Guid Id;

        public string VIN;

        public DateTime TimeStamp;

        public String CreatedDate;

        public String ModelId;

        public String CarModel;

        public int Age;

        public String DeviceSerialNumber;

        public String ActiveProfileName;

        public float GapTolerance;

        public String OperationName;

        public CalvoMex.EZAnything.Data.DoorLocation DoorLocation;

        public int PLSMeasurementType;

        public int PointNumber;

        public String PointName;

        public double RawAverageValue;

        public int LedState;

        public int Evaluation;

        public int Verdict;

        public double Radius;

        public double WindowRadius;

        public bool UpperToleranceEnabled;

        public double UpperTolerance;

        public bool UpperWarningEnabled;

        public double UpperWarning;

        public bool LowerToleranceEnabled;

        public double LowerTolerance;

        public bool LowerWarningEnabled;

        public double LowerWarning;

        public bool NominalEnabled;

        public double Nominal;

        public double LowestClosed;

        public double HighestNotClosed;

        public PLSMeasurementsHolder
        (
            String id,
            String vin,
            String timestamp,
            String createddate,
            String modelid,
            String carmodel,
            String age,
            String deviceserialnumber,
            String activeprofilename,
            String gaptol,
            String operationname
        )
        {
            // If the timestamp cannot be parsed, TimeStamp stays at DateTime.MinValue, its
            // default, and no error is raised.
            try
            {
                TimeStamp = Convert.ToDateTime(timestamp);
            }
            catch
            {
                // ignored
            }

            // new Guid throws on a null id or on one that is not in a recognized GUID format, and
            // construction fails at this point.
            Id = new Guid(id);
            VIN = vin;
            CreatedDate = createddate;
            ModelId = modelid;
            CarModel = carmodel;
            Age = Convert.ToInt32(age);
            DeviceSerialNumber = deviceserialnumber;
            ActiveProfileName = activeprofilename;
            // The text is parsed as a double and then narrowed to float, so digits beyond float
            // precision are lost. For example, "0.1" is stored as the nearest float, about
            // 0.100000001.
            GapTolerance = (float)Convert.ToDouble(gaptol);
            OperationName = operationname;
        }

        /// <summary>
        /// Fills the per-point fields. Any field whose string fails to convert keeps its earlier
        /// value, and the remaining fields still convert, so a partial row yields a partly filled
        /// holder rather than an exception.
        /// </summary>
        public void SetMeasurements
        (
            String doorlocation,
            String plsmeasurementtype,
            String pointnumber,
            String pointname,
            String rawaveragevalue,
            String ledstate,
            String evaluation,
            String verdict,
            String radius,
            String windowradius,
            String uppertoleranceenabled,
            String uppertolerance,
            String upperwarningenabled,
            String upperwarning,
            String lowertoleranceenabled,
            String lowertolerance,
            String lowerwarningenabled,
            String lowerwarning,
            String nominalenabled,
            String nominal,
            String lowestclosed,
            String highestnotclosed
        )
        {
            // Enum.TryParse does not throw on bad text. It returns false and sets DoorLocation to
            // the enum's default value, overwriting any earlier value. It matches names
            // case-insensitively and also accepts numeric strings, even ones that name no defined
            // member.
            try
            {
                Enum.TryParse
                (
                    value: doorlocation,
                    ignoreCase: true,
                    result: out DoorLocation
                );

            }
            catch
            {
                // ignored
            }
            try
            {
                // Convert.ToInt32 turns a null string into 0. It throws on empty or non-numeric
                // text such as "1.5", which leaves PLSMeasurementType unchanged.
                PLSMeasurementType = Convert.ToInt32(plsmeasurementtype);
            }
            catch
            {
                // ignored
            }
            try
            {
                PointNumber = Convert.ToInt32(pointnumber);
            }
            catch
            {
                // ignored
            }
            try
            {
                PointName = pointname;
            }
            catch
            {
                // ignored
            }
            try
            {
                RawAverageValue = Convert.ToDouble(rawaveragevalue);
            }
            catch
            {
                // ignored
            }
            try
            {
                LedState = Convert.ToInt32(ledstate);
            }
            catch
            {
                // ignored
            }
            try
            {
                Evaluation = Convert.ToInt32(evaluation);
            }
            catch
            {
                // ignored
            }
            try
            {
                Verdict = Convert.ToInt32(verdict);
            }
            catch
            {
                // ignored
            }
            try
            {
                Radius = Convert.ToDouble(radius);
            }
            catch
            {
                // ignored
            }
            try
            {
                WindowRadius = Convert.ToDouble(windowradius);
            }
            catch
            {
                // ignored
            }
            try
            {
                // Convert.ToBoolean accepts only "True" or "False", in any case and with
                // surrounding spaces. Text such as "1" or "yes" throws and leaves the flag as it
                // was, while null gives false.
                UpperToleranceEnabled = Convert.ToBoolean(uppertoleranceenabled);
            }
            catch
            {
                // ignored
            }
            try
            {
                UpperTolerance = Convert.ToDouble(uppertolerance);
            }
            catch
            {
                // ignored
            }
            try
            {
                UpperWarningEnabled = Convert.ToBoolean(upperwarningenabled);
            }
            catch
            {
                // ignored
            }
            try
            {
                UpperWarning = Convert.ToDouble(upperwarning);
            }
            catch
            {
                // ignored
            }
            try
            {
                LowerToleranceEnabled = Convert.ToBoolean(lowertoleranceenabled);
            }
            catch
            {
                // ignored
            }
            try
            {
                LowerTolerance = Convert.ToDouble(lowertolerance);
            }
            catch
            {
                // ignored
            }
            try
            {
                LowerWarningEnabled = Convert.ToBoolean(lowerwarningenabled);
            }
            catch
            {
                // ignored
            }
            try
            {
                LowerWarning = Convert.ToDouble(lowerwarning);
            }
            catch
            {
                // ignored
            }
            try
            {
                NominalEnabled = Convert.ToBoolean(nominalenabled);
            }
            catch
            {
                // ignored
            }
            try
            {
                Nominal = Convert.ToDouble(nominal);
            }
            catch
            {
                // ignored
            }
            try
            {
                LowestClosed = Convert.ToDouble(lowestclosed);
            }
            catch
            {
                // ignored
            }
            try
            {
                HighestNotClosed = Convert.ToDouble(highestnotclosed);
            }
            catch
            {
                // ignored
            }
        }
    }
}
