/*
 * Reads one vehicle spec worksheet through ClosedXML into the view model's properties and returns
 * an operation list and four target tables. Most readers scan rows for a label in column 1 and
 * take columns 2 to 7 as LF, LR, RF, RR, Hood and Trunk values; the target tables are found by a
 * label in column 2. Each reader scans the sheet on its own, and ReadInSymSettings keys its values
 * by ModelName, so ReadInTabName must run first for the same sheet. Errors reported through
 * OnError are queued and later shown one at a time by the timer-driven CheckAlerts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ClosedXML.Excel;
using CalvoMex.EZAnything.Data;
using CalvoMex.MVVM;
using PLS.Data;
using PLS.Data.Models;

namespace PLS.ViewModels
{
    /// <summary>
    /// Holds all the models for the vehicles. Exposes all the methods to load and change files.
    /// </summary>
    public partial class MainViewModel : BindableBase
    {
        #region "LoadModel related functions"

        #region OperationSequence

        /// <summary>
        /// Parse each row of the Excel worksheet and create an Operation and its profiles list.
        /// </summary>
        /// <param name="ws1">Worksheet of the first tab</param>
        /// <returns>List of Operations</returns>
        public List<Operation> ReadOperationSequence(IXLWorksheet ws1)
        {
            // The method works as a small state machine over the rows. foundHeader turns true at
            // the marker row, colToIndexMap is built from the row right after it, and every row
            // after that is read as one operation. If the marker never appears, the loop only
            // skips rows and an empty list is returned.
            bool foundHeader = false;
            Dictionary<string, int> colToIndexMap = null;
            List<Operation> operations = new List<Operation>();

            // Exclude the reserved column names that are not devices
            var nonDeviceColumns = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
                        {
                            "Operation Name",
                            "Door Location"
                        };


            // Parse
            foreach (var row in ws1.Rows())
            {
                if (!foundHeader)
                {
                    // The marker match ignores case but not surrounding spaces, and only column 1
                    // is checked. Rows up to and including the marker produce nothing.
                    if (row.Cell(1).RichText.ToString()
                    .Equals("Operation Sequence", StringComparison.OrdinalIgnoreCase))
                    {
                        foundHeader = true;   // column header lives on the next row
                    }
                    continue;
                }

                // First row after the 'Operation Sequence' marker holds the column headers
                if (colToIndexMap == null)
                {
                    // Header lookups ignore case, so 'door location' also passes the checks below.
                    // A header text found in two columns keeps the later column, because the
                    // indexer overwrites. Every used header cell other than the two reserved names
                    // is later treated as a device column.
                    colToIndexMap = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
                    foreach (var headerCell in row.CellsUsed())
                        colToIndexMap[headerCell.Value.ToString()] = headerCell.Address.ColumnNumber;

                    // A missing 'Door Location' column stops the whole read with an exception. A
                    // missing 'Operation Name' column is only written to the console, and
                    // operations are then built without setting Name.
                    if (!colToIndexMap.ContainsKey("Door Location"))
                        throw new Exception("'Door Location' column is missing.");

                    if (!colToIndexMap.ContainsKey("Operation Name"))
                        Console.WriteLine("'Operation Name' column is missing.");

                    continue;                  // header parsed, move to next row
                }

                // Nothing ends the table, so every later row the sheet enumerates is a candidate.
                // A blank door cell is what keeps rows below the table from becoming operations.
                var doorLocationString = row.Cell(colToIndexMap["Door Location"]).Value.ToString();
                if (string.IsNullOrWhiteSpace(doorLocationString))
                    continue;             // ignore the ones with no door

                // The parse result is ignored. Text that names no DoorLocation member leaves
                // operationDoorLocation at the enum's zero value, and the row is still kept.
                // Matching ignores case, and a numeric string parses as that number.
                Enum.TryParse(doorLocationString, true, out DoorLocation operationDoorLocation);

                Operation myOperation = new Operation(operationDoorLocation);

                // Name is set only when the optional column exists and its cell has text.
                // Otherwise the value left by the Operation constructor stays.
                if (colToIndexMap.TryGetValue("Operation Name", out int opNameIdx))
                {
                    var opNameString = row.Cell(opNameIdx).Value.ToString();
                    if (!string.IsNullOrWhiteSpace(opNameString))
                        myOperation.Name = opNameString;
                }



                // The same header set is used for every row. An empty cell under a device column
                // simply adds no profile for that device on that row.
                foreach (string deviceTypeString in colToIndexMap.Keys.Where(c => !nonDeviceColumns.Contains(c)))
                {
                    // As with the door, an unknown header text leaves deviceType at the enum's
                    // zero value instead of skipping the column.
                    _ = Enum.TryParse(deviceTypeString, true, out DeviceType deviceType);

                    // Value.ToString() gives the formatted value of numeric or date cells, unlike
                    // the RichText reads used elsewhere in this class.
                    var profileString = row.Cell(colToIndexMap[deviceTypeString]).Value.ToString();

                    // Every device type except MVS16 hands its cell text to
                    // PLSProfileManager.ParseProfiles. MVS16 cells are instead read here as a
                    // comma-separated list of point names.
                    if (deviceType != DeviceType.MVS16)
                    {
                        if (!string.IsNullOrWhiteSpace(profileString))
                        {
                            Profile p = PLSProfileManager.ParseProfiles(deviceType, profileString);
                            myOperation.AddProfile(deviceType, p, operationDoorLocation);
                        }
                        continue;
                    }

                    if (!string.IsNullOrWhiteSpace(profileString))
                    {
                        Profile p = new Profile(deviceTypeString, deviceType);
                        // Each piece is trimmed of spaces and double quotes at both ends, so
                        // '"P1", P2' gives P1 and P2. An empty piece between two commas stays as
                        // an empty point name.
                        string[] points = (from string s in profileString.Split(',')
                                           select s.Trim(' ', '"')).ToArray();

                        foreach (string point in points)
                        {
                            p.PointNames.Add(point);
                            // Position is requested for each point, so every MVS16 profile with at
                            // least one point requires Position measurements.
                            p.AddMeasurementTypeToRequiredMeasurements(MeasurementType.Position);
                        }

                        myOperation.AddProfile(deviceType, p, operationDoorLocation);
                    }
                }


                // The operation is added even when no device column produced a profile. The list
                // therefore has one entry per row with a door cell, in sheet order.
                operations.Add(myOperation);



            }

            return operations;
        }
        #endregion

        #region Ais-pass strings
        /// <summary>
        /// Reads the Ais-pass strings for the for the tabs
        /// </summary>
        /// <param name="ws1">Worksheet of the first tab</param>
        public void ReadInAisString(IXLWorksheet ws1)
        {

            // Each of the four groups is found by its own full scan that stops at the first row
            // whose column 1 text matches exactly, case included. Columns 2 to 7 map to LF, LR,
            // RF, RR, Hood and Trunk in that order. A group whose label is absent leaves its six
            // properties as they were.
            foreach (IXLRow row in ws1.Rows())
            {
                if (row.Cell(1).RichText.ToString() == "Ais Pass Strings")
                {
                    LFAisPass = row.Cell(2).RichText.ToString();
                    LRAisPass = row.Cell(3).RichText.ToString();
                    RFAisPass = row.Cell(4).RichText.ToString();
                    RRAisPass = row.Cell(5).RichText.ToString();
                    HoodAisPass = row.Cell(6).RichText.ToString();
                    TrunkAisPass = row.Cell(7).RichText.ToString();
                    break;
                }
            }
            // The fail strings use the same column layout as the pass strings above.
            foreach (IXLRow row in ws1.Rows())
            {
                if (row.Cell(1).RichText.ToString() == "Ais Fail Strings")
                {
                    LFAisFail = row.Cell(2).RichText.ToString();
                    LRAisFail = row.Cell(3).RichText.ToString();
                    RFAisFail = row.Cell(4).RichText.ToString();
                    RRAisFail = row.Cell(5).RichText.ToString();
                    HoodAisFail = row.Cell(6).RichText.ToString();
                    TrunkAisFail = row.Cell(7).RichText.ToString();
                    break;
                }
            }

            // The window groups reuse the same layout and are stored in the W-named properties.
            foreach (IXLRow row in ws1.Rows())
            {
                if (row.Cell(1).RichText.ToString() == "Ais Window Pass Strings")
                {
                    LFWAisPass = row.Cell(2).RichText.ToString();
                    LRWAisPass = row.Cell(3).RichText.ToString();
                    RFWAisPass = row.Cell(4).RichText.ToString();
                    RRWAisPass = row.Cell(5).RichText.ToString();
                    HoodWAisPass = row.Cell(6).RichText.ToString();
                    TrunkWAisPass = row.Cell(7).RichText.ToString();
                    break;
                }
            }
            foreach (IXLRow row in ws1.Rows())
            {
                if (row.Cell(1).RichText.ToString() == "Ais Window Fail Strings")
                {
                    LFWAisFail = row.Cell(2).RichText.ToString();
                    LRWAisFail = row.Cell(3).RichText.ToString();
                    RFWAisFail = row.Cell(4).RichText.ToString();
                    RRWAisFail = row.Cell(5).RichText.ToString();
                    HoodWAisFail = row.Cell(6).RichText.ToString();
                    TrunkWAisFail = row.Cell(7).RichText.ToString();
                    break;
                }
            }
        }

        #endregion

        #region TargetsReading

        #region Read UT
        /// <summary>
        /// Reads the UT target values for the for the tabs
        /// </summary>
        /// <param name="ws1">Worksheet of the first tab</param>
        /// <returns>A dictionary of UTs</returns>
        public Dictionary<int, List<double>> ReadInUTs(IXLWorksheet ws1)
        {
            //find starting row
            int startingRow = 1;
            // If no row has "UT" in column 2, startingRow ends at one more than the number of used
            // rows and the table scan below starts from there.
            foreach (IXLRow row in ws1.Rows())
            {
                // Unlike the other readers, the label is looked for in column 2. The ages are read
                // from column 1 of the label row and the rows below it.
                if (row.Cell(2).RichText.ToString() == "UT")
                {
                    // RowNumber is the real sheet row, so the count kept by startingRow++ only
                    // matters when no label is found.
                    startingRow = row.RowNumber();
                    break;
                }
                startingRow++;
            }

            //find how many lines in chart
            bool isEmpty = false;
            // The table length is the run of consecutive rows just below the label row whose
            // column 1 cell is not empty, and the first empty one ends it. For example, a label in
            // row 10, ages in rows 11 to 14 and row 15 empty give rowCounter 4 and endingRow 14.
            int rowLocation = startingRow + 1;
            int rowCounter = 0;
            while (!isEmpty)
            {
                // IsEmpty on the column 1 cell is the only end test. A cell holding only spaces is
                // not empty, so that row is counted.
                if (ws1.Row(rowLocation).Cell(1).IsEmpty())
                    isEmpty = true;
                else
                {
                    rowLocation++;
                    rowCounter++;
                }
            }

            int endingRow = startingRow + rowCounter;


            //go through cells and read values
            Dictionary<int, List<double>> UTDict = new Dictionary<int, List<double>>();

            // The loop bound is inclusive and starts at the label row, so that row is read too. It
            // is dropped by the age check only if its column 1 reads 'Age' or is empty.
            for (int i = startingRow; i < endingRow + 1; i++)
            {
               IXLRow r = ws1.Row(i);

                    string age = r.Cell(1).RichText.ToString();
                    string ut = r.Cell(2).RichText.ToString(); 
                    string ut6 =  r.Cell(3).RichText.ToString();
                    string ut2 = r.Cell(4).RichText.ToString();
                    string ut3 =  r.Cell(5).RichText.ToString();
                    string ut4 = r.Cell(6).RichText.ToString();
                    string ut5 = r.Cell(7).RichText.ToString();
                // Any other column 1 text reaches Convert.ToInt32. Non-integer text such as '12.5'
                // throws FormatException and stops the whole read.
                if (age != "Age" & age != "")
                {


                    // The list reorders the columns: index 0 is column 2, index 1 is column 4,
                    // index 2 is column 3, then columns 5, 6 and 7. The LT, UW and LW readers use
                    // the same column order, so one index means the same column in all four
                    // tables. Blank or unreadable cells become 0 through CheckSpecDouble.
                    List<double> tempList = new List<double>() {
                        CheckSpecDouble(ut), CheckSpecDouble(ut2),CheckSpecDouble(ut6), CheckSpecDouble(ut3),CheckSpecDouble(ut4),
                        CheckSpecDouble(ut5)
                    };

                    // A repeated age replaces the earlier row's list, so the last row for an age
                    // wins.
                    if (!UTDict.Keys.Contains(Convert.ToInt32(age)))
                        UTDict.Add(Convert.ToInt32(age), tempList);
                    else
                        UTDict[Convert.ToInt32(age)] = tempList;
                }

               
            }

            return UTDict;
        }
        #endregion

        #region Read LT
        /// <summary>
        /// Reads the LT target values for the for the tabs
        /// </summary>
        /// <param name="ws1">Worksheet of the first tab</param>
        /// <returns>A dictionary of LTs</returns>
        public Dictionary<int, List<double>> ReadInLTs(IXLWorksheet ws1)
        {
            //find starting row
            int startingRow = 1;
            foreach (IXLRow row in ws1.Rows())
            {
                // This is the same search as ReadInUTs but for the 'LT' label in column 2. Table
                // length, inclusive loop and age rules are identical.
                if (row.Cell(2).RichText.ToString() == "LT")
                {
                    startingRow = row.RowNumber();
                    break;
                }
                startingRow++;
            }

            //find how many lines in chart
            bool isEmpty = false;
            int rowLocation = startingRow + 1;
            int rowCounter = 0;
            while (!isEmpty)
            {
                if (ws1.Row(rowLocation).Cell(1).IsEmpty())
                    isEmpty = true;
                else
                {
                    rowLocation++;
                    rowCounter++;
                }
            }

            int endingRow = startingRow + rowCounter;


            //go through cells and read values
            Dictionary<int, List<double>> LTDict = new Dictionary<int, List<double>>();

            for (int i = startingRow; i < endingRow + 1; i++)
            {
                IXLRow r = ws1.Row(i);

                    string age = r.Cell(1).RichText.ToString();
                    string Lt6 = r.Cell(2).RichText.ToString();
                    string Lt = r.Cell(3).RichText.ToString();
                    string Lt4 = r.Cell(4).RichText.ToString();
                    string Lt2 = r.Cell(5).RichText.ToString();
                    string Lt5 = r.Cell(6).RichText.ToString();
                    string Lt3 = r.Cell(7).RichText.ToString();
                if (age != "Age" & age != "")
                {
                    // The variable names differ from the UT reader, but the list again takes
                    // columns 2, 4, 3, 5, 6 and 7 in that order.
                    List<double> tempList = new List<double>()
                    {
                        CheckSpecDouble(Lt6), CheckSpecDouble(Lt4), CheckSpecDouble(Lt),CheckSpecDouble(Lt2),
                        CheckSpecDouble(Lt5),CheckSpecDouble(Lt3)
                    };


                    if (!LTDict.Keys.Contains(Convert.ToInt32(age)))
                        LTDict.Add(Convert.ToInt32(age), tempList);
                    else
                        LTDict[Convert.ToInt32(age)] = tempList;
                }

               
            }

            return LTDict;
        }
        #endregion

        #region Read UW
        /// <summary>
        /// Reads the UW target values for the for the tabs
        /// </summary>
        /// <param name="ws1">Worksheet of the first tab</param>
        /// <returns>A dictionary of UWs</returns>
        public Dictionary<int, List<double>> ReadInUWs(IXLWorksheet ws1)
        {
            //find starting row
            int startingRow = 1;
            foreach (IXLRow row in ws1.Rows())
            {
                // This is the same search for the 'UW' label in column 2, with the same
                // table-length and age rules as ReadInUTs.
                if (row.Cell(2).RichText.ToString() == "UW")
                {
                    startingRow = row.RowNumber();
                    break;
                }
                startingRow++;
            }

            //find how many lines in chart
            bool isEmpty = false;
            int rowLocation = startingRow + 1;
            int rowCounter = 0;
            while (!isEmpty)
            {
                if (ws1.Row(rowLocation).Cell(1).IsEmpty())
                    isEmpty = true;
                else
                {
                    rowLocation++;
                    rowCounter++;
                }
            }

            int endingRow = startingRow + rowCounter;


            //go through cells and read values
            Dictionary<int, List<double>> UWDict = new Dictionary<int, List<double>>();

            for (int i = startingRow; i < endingRow + 1; i++)
            {
                IXLRow r = ws1.Row(i);

                    string age = r.Cell(1).RichText.ToString();
                    string UW6 = r.Cell(2).RichText.ToString();
                    string UW = r.Cell(3).RichText.ToString();
                    string UW4 = r.Cell(4).RichText.ToString();
                    string UW2 = r.Cell(5).RichText.ToString();
                    string UW5 = r.Cell(6).RichText.ToString();
                    string UW3 = r.Cell(7).RichText.ToString();
                if (age != "Age" & age != "")
                {

                    // The column order is again 2, 4, 3, 5, 6, 7, matching the other three tables.
                    List<double> tempList = new List<double>()
                    {
                        CheckSpecDouble(UW6), CheckSpecDouble(UW4), CheckSpecDouble(UW),CheckSpecDouble(UW2),
                        CheckSpecDouble(UW5),CheckSpecDouble(UW3)
                    };

                    if (!UWDict.Keys.Contains(Convert.ToInt32(age)))
                        UWDict.Add(Convert.ToInt32(age), tempList);
                    else
                        UWDict[Convert.ToInt32(age)] = tempList;
                }

                
            }

            return UWDict;
        }
        #endregion

        #region Read LW
        /// <summary>
        /// Reads the LW target values for the for the tabs
        /// </summary>
        /// <param name="ws1">Worksheet of the first tab</param>
        /// <returns>A dictionary of LWs</returns>
        public Dictionary<int, List<double>> ReadInLWs(IXLWorksheet ws1)
        {
            //find starting row
            int startingRow = 1;
            foreach (IXLRow row in ws1.Rows())
            {
                // This is the same search for the 'LW' label in column 2, with the same
                // table-length and age rules as ReadInUTs.
                if (row.Cell(2).RichText.ToString() == "LW")
                {
                    startingRow = row.RowNumber();
                    break;
                }
                startingRow++;
            }

            //find how many lines in chart
            bool isEmpty = false;
            int rowLocation = startingRow + 1;
            int rowCounter = 0;
            while (!isEmpty)
            {
                if (ws1.Row(rowLocation).Cell(1).IsEmpty())
                    isEmpty = true;
                else
                {
                    rowLocation++;
                    rowCounter++;
                }
            }

            int endingRow = startingRow + rowCounter;


            //go through cells and read values
            Dictionary<int, List<double>> LWDict = new Dictionary<int, List<double>>();

            for (int i = startingRow; i < endingRow + 1; i++)
            {
                IXLRow r = ws1.Row(i);

                    string age = r.Cell(1).RichText.ToString();            
                    string LW6 =  r.Cell(2).RichText.ToString();
                    string LW = r.Cell(3).RichText.ToString();
                    string LW4 = r.Cell(4).RichText.ToString();
                    string LW2 = r.Cell(5).RichText.ToString();
                    string LW5 = r.Cell(6).RichText.ToString();
                    string LW3 = r.Cell(7).RichText.ToString();
                if (age != "Age" & age != "")
                {
                    // The column order is again 2, 4, 3, 5, 6, 7. A repeated age below keeps the
                    // last row.
                    List<double> tempList = new List<double>() {
                        CheckSpecDouble(LW6), CheckSpecDouble(LW4), CheckSpecDouble(LW),CheckSpecDouble(LW2),
                        CheckSpecDouble(LW5),CheckSpecDouble(LW3)
                    };

                    if (!LWDict.Keys.Contains(Convert.ToInt32(age)))
                        LWDict.Add(Convert.ToInt32(age), tempList);
                    else
                        LWDict[Convert.ToInt32(age)] = tempList;
                }

               
            }

            return LWDict;
        }
        #endregion

        #region SpecDoubleConv
        /// <summary>
        /// Converts a spec cell text to a double, retrying with a comma as decimal separator
        /// </summary>
        /// <param name="toconvert">Text to convert</param>
        /// <returns>The converted value, or 0 if it could not be parsed</returns>
        public double CheckSpecDouble(string toconvert)
        {
            // Only FormatException triggers the fallback. Other exceptions from Double.Parse, such
            // as ArgumentNullException for null, propagate to the caller.
            double tempnum = 0;
            System.Globalization.CultureInfo provider;

            // Parsing with CurrentCulture means the same file can read differently under different
            // regional settings. The fallback below covers text containing '.' that the current
            // culture rejects.
            provider = System.Globalization.CultureInfo.CurrentCulture;
            try
            {
                // Signs and surrounding whitespace are accepted; thousands separators are
                // rejected and throw FormatException here.
                tempnum = Double.Parse(toconvert, System.Globalization.NumberStyles.AllowDecimalPoint
                    | System.Globalization.NumberStyles.AllowLeadingSign
                    | System.Globalization.NumberStyles.AllowLeadingWhite
                    | System.Globalization.NumberStyles.AllowTrailingWhite, provider);
            }
            catch (FormatException)
            {
                // Text without '.' that fails keeps tempnum at 0, so an empty cell, plain words,
                // or a ',' decimal under a '.'-decimal culture all read as 0. Under a ',' decimal
                // culture, '2.5' fails the first parse and reads as 2.5 here. If this parse also
                // fails, for example on '1.2.3', its FormatException leaves the method.
                if (toconvert.Contains("."))
                {
                    // '.' is read as the decimal point whatever the current culture, so a
                    // '.'-decimal culture does not read a ',' put in its place as a thousands
                    // separator.
                    tempnum = Double.Parse(toconvert, System.Globalization.CultureInfo.InvariantCulture);
                }

                
            }
            return tempnum;
        }
        #endregion

        #endregion

        #region Read Strings
        /// <summary>
        /// Reads the model name from the worksheet name
        /// </summary>
        public void ReadInTabName(IXLWorksheet ws1)
        {
            // The worksheet's tab name becomes ModelName, not any cell value.
            ModelName = ws1.Name;
        }
        #region DisplayName
        /// <summary>
        /// Reads In The DisplayName
        /// </summary>
        /// <param name="ws1">The WorkSheet for the first TAB</param>
        public void ReadInCarname(IXLWorksheet ws1)
        {

            // This reads fixed cell B1 (row 1, column 2) with no label search. An empty cell gives
            // an empty DisplayName.
            DisplayName = ws1.Row(1).Cell(2).RichText.ToString();
        }
        #endregion

        #region CarImagePath
        /// <summary>
        /// Reads the vehicle image path
        /// </summary>
        public void ReadInCarImagePath(IXLWorksheet ws1)
        {
            // This reads fixed cell B2 the same way as the display name.
            CarImagePath = ws1.Row(2).Cell(2).RichText.ToString();
        }
        #endregion
        /// <summary>
        /// Reads the VIN mask, inserting '-' after each character when none is present
        /// </summary>
        public void ReadInVinMask(IXLWorksheet ws1)
        {
            // The loop has no break, so when several rows are labelled 'Vin Mask' the last one
            // sets VinMask. With no such row, VinMask is left unchanged.
            foreach (IXLRow row in ws1.Rows())
            {
                var first = row.Cell(1).RichText.ToString();

                if (row.Cell(1).RichText.ToString() == "Vin Mask")
                {


                    var tempname = row.Cell(2).RichText.ToString();

                    // Any '-' anywhere keeps the text as written. Otherwise a '-' follows every
                    // character, the last one included, so 'ABC' becomes 'A-B-C-'. An empty cell
                    // stays empty.
                    if (!tempname.Contains('-'))
                    {
                        string tempnamefinal = "";
                        foreach (var character in tempname)
                        {
                            tempnamefinal += character.ToString() + "-";
                        }

                        tempname = tempnamefinal;
                    }
                    VinMask = tempname;
                }
            }
        }


        /// <summary>
        /// Reads the door display names, using defaults when none are given
        /// </summary>
        public void ReadInDoorDisplayNames(IXLWorksheet ws1)
        {
            // The first row with either label spelling supplies all six names from columns 2 to 7,
            // for LF, LR, RF, RR, Hood and Trunk.
            string tempSideLFC = "";
            string tempSideLRC = "";
            string tempSideRFC = "";
            string tempSideRRC = "";
            string tempSideHC = "";
            string tempSideTC = "";


            foreach (IXLRow row in ws1.Rows())
            {
                var first = row.Cell(1).RichText.ToString();

                if (row.Cell(1).RichText.ToString() == "Door Disp. Name:" || row.Cell(1).RichText.ToString() == "Door Disp.Name:")
                {

                    tempSideLFC = row.Cell(2).RichText.ToString();

                    tempSideLRC = row.Cell(3).RichText.ToString();

                    tempSideRFC = row.Cell(4).RichText.ToString();

                    tempSideRRC = row.Cell(5).RichText.ToString();

                    tempSideHC = row.Cell(6).RichText.ToString();

                    tempSideTC = row.Cell(7).RichText.ToString();

                    break;
                }


            }

            // Only the LF cell decides between defaults and sheet values. If it is empty, all six
            // defaults apply even when other cells have text. If it has text, the other five are
            // copied as they are, empty ones included.
            if (tempSideLFC == "")
            {
                LFDName = "Left Front";
                LRDName = "Left Rear";
                RFDName = "Right Front";
                RRDName = "Right Rear";
                HDName = "Hood";
                TKName = "Trunk";
            }
            else
            {
                LFDName = tempSideLFC;
                LRDName = tempSideLRC;
                RFDName = tempSideRFC;
                RRDName = tempSideRRC;
                HDName = tempSideHC;
                TKName = tempSideTC;
            }



        }

        /// <summary>
        /// reads in custom messages from "Custom Messages:" row in worksheet
        /// </summary>
        /// <param name="ws1">The WorkSheet for the FIRST"CustomMessages:"row</param>
        public void ReadInCustomMessages(IXLWorksheet ws1)
        {
            string tempSideLFC = "";
            string tempSideLRC = "";
            string tempSideRFC = "";
            string tempSideRRC = "";
            string tempSideHC = "";
            string tempSideTC = "";
            // This matches 'CustomMessages1' with or without a trailing colon and stops at the
            // first such row.
            foreach (IXLRow row in ws1.Rows())
            {
                if (row.Cell(1).RichText.ToString() == "CustomMessages1" || row.Cell(1).RichText.ToString() == "CustomMessages1:")
                {
                    tempSideLFC = row.Cell(2).RichText.ToString();

                    tempSideLRC = row.Cell(3).RichText.ToString();

                    tempSideRFC = row.Cell(4).RichText.ToString();

                    tempSideRRC = row.Cell(5).RichText.ToString();

                    tempSideHC = row.Cell(6).RichText.ToString();

                    tempSideTC = row.Cell(7).RichText.ToString();
                    break;
                }


            }




            // No defaults apply here. Without a matching row, all six properties are set to empty
            // strings, replacing any earlier values.
            LFCustom = tempSideLFC;
            LRCustom = tempSideLRC;
            RFCustom = tempSideRFC;
            RRCustom = tempSideRRC;
            HDCustom = tempSideHC;
            TKCustom = tempSideTC;
            // Custom1 mirrors only the LF message.
            Custom1 = LFCustom;
        }

        /// <summary>
        /// Reads custom message for door usage
        /// </summary>
        /// <param name="ws1">The WorkSheet for the SECOND "CustomMessages:"row</param>
        public void ReadInCustomMessages2(IXLWorksheet ws1)
        {
            string tempSideLFC = "";
            string tempSideLRC = "";
            string tempSideRFC = "";
            string tempSideRRC = "";
            string tempSideHC = "";
            string tempSideTC = "";
            foreach (IXLRow row in ws1.Rows())
            {
                // This uses the same layout as ReadInCustomMessages, for the 'CustomMessages2'
                // row. It gives the same empty-string result when the row is absent.
                if (row.Cell(1).RichText.ToString() == "CustomMessages2" || row.Cell(1).RichText.ToString() == "CustomMessages2:")
                {
                    tempSideLFC = row.Cell(2).RichText.ToString();

                    tempSideLRC = row.Cell(3).RichText.ToString();

                    tempSideRFC = row.Cell(4).RichText.ToString();

                    tempSideRRC = row.Cell(5).RichText.ToString();

                    tempSideHC = row.Cell(6).RichText.ToString();

                    tempSideTC = row.Cell(7).RichText.ToString();
                    break;
                }


            }




            LFCustom2 = tempSideLFC;
            LRCustom2 = tempSideLRC;
            RFCustom2 = tempSideRFC;
            RRCustom2 = tempSideRRC;
            HDCustom2 = tempSideHC;
            TKCustom2 = tempSideTC;
            // Custom2 takes the LF value, as Custom1 does.
            Custom2 = LFCustom2;
        }

        /// <summary>
        /// Reads FrontDif and RearDif
        /// </summary>
        /// <param name="ws1">The WorkSheet holding the "FrontDif" and "RearDif" rows</param>
        public void ReadInSymSettings(IXLWorksheet ws1)
        {
            // Each value starts at 0 and stays 0 when its label is absent. Only the two spellings
            // shown match, so 'FRONTDIF' is not found. With no break, the last matching row wins.
            double FrontDif = 0;
            double RearDif = 0;

            foreach (IXLRow row in ws1.Rows())
            {
                if (row.Cell(1).RichText.ToString() == "FrontDif" || row.Cell(1).RichText.ToString() == "frontdif")
                {

                    // Column 2 goes through CheckSpecDouble, so a blank cell gives 0.
                    FrontDif = CheckSpecDouble(row.Cell(2).RichText.ToString());
                }
            }

            foreach (IXLRow row in ws1.Rows())
            {
                if (row.Cell(1).RichText.ToString() == "RearDif" || row.Cell(1).RichText.ToString() == "reardif")
                {

                    RearDif = CheckSpecDouble(row.Cell(2).RichText.ToString());
                }
            }


            // Both entries are keyed by the current ModelName, so ReadInTabName must already have
            // set it for this sheet.
            ModelFrontDifValue.Add(ModelName, FrontDif);
            ModelRearDifValue.Add(ModelName, RearDif);
        }

        #region ReadInDoorEnabled
        /// <summary>
        /// Reads door enable flags from the first row labelled 'Door Enabled', with or without a
        /// colon, using columns 2 to 7 for LF, LR, RF, RR, Hood and Trunk.
        /// </summary>
        public void ReadInDoorEnabled(IXLWorksheet ws1)
        {
            string tempSideLFC = "";
            string tempSideLRC = "";
            string tempSideRFC = "";
            string tempSideRRC = "";
            string tempSideHC = "";
            string tempSideTC = "";
            foreach (IXLRow row in ws1.Rows())
            {
                if (row.Cell(1).RichText.ToString() == "Door Enabled:" || row.Cell(1).RichText.ToString() == "Door Enabled")
                {
                    tempSideLFC = row.Cell(2).RichText.ToString();

                    tempSideLRC = row.Cell(3).RichText.ToString();

                    tempSideRFC = row.Cell(4).RichText.ToString();

                    tempSideRRC = row.Cell(5).RichText.ToString();

                    tempSideHC = row.Cell(6).RichText.ToString();

                    tempSideTC = row.Cell(7).RichText.ToString();
                    break;
                }

            }

            // An empty LF cell selects the defaults: the four side doors enabled, hood and trunk
            // disabled.
            if (tempSideLFC == "")
            {
                LFEnabled = true;
                LREnabled = true;
                RFEnabled = true;
                RREnabled = true;
                HDEnabled = false;
                TKEnabled = false;
            }
            else
            {

                // Each cell must hold integer text; 0 gives false and any other integer gives
                // true, so '1' and '2' both enable. Once LF has text, an empty or non-integer cell
                // at a later position throws FormatException, and the flags after it are not set.
                LFEnabled = Convert.ToBoolean(Convert.ToInt32(tempSideLFC));
                LREnabled = Convert.ToBoolean(Convert.ToInt32(tempSideLRC));
                RFEnabled = Convert.ToBoolean(Convert.ToInt32(tempSideRFC));
                RREnabled = Convert.ToBoolean(Convert.ToInt32(tempSideRRC));
                HDEnabled = Convert.ToBoolean(Convert.ToInt32(tempSideHC));
                TKEnabled = Convert.ToBoolean(Convert.ToInt32(tempSideTC));
            }

        }
        #endregion

        #region ReadInWindowEnabled
        /// <summary>
        /// Reads window measurement flags from rows whose column 1 is exactly 'Window Measurement
        /// Enabled', with columns 2 to 7 in the usual position order.
        /// </summary>
        public void ReadInWindowEnabled(IXLWorksheet ws1)
        {

            foreach (IXLRow row in ws1.Rows())
            {

                // The six holders are reset for every row, so a row without the label leaves them
                // empty and the check below changes nothing for that row.
                string tempSideLFC = string.Empty;
                string tempSideLRC = string.Empty;
                string tempSideRFC = string.Empty;
                string tempSideRRC = string.Empty;
                string tempSideHC = string.Empty;
                string tempSideTC = string.Empty;
                if (row.Cell(1).RichText.ToString() == "Window Measurement Enabled")
                {
                    tempSideLFC = row.Cell(2).RichText.ToString();

                    tempSideLRC = row.Cell(3).RichText.ToString();

                    tempSideRFC = row.Cell(4).RichText.ToString();

                    tempSideRRC = row.Cell(5).RichText.ToString();

                    tempSideHC = row.Cell(6).RichText.ToString();

                    tempSideTC = row.Cell(7).RichText.ToString();
                }




                // There is no break, so each matching row whose LF cell has text overwrites the
                // flags, and the last such row wins. Without any match, the flags keep their
                // previous values. The integer rule from ReadInDoorEnabled applies.
                if (!string.IsNullOrWhiteSpace(tempSideLFC))
                {
                    LHFRWindowEnabled = Convert.ToBoolean(Convert.ToInt32(tempSideLFC));
                    LHRRWindowEnabled = Convert.ToBoolean(Convert.ToInt32(tempSideLRC));
                    RHFRWindowEnabled = Convert.ToBoolean(Convert.ToInt32(tempSideRFC));
                    RHRRWindowEnabled = Convert.ToBoolean(Convert.ToInt32(tempSideRRC));
                    HoodWindowEnabled = Convert.ToBoolean(Convert.ToInt32(tempSideHC));
                    TrunkWindowEnabled = Convert.ToBoolean(Convert.ToInt32(tempSideTC));
                }
            }



        }
        #endregion

        #region ReadInWindowImagePath
        /// <summary>
        /// Reads window image paths from the first row labelled 'Window Image Path', with or
        /// without a colon.
        /// </summary>
        public void ReadInWindowImagePath(IXLWorksheet ws1)
        {

            string tempSideLFC = "";
            string tempSideLRC = "";
            string tempSideRFC = "";
            string tempSideRRC = "";
            string tempSideHC = "";
            string tempSideTC = "";
            foreach (IXLRow row in ws1.Rows())
            {
                if (row.Cell(1).RichText.ToString() == "Window Image Path:" || row.Cell(1).RichText.ToString() == "Window Image Path")
                {
                    tempSideLFC = row.Cell(2).RichText.ToString();

                    tempSideLRC = row.Cell(3).RichText.ToString();

                    tempSideRFC = row.Cell(4).RichText.ToString();

                    tempSideRRC = row.Cell(5).RichText.ToString();

                    tempSideHC = row.Cell(6).RichText.ToString();

                    tempSideTC = row.Cell(7).RichText.ToString();
                    break;
                }

            }

            // An empty LF cell clears all six window image paths, so values from an earlier read
            // do not remain. Otherwise the six cells are copied as they are.
            if (tempSideLFC == "")
            {
                LFWindowImage = "";
                LRWindowImage = "";
                RFWindowImage = "";
                RRWindowImage = "";
                HoodWindowImage = "";
                TrunkWindowImage = "";
            }
            else
            {
                LFWindowImage = tempSideLFC;
                LRWindowImage = tempSideLRC;
                RFWindowImage = tempSideRFC;
                RRWindowImage = tempSideRRC;
                HoodWindowImage = tempSideHC;
                TrunkWindowImage = tempSideTC;
            }
        }
        #endregion

        #region ReadInDoorImagePath
        /// <summary>
        /// Reads door image paths from the first row labelled 'Door Image Path', with or without a
        /// colon.
        /// </summary>
        public void ReadInDoorImagePath(IXLWorksheet ws1)
        {

            string tempSideLFC = "";
            string tempSideLRC = "";
            string tempSideRFC = "";
            string tempSideRRC = "";
            string tempSideHC = "";
            string tempSideTC = "";
            foreach (IXLRow row in ws1.Rows())
            {
                if (row.Cell(1).RichText.ToString() == "Door Image Path:" || row.Cell(1).RichText.ToString() == "Door Image Path")
                {
                    tempSideLFC = row.Cell(2).RichText.ToString();

                    tempSideLRC = row.Cell(3).RichText.ToString();

                    tempSideRFC = row.Cell(4).RichText.ToString();

                    tempSideRRC = row.Cell(5).RichText.ToString();

                    tempSideHC = row.Cell(6).RichText.ToString();

                    tempSideTC = row.Cell(7).RichText.ToString();
                    break;
                }

            }

            // This follows the same rule as the window images: an empty LF cell clears all six
            // door image paths.
            if (tempSideLFC == "")
            {
                LFDoorImage = "";
                LRDoorImage = "";
                RFDoorImage = "";
                RRDoorImage = "";
                HoodImage = "";
                TrunkImage = "";
            }
            else
            {
                LFDoorImage = tempSideLFC;
                LRDoorImage = tempSideLRC;
                RFDoorImage = tempSideRFC;
                RRDoorImage = tempSideRRC;
                HoodImage = tempSideHC;
                TrunkImage = tempSideTC;
            }
        }
        #endregion

        #region ReadInDoorRadius
        /// <summary>
        /// Reads six door radii from the first row labelled 'Door Radius', with or without a colon.
        /// All six stay empty when no row carries the label, and the parses below then fall back to
        /// 1.
        /// </summary>
        public void ReadInDoorRadius(IXLWorksheet ws1)
        {

            string tempSideLFC = "";
            string tempSideLRC = "";
            string tempSideRFC = "";
            string tempSideRRC = "";
            string tempSideHC = "";
            string tempSideTC = "";
            foreach (IXLRow row in ws1.Rows())
            {
                if (row.Cell(1).RichText.ToString() == "Door Radius:" || row.Cell(1).RichText.ToString() == "Door Radius")
                {
                    tempSideLFC = row.Cell(2).RichText.ToString();

                    tempSideLRC = row.Cell(3).RichText.ToString();

                    tempSideRFC = row.Cell(4).RichText.ToString();

                    tempSideRRC = row.Cell(5).RichText.ToString();

                    tempSideHC = row.Cell(6).RichText.ToString();

                    tempSideTC = row.Cell(7).RichText.ToString();
                    break;
                }

            }

            // Each radius is parsed on its own with the current culture. Any failure, such as an
            // empty or non-numeric cell, sets just that radius to 1 while the others still parse.
            // For example, LF '350' and LR '' give 350 and 1.
            try
            {
                LFDoorRadius = Convert.ToDouble(tempSideLFC);
            }
            catch
            {
                LFDoorRadius = 1;
            }

            try
            {
                LRDoorRadius = Convert.ToDouble(tempSideLRC);
            }
            catch
            {
                LRDoorRadius = 1;
            }

            try
            {
                RFDoorRadius = Convert.ToDouble(tempSideRFC);
            }
            catch
            {
                RFDoorRadius = 1;
            }
            try
            {
                RRDoorRadius = Convert.ToDouble(tempSideRRC);
            }
            catch
            {
                RRDoorRadius = 1;
            }

            try
            {
                HDDoorRadius = Convert.ToDouble(tempSideHC);
            }
            catch
            {
                HDDoorRadius = 1;
            }
            try
            {
                TKDoorRadius = Convert.ToDouble(tempSideTC);
            }
            catch
            {
                TKDoorRadius = 1;
            }
        }

        #endregion

        #region ReadInDoorMode
        public void ReadInDoorMode(IXLWorksheet ws1)
        {

            string tempSideLFC = "";
            string tempSideLRC = "";
            string tempSideRFC = "";
            string tempSideRRC = "";
            string tempSideHC = "";
            string tempSideTC = "";
            foreach (IXLRow row in ws1.Rows())
            {
                // Four label spellings are accepted, with or without '/Unit' and the colon, and
                // the first match wins.
                if (row.Cell(1).RichText.ToString() == "Door Mode/Unit:" || row.Cell(1).RichText.ToString() == "Door Mode/Unit"
                    || row.Cell(1).RichText.ToString() == "Door Mode:" || row.Cell(1).RichText.ToString() == "Door Mode")
                {
                    tempSideLFC = row.Cell(2).RichText.ToString();

                    tempSideLRC = row.Cell(3).RichText.ToString();

                    tempSideRFC = row.Cell(4).RichText.ToString();

                    tempSideRRC = row.Cell(5).RichText.ToString();

                    tempSideHC = row.Cell(6).RichText.ToString();

                    tempSideTC = row.Cell(7).RichText.ToString();
                    break;
                }

            }

            // Modes change only when the LF cell has text. Otherwise all six keep what they held
            // before this call, unlike the image paths, which are cleared.
            if (tempSideLFC != "")
            {
                LFDoorMode = tempSideLFC;
                LRDoorMode = tempSideLRC;
                RFDoorMode = tempSideRFC;
                RRDoorMode = tempSideRRC;
                HoodDoorMode = tempSideHC;
                TrunkDoorMode = tempSideTC;
            }
        }
        #endregion

        #region ReadInVehicleImage
        public string ReadInVehicleImage(IXLWorksheet ws1)
        {
            // The worksheet is not read, and every call returns an empty string.
            return ("");
        }
        #endregion


        #endregion
        #endregion

        public void OnError(object sender, CalvoMex.EZAnything.ErrorEventArgs errorEventArgs)
        {
            // Errors are only queued here, and CheckAlerts shows them later. A null message
            // becomes an empty caption, and the buttons are fixed to OK.
            AlertQueue.Enqueue(new AlertInfo
            {
                Title = errorEventArgs.ErrorTitle,
                Caption = errorEventArgs.ErrorMessage ?? "",
                ButtonOptions = MessageBoxButton.OK,
                Exception = errorEventArgs.Exception
            });
        }


        // Call this from a timer event
        public void CheckAlerts(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Each call shows at most one alert, so a backlog is shown one alert per call.
            if (AlertQueue.Any())
            {
                // Dispatcher.Invoke runs the block on the UI thread and waits for it, so the
                // calling thread stays blocked while the message box is open.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {

                    try
                    {
                        // The alert is removed before it is shown, so a box that fails to show is
                        // not retried.
                        var alert = AlertQueue.Dequeue();
                        var result = DevExpress.Xpf.Core.DXMessageBox.Show(alert.Caption, alert.Title,
                            alert.ButtonOptions, MessageBoxImage.Warning);
                        // The callback, if set, receives the button the user chose. Any exception
                        // from dequeuing, showing the box or the callback is caught and discarded
                        // inside the block.
                        alert.CallBack?.Invoke(result);
                    }
                    catch (Exception)
                    {
                    }

                });
            }
        }
    }
}
