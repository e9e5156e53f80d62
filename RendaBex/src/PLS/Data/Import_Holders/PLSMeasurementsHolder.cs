/*
 * Holds one vehicle's imported measurement record as plain public fields filled from strings. The
 * constructor parses the identity data and a gap tolerance. Each of six setters (LHFR, LHRR, RHFR,
 * RHRR, Trunk, Hood) then parses twelve strings into its own block of limits, readings, counts,
 * evaluation and date. The setters share no state, so they can run in any order, be repeated or be
 * skipped, and fields that are never set stay at 0 or null. Each setter conversion has its own try
 * with an empty catch, so a bad string leaves only that field at its previous value.
 */
using System;
using System.Data.SqlClient;

namespace PLS.Data.Import_Holders
{
    /// <summary>
    /// Nothing here checks that the limits are in order (for example LowerTolerance below
    /// LowerWarning below UpperWarning below UpperTolerance); values are stored exactly as parsed.
    /// </summary>
    public class PLSMeasurementsHolder
    {
        /// <summary>
        /// Parsed from text by the constructor; if parsing fails it stays default(DateTime), which
        /// is DateTime.MinValue, and a null string also gives MinValue through Convert.
        /// </summary>
        public DateTime TimeStamp;
        public string VIN;
        public string ModelId;
        /// <summary>
        /// Kept as the raw string, unlike TimeStamp; the Date field in each area block below is
        /// also stored unparsed.
        /// </summary>
        public string CreatedDate;
        public string CarModel;

        //Settings
        public float GapTolerance;

        //Gap Measurements

        //LHFR
        public int LHFREnabled;
        /// <summary>
        /// The LHFR block is filled by SetLHFRMeas; the five blocks that follow use the same twelve
        /// fields in the same order, each filled by its own setter.
        /// </summary>
        public float LHFRUpperTolerance;
        public float LHFRUpperWarning;
        public float LHFRLowerWarning;
        public float LHFRLowerTolerance;
        public float LHFRLowestClosed;
        public float LHFRHighestNotClosed;
        public float LHFRAverage;
        public int LHFREval;
        public string LHFRDate;
        public int LHFRNumNotClosed;
        public int LHFRNumClosed;

        //LHRR
        public int LHRREnabled;
        /// <summary>
        /// Filled by SetLHRRMeas.
        /// </summary>
        public float LHRRUpperTolerance;
        public float LHRRUpperWarning;
        public float LHRRLowerWarning;
        public float LHRRLowerTolerance;
        public float LHRRLowestClosed;
        public float LHRRHighestNotClosed;
        public float LHRRAverage;
        public int LHRREval;
        public string LHRRDate;
        public int LHRRNumNotClosed;
        public int LHRRNumClosed;

        //RHFR
        public int RHFREnabled;
        /// <summary>
        /// Filled by SetRHFRMeas.
        /// </summary>
        public float RHFRUpperTolerance;
        public float RHFRUpperWarning;
        public float RHFRLowerWarning;
        public float RHFRLowerTolerance;
        public float RHFRLowestClosed;
        public float RHFRHighestNotClosed;
        public float RHFRAverage;
        public int RHFREval;
        public string RHFRDate;
        public int RHFRNumNotClosed;
        public int RHFRNumClosed;

        //RHRR
        public int RHRREnabled;
        /// <summary>
        /// Filled by SetRHRRMeas.
        /// </summary>
        public float RHRRUpperTolerance;
        public float RHRRUpperWarning;
        public float RHRRLowerWarning;
        public float RHRRLowerTolerance;
        public float RHRRLowestClosed;
        public float RHRRHighestNotClosed;
        public float RHRRAverage;
        public int RHRREval;
        public string RHRRDate;
        public int RHRRNumNotClosed;
        public int RHRRNumClosed;

        //Trunk
        public int TrunkEnabled;
        /// <summary>
        /// Filled by SetTrunkMeas.
        /// </summary>
        public float TrunkUpperTolerance;
        public float TrunkUpperWarning;
        public float TrunkLowerWarning;
        public float TrunkLowerTolerance;
        public float TrunkLowestClosed;
        public float TrunkHighestNotClosed;
        public float TrunkAverage;
        public int TrunkEval;
        public string TrunkDate;
        public int TrunkNumNotClosed;
        public int TrunkNumClosed;

