/*
 * Loads and saves the shift chart settings workbook with ClosedXML and keeps its shifts and
 * options in properties that raise PropertyChanged for binding. The constructor loads the file
 * when it exists. GetChartData reads shift rows from row 2 until it reaches an empty cell or a
 * label, then reads the option rows beneath them. WriteChart builds a new workbook from the
 * current state and overwrites the file. Because graphby and threshold have no properties, only
 * these two methods carry them from file to file.
 */
using ClosedXML.Excel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;

namespace RendaBex.Model
{
    /// <summary>
    /// PLS\Settings\ShiftChartSettings.xlsx, laid out as PLS's shift chart reads it (006
    /// ShiftBarControl.LoadShiftGraphData): a heading row, one row per shift (name, from, to), then
    /// the rows "Graph By", "Number Of Days", start date, end date and threshold, each value in
    /// column 2. A blank number of days makes PLS chart the dates from start to end.
    /// </summary>
    public class ShiftChartManager : INotifyPropertyChanged
    {
        /// <summary>
        /// This is a public field, not a property, so changing it raises no notification;
        /// GetChartData and WriteChart both read it at call time.
        /// </summary>
        public string ShiftChartPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\CalvoMex\\PLS\\Settings\\ShiftChartSettings.xlsx";

        private List<ShiftTime> chartdata = new List<ShiftTime>();
        private DateTime startdate = DateTime.Today;
        private DateTime enddate = DateTime.Today;
        /// <summary>
        /// This is kept as text because the cell may be blank; "7" is also the value
        /// ClearAndDefault restores.
        /// </summary>
        private string numberofdays = "7";
        private bool daterangeoption;
        private string graphby = "Number";
        /// <summary>
        /// graphby and threshold are read from the file and written back unchanged, with no
        /// property exposing them.
        /// </summary>
        private string threshold = "";

        public ShiftChartManager()
        {
            // When the file is missing the field defaults stay; a failed read is reported only
            // through the ignored return value.
            if (File.Exists(ShiftChartPath)) GetChartData();
        }

        public List<ShiftTime> ChartData
        {
            get { return chartdata; }
            set { chartdata = value; OnPropertyChanged("ChartData"); }
        }

        public DateTime StartDate
        {
            get { return startdate; }
            set { startdate = value; OnPropertyChanged("StartDate"); }
        }

        public DateTime EndDate
        {
            get { return enddate; }
            set { enddate = value; OnPropertyChanged("EndDate"); }
        }

        public string NumberOfDays
        {
            get { return numberofdays; }
            set { numberofdays = value; OnPropertyChanged("NumberOfDays"); }
        }

        /// <summary>
        /// True when the chart covers the dates from StartDate to EndDate rather than a number of
        /// days.
        /// </summary>
        public bool ShiftChartDateRangeOption
        {
            get { return daterangeoption; }
            set { daterangeoption = value; OnPropertyChanged("ShiftChartDateRangeOption"); }
        }

        public bool GetChartData()
        {
            try
            {
                using (XLWorkbook workbook = new XLWorkbook(ShiftChartPath))
                {
                    IXLWorksheet sheet = workbook.Worksheet(1);
                    List<ShiftTime> shifts = new List<ShiftTime>();
                    int row = 2;
                    // The loop stops at the first empty first-column cell or a "Graph By"/"Number
                    // Of Days" label; for example, shifts in rows 2–4 followed by "Graph By" in
                    // row 5 leave row = 5 with three shifts. The options are then read from row
                    // and the four rows below it by position, not by their labels.
                    for (; !sheet.Cell(row, 1).IsEmpty() && sheet.Cell(row, 1).GetString() != "Number Of Days" && sheet.Cell(row, 1).GetString() != "Graph By"; row++)
                    {
                        shifts.Add(new ShiftTime(sheet.Cell(row, 1).GetString(), sheet.Cell(row, 2).GetString(), sheet.Cell(row, 3).GetString()));
                    }
                    ChartData = shifts;
                    graphby = sheet.Cell(row, 2).GetString();
                    NumberOfDays = sheet.Cell(row + 1, 2).GetString();
                    // "" or "abc" gives true (date range), "0" gives true, and "7" gives false.
                    ShiftChartDateRangeOption = !int.TryParse(NumberOfDays, out int days) || days == 0;
                    // A cell holding no date falls back to today.
                    StartDate = DateCell(sheet.Cell(row + 2, 2), DateTime.Today);
                    EndDate = DateCell(sheet.Cell(row + 3, 2), DateTime.Today);
                    threshold = sheet.Cell(row + 4, 2).GetString();
                }
                return true;
            }
            catch (Exception e)
            {
                // Properties assigned before the exception keep their new values.
                Console.WriteLine(e.ToString());
                return false;
            }
        }