        //Hood
        public int HoodEnabled;
        /// <summary>
        /// Filled by SetHoodMeas.
        /// </summary>
        public float HoodUpperTolerance;
        public float HoodUpperWarning;
        public float HoodLowerWarning;
        public float HoodLowerTolerance;
        public float HoodLowestClosed;
        public float HoodHighestNotClosed;
        public float HoodAverage;
        public int HoodEval;
        public string HoodDate;
        public int HoodNumNotClosed;
        public int HoodNumClosed;

        /// <summary>
        /// Sets only the identity fields and GapTolerance; every area block keeps its defaults
        /// until its setter runs. Convert parses using the current culture, so "0,5" and "0.5" can
        /// give different results on differently configured machines.
        /// </summary>
        public PLSMeasurementsHolder(string timestamp, string vin, string modelid, string createddate, string carmodel,string gaptol)
        {
            // A malformed timestamp is swallowed so the record is still built; for example "not a
            // date" leaves TimeStamp at MinValue.
            try
            {
                TimeStamp = Convert.ToDateTime(timestamp);
            }
            catch
            {
            }

            VIN = vin;
            ModelId = modelid;
            CreatedDate = createddate;
            CarModel = carmodel;
            // This conversion has no try around it. A gaptol that Convert cannot parse, such as
            // "abc", throws FormatException out of the constructor and no holder is created, while
            // null gives 0. The double is narrowed to float, so "0.1" is stored as about
            // 0.1000000015.
            GapTolerance = (float)Convert.ToDouble(gaptol);
        }
        /// <summary>
        /// The parameters are positional strings in the same order as the field block, so swapping
        /// two arguments still compiles but stores values in the wrong fields. Each field is parsed
        /// on its own. With UT "2.5" and UW "n/a", LHFRUpperTolerance becomes 2.5 and
        /// LHFRUpperWarning keeps its earlier value, which is 0 on a new holder.
        /// </summary>
        public void SetLHFRMeas(string enabled,string UT,string UW,string LW,string LT,string LC,string highnotclosed,string average,string eval,string date, string numnotclosed,string numclosed)
        {
            try
            {
                // Convert.ToInt32 on a string accepts only whole numbers. "1.0" throws and leaves
                // the field unchanged; null gives 0.
                LHFREnabled = Convert.ToInt32(enabled);
            }
            catch
            {
            }
            try
            {
                // Casting double to float does not throw. An input outside float range, such as
                // "1e40", is stored as infinity instead of being skipped.
                LHFRUpperTolerance = (float)Convert.ToDouble(UT);
            }
            catch
            {
            }
            try
            {

                LHFRUpperWarning = (float)Convert.ToDouble(UW);
            }
            catch
            {
            }
            try
            {
                LHFRLowerWarning = (float)Convert.ToDouble(LW);
            }
            catch
            {
            }
            try
            {

                LHFRLowerTolerance = (float)Convert.ToDouble(LT);
            }
            catch
            {
            }
            try
            {
                LHFRLowestClosed = (float)Convert.ToDouble(LC);
            }
            catch
            {
            }
            try
            {
                // The double-to-float narrowing applies to every float field, so the stored value
                // can differ slightly from the text. For example, "12.3" is held as about
                // 12.30000019.
                LHFRHighestNotClosed = (float)Convert.ToDouble(highnotclosed);
            }
            catch
            {
            }
            try
            {

                LHFRAverage = (float)Convert.ToDouble(average);
            }
            catch
            {
            }
            try
            {

                LHFREval = Convert.ToInt32(eval);
            }
            catch
            {
            }
            // The date is assigned unparsed. This assignment cannot throw, so null or any text
            // passes straight through.
            try
            {
                LHFRDate = date;
            }
            catch
            {
            }

            try
            {
                // A count outside int range, such as "3000000000", raises OverflowException. It is
                // caught, so the field keeps its previous value.
                LHFRNumNotClosed = Convert.ToInt32(numnotclosed);
            }
            catch
            {
            }
            try
            {
                LHFRNumClosed = Convert.ToInt32(numclosed);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Follows the same per-field parsing and failure rules as SetLHFRMeas but writes the LHRR
        /// fields. A repeated call overwrites the fields whose strings parse and keeps the rest.
        /// </summary>
        public void SetLHRRMeas(string enabled, string UT, string UW, string LW, string LT, string LC, string highnotclosed, string average, string eval, string date,string numnotclosed,string numclosed)
        {
            try
            {
                LHRREnabled = Convert.ToInt32(enabled);
            }
            catch
            {
            }
            try
            {
                LHRRUpperTolerance = (float)Convert.ToDouble(UT);
            }
            catch
            {
            }
            try
            {
                LHRRUpperWarning = (float)Convert.ToDouble(UW);
            }
            catch
            {
            }
            try
            {
                LHRRLowerWarning = (float)Convert.ToDouble(LW);
            }
            catch
            {
            }
            try
            {
                LHRRLowerTolerance = (float)Convert.ToDouble(LT);
            }
            catch
            {
            }
            try
            {

                LHRRLowestClosed = (float)Convert.ToDouble(LC);
            }
            catch
            {
            }
            try
            {

                LHRRHighestNotClosed = (float)Convert.ToDouble(highnotclosed);
            }
            catch
            {
            }
            try
            {
                LHRRAverage = (float)Convert.ToDouble(average);
            }
            catch
            {
            }
            try
            {
                // Eval is stored as supplied. Nothing here derives it by comparing Average with
                // the warning or tolerance limits.
                LHRREval = Convert.ToInt32(eval);
            }
            catch
            {
            }
            try
            {
                LHRRDate = date;
            }
            catch
            {
            }

            try
            {
                LHRRNumNotClosed = Convert.ToInt32(numnotclosed);
            }
            catch
            {
            }
            try
            {
                LHRRNumClosed = Convert.ToInt32(numclosed);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Follows the same parsing and failure rules as SetLHFRMeas but writes the RHFR fields.
        /// Argument order must match the block: enabled, the four limits, the two closed readings,
        /// average, eval, date, then the two counts.
        /// </summary>
        public void SetRHFRMeas(string enabled, string UT, string UW, string LW, string LT, string LC, string highnotclosed, string average, string eval, string date,string numnotclosed,string numclosed)
        {
            try
            {
                RHFREnabled = Convert.ToInt32(enabled);
            }
            catch
            {
            }
            try
            {
                RHFRUpperTolerance = (float)Convert.ToDouble(UT);
            }
            catch
            {
            }
            try
            {
                RHFRUpperWarning = (float)Convert.ToDouble(UW);
            }
            catch
            {
            }
            try
            {
                RHFRLowerWarning = (float)Convert.ToDouble(LW);
            }
            catch
            {
            }
            try
            {
                RHFRLowerTolerance = (float)Convert.ToDouble(LT);
            }
            catch
            {
            }
            try
            {
                RHFRLowestClosed = (float)Convert.ToDouble(LC);
            }
            catch
            {
            }
            try
            {
                RHFRHighestNotClosed = (float)Convert.ToDouble(highnotclosed);
            }
            catch
            {
            }
            try
            {
                RHFRAverage = (float)Convert.ToDouble(average);
            }
            catch
            {
            }
            try
            {
                RHFREval = Convert.ToInt32(eval);
            }
            catch
            {
            }
            try
            {
                RHFRDate = date;
            }
            catch
            {
            }

            try
            {
                // The two counts are stored independently. Nothing checks that NumNotClosed and
                // NumClosed agree with each other or with any other total.
                RHFRNumNotClosed = Convert.ToInt32(numnotclosed);
            }
            catch
            {
            }
            try
            {
                RHFRNumClosed = Convert.ToInt32(numclosed);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Follows the same parsing and failure rules as SetLHFRMeas but writes the RHRR fields. An
        /// empty string throws FormatException in Convert, so that field keeps its prior value
        /// instead of becoming 0.
        /// </summary>
        public void SetRHRRMeas(string enabled, string UT, string UW, string LW, string LT, string LC, string highnotclosed, string average, string eval, string date,string numnotclosed,string numclosed)
        {
            try
            {
                RHRREnabled = Convert.ToInt32(enabled);
            }
            catch
            {
            }
            try
            {
                RHRRUpperTolerance = (float)Convert.ToDouble(UT);
            }
            catch
            {
            }
            try
            {
                RHRRUpperWarning = (float)Convert.ToDouble(UW);
            }
            catch
            {
            }
            try
            {
                RHRRLowerWarning = (float)Convert.ToDouble(LW);
            }
            catch
            {
            }
            try
            {
                RHRRLowerTolerance = (float)Convert.ToDouble(LT);
            }
            catch
            {
            }
            try
            {
                RHRRLowestClosed = (float)Convert.ToDouble(LC);
            }
            catch
            {
            }
            try
            {
                RHRRHighestNotClosed = (float)Convert.ToDouble(highnotclosed);
            }
            catch
            {
            }
            try
            {
                RHRRAverage = (float)Convert.ToDouble(average);
            }
            catch
            {
            }
            try
            {
                RHRREval = Convert.ToInt32(eval);
            }
            catch
            {
            }
            try
            {
                RHRRDate = date;
            }
            catch
            {
            }

            try
            {
                RHRRNumNotClosed = Convert.ToInt32(numnotclosed);
            }
            catch
            {
            }
            try
            {
                RHRRNumClosed = Convert.ToInt32(numclosed);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Follows the same parsing and failure rules as SetLHFRMeas but writes the Trunk fields.
        /// The enabled value is stored as a number, and calling this setter does not depend on that
        /// value.
        /// </summary>
        public void SetTrunkMeas(string enabled, string UT, string UW, string LW, string LT, string LC, string highnotclosed, string average, string eval, string date,string numnotclosed,string numclosed)
        {
            try
            {
                TrunkEnabled = Convert.ToInt32(enabled);
            }
            catch
            {
            }
            try
            {
                TrunkUpperTolerance = (float)Convert.ToDouble(UT);
            }
            catch
            {
            }
            try
            {
                TrunkUpperWarning = (float)Convert.ToDouble(UW);
            }
            catch
            {
            }
            try
            {
                TrunkLowerWarning = (float)Convert.ToDouble(LW);
            }
            catch
            {
            }
            try
            {
                TrunkLowerTolerance = (float)Convert.ToDouble(LT);
            }
            catch
            {
            }
            try
            {
                TrunkLowestClosed = (float)Convert.ToDouble(LC);
            }
            catch
            {
            }
            try
            {
                // HighestNotClosed and LowestClosed are parsed separately, and nothing requires
                // one to be below the other.
                TrunkHighestNotClosed = (float)Convert.ToDouble(highnotclosed);
            }
            catch
            {
            }
            try
            {
                TrunkAverage = (float)Convert.ToDouble(average);
            }
            catch
            {
            }
            try
            {
                TrunkEval = Convert.ToInt32(eval);
            }
            catch
            {
            }
            try
            {
                TrunkDate = date;
            }
            catch
            {
            }

            try
            {
                TrunkNumNotClosed = Convert.ToInt32(numnotclosed);
            }
            catch
            {
            }
            try
            {
                TrunkNumClosed = Convert.ToInt32(numclosed);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Follows the same parsing and failure rules as SetLHFRMeas but writes the Hood fields. It
        /// is the last of the six blocks, and no shared field is updated after it.
        /// </summary>
        public void SetHoodMeas(string enabled, string UT, string UW, string LW, string LT, string LC, string highnotclosed, string average, string eval, string date,string numnotclosed,string numclosed)
        {
            try
            {
                HoodEnabled = Convert.ToInt32(enabled);
            }
            catch
            {
            }
            try
            {
                HoodUpperTolerance = (float)Convert.ToDouble(UT);
            }
            catch
            {
            }
            try
            {
                HoodUpperWarning = (float)Convert.ToDouble(UW);
            }
            catch
            {
            }
            try
            {
                HoodLowerWarning = (float)Convert.ToDouble(LW);
            }
            catch
            {
            }
            try
            {
                HoodLowerTolerance = (float)Convert.ToDouble(LT);
            }
            catch
            {
            }
            try
            {
                HoodLowestClosed = (float)Convert.ToDouble(LC);
            }
            catch
            {
            }
            try
            {
                HoodHighestNotClosed = (float)Convert.ToDouble(highnotclosed);
            }
            catch
            {
            }
            try
            {
                HoodAverage = (float)Convert.ToDouble(average);
            }
            catch
            {
            }
            try
            {
                HoodEval = Convert.ToInt32(eval);
            }
            catch
            {
            }
            try
            {
                HoodDate = date;
            }
            catch
            {
            }

            try
            {
                HoodNumNotClosed = Convert.ToInt32(numnotclosed);
            }
            catch
            {
            }
            try
            {
                // As with every other field, a failed parse here leaves HoodNumClosed at its
                // previous value, so a holder reused across records can mix old and new counts.
                HoodNumClosed = Convert.ToInt32(numclosed);
            }
            catch
            {
            }
        }
    }
}