        public bool WriteChart()
        {
            try
            {
                // A fresh workbook replaces the whole file, so any other sheets or cells in the
                // old file are lost; GetChartData later reads this "Shifts" sheet as Worksheet(1).
                using (XLWorkbook workbook = new XLWorkbook())
                {
                    IXLWorksheet sheet = workbook.AddWorksheet("Shifts");
                    sheet.Cell(1, 1).SetValue("Shift");
                    sheet.Cell(1, 2).SetValue("From");
                    sheet.Cell(1, 3).SetValue("To");
                    int row = 2;
                    foreach (ShiftTime shift in ChartData)
                    {
                        sheet.Cell(row, 1).SetValue(shift.ShiftNumber);
                        sheet.Cell(row, 2).SetValue(shift.FromTime);
                        sheet.Cell(row, 3).SetValue(shift.ToTime);
                        row++;
                    }
                    // row is now the first row after the shifts, or 2 with no shifts, where the
                    // "Graph By" label still stops the reading loop.
                    sheet.Cell(row, 1).SetValue("Graph By");
                    sheet.Cell(row, 2).SetValue(graphby);
                    sheet.Cell(row + 1, 1).SetValue("Number Of Days");
                    // In date-range mode a blank is written, which GetChartData reads back as
                    // date-range mode again.
                    sheet.Cell(row + 1, 2).SetValue(ShiftChartDateRangeOption ? "" : NumberOfDays);
                    sheet.Cell(row + 2, 1).SetValue("Start Date");
                    // .Date drops the time of day, so reading back gives midnight.
                    sheet.Cell(row + 2, 2).SetValue(StartDate.Date);
                    sheet.Cell(row + 3, 1).SetValue("End Date");
                    sheet.Cell(row + 3, 2).SetValue(EndDate.Date);
                    sheet.Cell(row + 4, 1).SetValue("Threshold");
                    sheet.Cell(row + 4, 2).SetValue(threshold);
                    workbook.SaveAs(ShiftChartPath);
                }
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Back to the chart of no shifts and the default options.
        /// </summary>
        public void ClearAndDefault()
        {
            ChartData = new List<ShiftTime>();
            // These two fields are set directly and raise no notification.
            graphby = "Number";
            threshold = "";
            NumberOfDays = "7";
            ShiftChartDateRangeOption = false;
            StartDate = DateTime.Today;
            EndDate = DateTime.Today;
        }

        /// <summary>
        /// Takes the shifts of the editor: the dates as it formats them ("dd/MM/yyyy"), the
        /// names and times by position.
        /// </summary>
        public void SaveShiftData(string start, string end, List<string> names, List<string> fromTimes, List<string> toTimes)
        {
            // ParseExact throws FormatException for any other layout; if only the end date fails,
            // StartDate has already changed and the shifts have not.
            StartDate = DateTime.ParseExact(start, "dd/MM/yyyy", CultureInfo.CurrentCulture);
            EndDate = DateTime.ParseExact(end, "dd/MM/yyyy", CultureInfo.CurrentCulture);
            List<ShiftTime> shifts = new List<ShiftTime>();
            // Shifts are taken only up to the shortest list, so 3 names with 2 from-times give 2
            // shifts.
            for (int i = 0; i < names.Count && i < fromTimes.Count && i < toTimes.Count; i++)
            {
                shifts.Add(new ShiftTime(names[i], fromTimes[i], toTimes[i]));
            }
            ChartData = shifts;
        }

        private static DateTime DateCell(IXLCell cell, DateTime fallback)
        {
            // TryGetValue returns false when the cell can't be read as a date, and .Date drops any
            // time part.
            return cell.TryGetValue(out DateTime date) ? date.Date : fallback;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // With no subscribers, nothing is raised.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// One shift of the shift chart: its name and its times ("HH:mm").
    /// </summary>
    public class ShiftTime
    {
        public string ShiftNumber { get; set; }
        public string FromTime { get; set; }
        public string ToTime { get; set; }

        /// <summary>
        /// The values are stored as given, with no check of the time format.
        /// </summary>
        public ShiftTime(string shiftNumber, string fromTime, string toTime)
        {
            ShiftNumber = shiftNumber;
            FromTime = fromTime;
            ToTime = toTime;
        }
    }
}
