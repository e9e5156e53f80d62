/*
 * Keeps one application instance's measurements and VIN tracking records in SQL Server Compact
 * files through Entity Framework, and moves them between per-day database files and this context's
 * local collections. The constructor turns the context name into a file path, runs migrations,
 * and, if opening fails, archives the file and recreates it empty. The read methods copy each
 * daily file to a scratch file, open a second context on that copy, and add its rows to this
 * context's local PLSValues. The save methods group local rows by day and write each day through a
 * fresh scratch database, which is then copied over that day's daily file. During live use,
 * AddMeasToValues and the VIN methods write to this context and also to a second context over
 * Tempdata.mdf. InitializeTempData creates that second context and must run before them;
 * SaveTodayOnly saves it and copies it to today's daily file.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Data.Entity;
using System.Data.SqlServerCe;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Forms;
using DevExpress.Xpf.Core;
using CalvoMex.EZAnything.Data.Models;
using CalvoMex.EZAnything.Utils;
using PLS.Controls.Summary;
using PLS.Data.Events;
using System.Globalization;
using System.Collections.ObjectModel;
using CalvoMex.Data;

namespace PLS.Data
{
    using CalvoMex.EZAnything.Data;

    using PLS.Migrations;

    /// <summary>
    /// Each instance works out its folder paths from the application's startup parameter. The
    /// nested contexts created inside these methods do the same, so every context in one process
    /// uses the same instance folder.
    /// </summary>
    public class PLSDataContext : DbContext
    {
        /// <summary>
        /// Times one AddMeasToValues call. It is reset and started on entry, and its elapsed time
        /// is written to the console after the temp copy is updated.
        /// </summary>
        private Stopwatch addMeasStopwatch = new Stopwatch();
        /// <summary>
        /// Times SaveTodayOnly. It is started and stopped but never reset, so the elapsed time
        /// printed after each call includes the time of all earlier calls.
        /// </summary>
        private Stopwatch saveTodayStopwatch = new Stopwatch();
        private Stopwatch search = new Stopwatch();
        /// <summary>
        /// Set once InitializeTempData has deleted Tempdata.mdf and built tempData. Later calls
        /// skip that step and only copy rows across.
        /// </summary>
        private bool initialDBSetup;
        /// <summary>
        /// True only while SaveTodayOnly runs. AddMeasToValues sees it and queues new measurements
        /// in TempsTempMeasurementsToAdd instead of touching tempData.
        /// </summary>
        private bool CurrentlySavingDatabase;

        /// <summary>
        /// Set by the constructor when the database could not be opened and was deleted and
        /// recreated empty, so the caller can tell it is starting with no data.
        /// </summary>
        public bool NewDatabase = false;
        /// <summary>
        /// Raised while AddMeasToValues clears tempData for a new day. While it is true, new
        /// measurements go to the pending list instead of tempData.
        /// </summary>
        private bool CurrentlyRenewingTemp = false;

        /// <summary>
        /// The year and day of year whose measurements tempData currently holds. When the clock
        /// moves past them, AddMeasToValues empties tempData and starts it over for the new day.
        /// </summary>
        private int CurrentlySavingYear = DateTime.Now.Year;
        private int CurrentlySavingDayOfYear = DateTime.Now.DayOfYear;

        /// <summary>
        /// Row-count threshold read from the NumberOfDataPoints setting, with 1500 as the default.
        /// AddMeasToValues compares it with the stored row count.
        /// </summary>
        private int MeasurLimit;

       

        /// <summary>
        /// Measurements that reached AddMeasToValues while tempData was being saved or renewed. The
        /// next call that adds directly to tempData moves them in and clears this list.
        /// </summary>
        public List<PLSMeasurements> TempsTempMeasurementsToAdd = new List<PLSMeasurements>();

        /// <summary>
        /// Only the parameterised constructor loads this, from the instance's Settings folder. The
        /// parameterless constructor leaves it null.
        /// </summary>
        Settings Settings;
        /// <summary>
        /// Second context over Tempdata.mdf that holds only today's data. It stays null until
        /// InitializeTempData runs, and AddMeasToValues, both VIN methods and SaveTodayOnly all
        /// dereference it.
        /// </summary>
        PLSDataContext tempData;

        public virtual DbSet<EZDevice> EZDevices { get; set; }
        /// <summary>
        /// Main measurement set. Most methods work on its Local collection; rows added there are
        /// tracked as Added and are written only when this context is saved.
        /// </summary>
        public virtual DbSet<PLSMeasurements> PLSValues { get; set; }
        /// <summary>
        /// OnModelCreating puts a unique index on Vin in this set. That is why the VIN methods look
        /// up an existing entry before adding one.
        /// </summary>
        public virtual DbSet<PLSVinTracking> PLSVinTrackings { get; set; }

        /// <summary>
        /// Folder holding one file per day, named data, then the date as yyyy-MM-dd, then .mdf.
        /// DBInstanceBasePath points to the same folder.
        /// </summary>
        string DBinitDailyPath { get; set; }
        string settingspath { get; set; }
        string DBInstanceBasePath { get; set; }
        string DBTempInstancePath { get; set; }
        /// <summary>
        /// Scratch file DummyExport.mdf, which the read and save methods overwrite with one day at
        /// a time.
        /// </summary>
        string DBDummyInstance { get; set; }
        string PLSInstanceBasePath { get; set; }
        /// <summary>
        /// Scratch file data.mdf inside the daily folder. It backs the "ConvertTest" context in
        /// OutDatedDBCheck and is deleted after each pass.
        /// </summary>
        string PLSDailyDBData { get; set; }
        /// <summary>
        /// File behind the default "Database" context. ReadInDaily overwrites it with each daily
        /// file in turn and finally recreates it empty.
        /// </summary>
        string PLSDataMDF { get; set; }
        /// <summary>
        /// User-facing messages that ReadInDaily adds, one for each daily file it archived after a
        /// load failure.
        /// </summary>
        public List<string> ExceptionStrings = new List<string>();

        /// <summary>
        /// Sets up only the paths. It does not load settings, create folders or run migrations, so
        /// Settings stays null and MeasurLimit stays zero.
        /// </summary>
        public PLSDataContext()
            : base("Database")
        {
            string instanceName;
            // App.Current is null when no WPF application is running. In that case, or when no
            // startup parameter was given, the instance folder is named PLS; a parameter such as
            // Line2 would put every path under a folder named Line2 instead.
            if (App.Current == null || string.IsNullOrEmpty((App.Current as App).StartupParam))
            {
                instanceName = "PLS";
            }
            else
            {
                instanceName = (App.Current as App).StartupParam;
            }
            DBinitDailyPath = "C:\\Users\\Public\\Documents\\CalvoMex\\" + instanceName + "\\DailyDB\\";
            settingspath = "C:\\Users\\Public\\Documents\\CalvoMex\\" + instanceName + "\\Settings\\";
            DBInstanceBasePath = "C:\\Users\\Public\\Documents\\CalvoMex\\" + instanceName + "\\DailyDB\\";
            DBTempInstancePath = "C:\\Users\\Public\\Documents\\CalvoMex\\" + instanceName + "\\Tempdata.mdf";
            DBDummyInstance = "C:\\Users\\Public\\Documents\\CalvoMex\\" + instanceName + "\\DummyExport.mdf";
            PLSInstanceBasePath = "C:\\Users\\Public\\Documents\\CalvoMex\\" + instanceName;
            PLSDailyDBData = "C:\\Users\\Public\\Documents\\CalvoMex\\" + instanceName + "\\DailyDB\\data.mdf";
            PLSDataMDF = "C:\\Users\\Public\\Documents\\CalvoMex\\" + instanceName + "\\data.mdf";
        }

        /// <summary>
        /// The name is passed to DbContext as the connection name and also selects the file that
        /// the migration flags describe. The known names map to fixed files, and any other name is
        /// used as a file path as it stands.
        /// </summary>
        public PLSDataContext(string name = "Database", bool compatible = true, bool forExport = false)
            : base(name)
        {
            string instanceName;
            if (App.Current == null || string.IsNullOrEmpty((App.Current as App).StartupParam))
            {
                instanceName = "PLS";
            }
            else
            {
                instanceName = (App.Current as App).StartupParam;
            }
            DBinitDailyPath = "C:\\Users\\Public\\Documents\\CalvoMex\\" + instanceName + "\\DailyDB\\";
            settingspath = "C:\\Users\\Public\\Documents\\CalvoMex\\" + instanceName + "\\Settings\\";
            DBInstanceBasePath = "C:\\Users\\Public\\Documents\\CalvoMex\\" + instanceName + "\\DailyDB\\";
            DBTempInstancePath = "C:\\Users\\Public\\Documents\\CalvoMex\\" + instanceName + "\\Tempdata.mdf";
            DBDummyInstance = "C:\\Users\\Public\\Documents\\CalvoMex\\" + instanceName + "\\DummyExport.mdf";
            PLSInstanceBasePath = "C:\\Users\\Public\\Documents\\CalvoMex\\" + instanceName;
            PLSDailyDBData = "C:\\Users\\Public\\Documents\\CalvoMex\\" + instanceName + "\\DailyDB\\data.mdf";
            PLSDataMDF = "C:\\Users\\Public\\Documents\\CalvoMex\\" + instanceName + "\\data.mdf";
            try
            {
                //initialize settings
                this.Settings = new Settings(new List<string>() { this.settingspath }, "Settings");

                //default number of data points to 1500
                this.MeasurLimit = Convert.ToInt32(this.Settings.GetSetting<int>("NumberOfDataPoints", 1500));
                // Creates the daily folder up front, so later directory listings and copies into
                // it do not fail.
                if (!Directory.Exists(this.DBInstanceBasePath))
                {
                    Directory.CreateDirectory(this.DBInstanceBasePath);
                }

                //Setup migration flags for comptability to old databases
                string datafilepath = "";
                // Any error while resolving the path or checking the file is swallowed, and the
                // flags keep whatever values they already had.
                try
                {
                    switch (name)
                    {
                        case "Database":
                            datafilepath = this.PLSDataMDF;
                            break;
                        case "Temp":
                            datafilepath = this.DBTempInstancePath;
                            break;
                        case "ConvertTest":
                            datafilepath = this.PLSDailyDBData;
                            break;
                        default:
                            datafilepath = name;
                            break;
                    }
                    // MigrationFlags is static, so its values are visible to any code that reads
                    // them during Database.Initialize. They are cleared in the finally block
                    // whether or not initialisation succeeds.
                    MigrationFlags.DatabaseFilepath = datafilepath;
                    // Marks the database as empty when its file does not exist yet. For example, a
                    // first run with no data.mdf sets this flag to true.
                    MigrationFlags.EmptyDatabase = !new FileInfo(datafilepath).Exists;
                }
                catch (Exception)
                {
                }
                //run database initializer
                Database.SetInitializer(new MigrateDatabaseToLatestVersion<PLSDataContext, PLS.Migrations.Configuration>(true));
                // Passing true makes the migrate-to-latest initializer run even if this context
                // type was already initialised in the process. Every new context therefore checks
                // its own file.
                try
                {
                    Database.Initialize(true);
                }
                catch (SqlCeException x)
                {
                    // Stays null when the report can be ignored and the second attempt succeeds.
                    // In that case the constructor carries on normally.
                    SqlCeException exceptionToThrow = null;
                    bool isCorruptReport = false;
                    // ORs across every error in the exception, so a single matching error is
                    // enough, whatever else is reported alongside it.
                    foreach (SqlCeError e in x.Errors)
                    {
                        //this code checks if this is a report we want to ignore on purpose (see the next 'if' statement below for what it
                        //is doing on purpose)
                        isCorruptReport |= (e.HResult == -2147217857 && e.ErrorParameters[0] == "EZDevices");
                    }
                    //if database is corrupt because theres no table for EZDevices already, ignore it on second attempt because we
                    //just created it on first attempt.
                    if (isCorruptReport)
                    {
                        // The flag is raised only for the retry and lowered straight after it,
                        // whether the retry succeeded or stored its exception.
                        MigrationFlags.AlreadyInitialized = true;
                        try
                        {
                            Database.Initialize(true);
                        }
                        catch (SqlCeException y)
                        {
                            exceptionToThrow = y;
                        }
                        MigrationFlags.AlreadyInitialized = false;
                    }
                    else
                    {
                        exceptionToThrow = x;
                    }

                    if (exceptionToThrow != null)
                    {
                        // Wrapping the exception sends it to the outer catch below, which archives
                        // and recreates the file. Any other exception from the settings, folder or
                        // initializer steps takes that same path.
                        throw new Exception("PLSDataContext Constructor", exceptionToThrow);
                    }
                }
            }
            catch (Exception e)
            {
                try
                {
                    // The database that failed to open is kept in DBArchive before it is
                    // recreated empty, so its readings are not lost.
                    if (File.Exists(MigrationFlags.DatabaseFilepath))
                    {
                        // The copy's name is data followed by the current time as a Windows
                        // file-time number, so each failure gets a separate archive file.
                        Directory.CreateDirectory(Path.Combine(this.PLSInstanceBasePath, "DBArchive"));
                        File.Copy(MigrationFlags.DatabaseFilepath, Path.Combine(this.PLSInstanceBasePath, "DBArchive", "data" + DateTime.Now.ToFileTime().ToString() + ".mdf"));
                    }
                    // Drops the database for this context's connection. EmptyDatabase is then
                    // raised so the initializer below builds it as a new file.
                    this.Database.Delete();
                    MigrationFlags.EmptyDatabase = true;
                    this.Database.Initialize(true);
                    MigrationFlags.EmptyDatabase = false;
                    // Reached only when recreating succeeded. The context is usable but holds no
                    // data.
                    this.NewDatabase = true;
                }
                catch (Exception db)
                {
                    // If recreating fails too, the constructor throws, and no context is returned
                    // to the caller.
                    throw db;
                }
            }
            finally
            {
           
                // Always runs, so a context built later starts with cleared flags even if this one
                // failed.
                MigrationFlags.EmptyDatabase = false;
                MigrationFlags.DatabaseFilepath = null;
            }
        }

        /// <summary>
        /// The amount string is parsed in ReadInDaily. An IOException from the read ends the
        /// process with exit code 0, and any other exception reaches the caller.
        /// </summary>
        public void StartReadDaily(string amount)
        {
            if (Directory.Exists(this.DBInstanceBasePath))
            {
                try
                {
                    ReadInDaily(amount);  // then read past data
                }
                catch (IOException)
                {
                    Environment.Exit(0);
                }
            }
            // Runs after the past data is read, so that today's rows loaded from today's daily
            // file are copied into tempData. It also runs when the daily folder does not exist.
            InitializeTempData();

        }

        /// <summary>
        /// Steps back one calendar day at a time from today. For each day it looks for the matching
        /// daily file and adds its rows to this context's local PLSValues for export.
        /// </summary>
        public void ReadInForExport(int amountofdaysback)
        {
            DateTimeFormatInfo mDtfi = new DateTimeFormatInfo();
            // The pattern becomes yyyy-MM-dd, the form used in daily file names.
            mDtfi.ShortDatePattern = "yyyy/MM/dd".Replace("/", "-");
            // Zero or a negative count returns at once, with no events raised and nothing loaded.
            if (amountofdaysback <= 0)
            {
                return;
            }
            var today = DateTime.Now;
            var day = DateTime.Now.ToString(mDtfi.ShortDatePattern, CultureInfo.InvariantCulture);

            var directory = new DirectoryInfo(this.DBinitDailyPath);
            // Files are compared by name, so the creation-time order only changes the order of the
            // scan, not which file a day matches.
            var dailyDBFiles = directory.GetFiles().OrderByDescending(p => p.CreationTime).ToList();
            //@@@@@@@@@@@@@ Get the rest of data starting at current day going back # of days

           
            int measoftotal = 0;
            for (int i = 0; i < amountofdaysback; i++)
            {
               
                // Reports the day being read, counted from 1, against the total. The third of
                // seven days sends "3" and "7".
                this.OnUpdateDays(this, new ExportChangedEvent((i + 1).ToString(), amountofdaysback.ToString()));

                // Every file is compared with the day's expected name, and at most one of them
                // matches.
                foreach (var file in dailyDBFiles)
                {
                    var expectedFile = this.DBinitDailyPath + "data" + day + ".mdf";
                    try
                    {
                        if (file.FullName.ToLower() == expectedFile.ToLower())
                        {
                            // The daily file is copied to DummyExport.mdf and that copy is opened,
                            // so migrations run on the copy and the stored daily file is left
                            // unchanged.
                            File.Copy(expectedFile, Path.Combine(this.PLSInstanceBasePath, "DummyExport.mdf"), true);
                            PLSDataContext dbcontext = new PLSDataContext("DummyExport", false, true);
                            dbcontext.Database.Initialize(true);
                            var query = dbcontext.PLSValues;
                            var tempquery = dbcontext.PLSValues;
                            // Loads the rows into the nested context. Reassigning the property
                            // puts back the same set, so query and tempquery both point to it.
                            tempquery.Load();
                            dbcontext.PLSValues = tempquery;
                            // Count runs against the copy's database and is used only as the total
                            // for the progress bar.
                            int measurementCount = query.Count();
                            int loadedCount = 0;
                            // Enumerating the set queries the copy. Each entity is then added to
                            // this context's Local, where it is tracked as Added.
                            foreach (var measurement in query)
                            {
                                loadedCount++;
                                measoftotal++;
                                PLSValues.Local.Add(measurement);
                                Console.WriteLine("Exporting measurement " + measoftotal++.ToString());
                                // Progress covers the current file only, for example 40 of 200
                                // rows, and starts again for each file.
                                OnProgressbarChanged(this,new ProgressUpdateEvent(loadedCount, measurementCount));
                            }

                        }

                    }
                    catch (Exception e)
                    {
                        //Move the database to archive folder
                        string tempArchivedDBpath = Path.Combine(this.PLSInstanceBasePath, "DBArchive", day);
                        // Reached only for the file that matched, because every other step inside
                        // the try is a name comparison.
                        Directory.CreateDirectory(tempArchivedDBpath);
                        int count = 0;

                        // Finds the first free suffix. If daily<day>_0.mdf already exists, the
                        // file is stored as daily<day>_1.mdf.
                        while (File.Exists(Path.Combine(tempArchivedDBpath, string.Format("daily{0}_{1}.mdf", day, count))))
                        {
                            count++;
                        }
                        // Moving the file out of the daily folder means no later read will try to
                        // open it again.
                        File.Move(expectedFile, Path.Combine(tempArchivedDBpath, string.Format("daily{0}_{1}.mdf", day, count)));

                        //Create an exceptions file in the tempArchived folder 
                        File.AppendAllText(Path.Combine(tempArchivedDBpath, day + "Exception.txt"), string.Format("{0}{1}{2}{3}", DateTime.Now, Environment.NewLine, e, Environment.NewLine));
                    }



                }
                today = today.AddDays(-1);
                // With the invariant culture the slash separator stays a slash, so after the
                // replacement day always has the form yyyy-MM-dd.
                day = today.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture).Replace("/", "-");
                if (day.Contains("."))
                {
                    day = day.Replace('.', '-');

                }
            }
            // Zero counts signal to listeners that the export read has finished.
            this.OnUpdateDays(this, new ExportChangedEvent("0", "0"));
            OnProgressbarChanged(this, new ProgressUpdateEvent(0,100));

            // Load also pulls this context's own stored rows into Local, next to the rows added
            // from the daily files.
            PLSValues.Load();
        }

        /// <summary>
        /// Reads daily files, newest date first, until the distinct-VIN counts summed file by file
        /// reach the target. A VIN that appears on two days is counted twice. With files holding 40
        /// and 70 distinct VINs and a target of 100, both files are read: the total of 110 reaches
        /// 100, so the method returns after the second file.
        /// </summary>
        public void ReadInForExportByVIN(int amountofuniquevins)
        {
            DateTimeFormatInfo mDtfi = new DateTimeFormatInfo();
            mDtfi.ShortDatePattern = "yyyy/MM/dd".Replace("/", "-");
            if (amountofuniquevins <= 0)
            {
                return;
            }
            var today = DateTime.Now;
            var day = DateTime.Now.ToString(mDtfi.ShortDatePattern, CultureInfo.InvariantCulture);

            var directory = new DirectoryInfo(this.DBinitDailyPath);
            // Keeps only files whose names parse to a date, then orders them by that date rather
            // than by creation time. Each file's name is parsed twice.
            var dailyDBFiles = directory.GetFiles().Where(p => GetDailyDBDateOfFile(p) != DateTime.MinValue).OrderByDescending(p => GetDailyDBDateOfFile(p)).ToList();

            int measoftotal = 0;
            int measoftotalvins = 0;
            int measoftotalmeas = 0;
            foreach (var file in dailyDBFiles)
            {
                // The date is taken from the file name and used to name the archive folder if this
                // file fails.
                day = GetDailyDBDateOfFile(file).ToString(mDtfi.ShortDatePattern, CultureInfo.InvariantCulture);
                // Progress here counts files processed against the number of matching files, not
                // calendar days.
                this.OnUpdateDays(this, new ExportChangedEvent((measoftotal + 1).ToString(), dailyDBFiles.Count.ToString()));
                try
                {
                    var expectedFile = file.FullName;

                    File.Copy(expectedFile, Path.Combine(this.PLSInstanceBasePath, "DummyExport.mdf"), true);
                    PLSDataContext dbcontext = new PLSDataContext("DummyExport", false, true);
                    dbcontext.Database.Initialize(true);
                    var query = dbcontext.PLSValues;
                    var tempquery = dbcontext.PLSValues;
                    tempquery.Load();
                    dbcontext.PLSValues = tempquery;
                    int measurementCount = query.Count();
                    // The distinct count is taken from the copy's database before its rows are
                    // added here.
                    measoftotalvins += query.Select(m => m.Vin).Distinct().Count();
                    int loadedCount = 0;

                    
                    foreach (var measurement in query)
                    {
                        loadedCount++;
                        measoftotalmeas++;
                        PLSValues.Local.Add(measurement);
                        Console.WriteLine("Exporting measurement " + measoftotalmeas++.ToString());
                        OnProgressbarChanged(this, new ProgressUpdateEvent(loadedCount, measurementCount));
                    }

                }
                catch (Exception e)
                {
                    //Move the database to archive folder
                    string tempArchivedDBpath = Path.Combine(this.PLSInstanceBasePath, "DBArchive", day);
                    Directory.CreateDirectory(tempArchivedDBpath);
                    int count = 0;

                    while (File.Exists(Path.Combine(tempArchivedDBpath, string.Format("daily{0}_{1}.mdf", day, count))))
                    {
                        count++;
                    }
                    File.Move(file.FullName, Path.Combine(tempArchivedDBpath, string.Format("daily{0}_{1}.mdf", day, count)));

                    //Create an exceptions file in the tempArchived folder 
                    File.AppendAllText(Path.Combine(tempArchivedDBpath, day + "Exception.txt"), string.Format("{0}{1}{2}{3}", DateTime.Now, Environment.NewLine, e, Environment.NewLine));
                }

                measoftotal++;
                
                
                // The progress display is reset and Load runs after every file, not once at the
                // end.
                this.OnUpdateDays(this, new ExportChangedEvent("0", "0"));
                OnProgressbarChanged(this, new ProgressUpdateEvent(0, 100));

                PLSValues.Load();

                // Checked only after a whole file has been read, so the last file may take the
                // total past the target.
                if (measoftotalvins >= amountofuniquevins)
                {
                    return;
                }
            }

            // Accepts only names made of data, a yyyy-MM-dd date and the .mdf ending, in any
            // letter case, and parses the date strictly, so a month of 13 is rejected. A
            // non-match, a failed parse or the one-second regex timeout all give MinValue, and the
            // caller filters those files out.
            DateTime GetDailyDBDateOfFile(FileInfo fileInfo)
            {
                try
                {
                    Match match = Regex.Match(fileInfo.Name.ToLower(), "\\Adata(?<date>\\d{4}-\\d{2}-\\d{2}).mdf\\z", RegexOptions.None, TimeSpan.FromSeconds(1));
                    DateTime filedate;
                    if (match.Success && DateTime.TryParseExact(match.Groups["date"].Value, mDtfi.ShortDatePattern, CultureInfo.InvariantCulture, DateTimeStyles.None, out filedate))
                    {
                        return filedate;
                    }
                    return DateTime.MinValue;
                }
                catch (Exception)
                {
                    Console.WriteLine("GetDailyDBDateOfFile(): Caught exception for file: " + fileInfo.FullName);
                    return DateTime.MinValue;
                }
            }
        }

        /// <summary>
        /// Yields one date per day, from the date of start up to end inclusive. A start of day 3 at
        /// 15:00 and an end of day 5 at 00:00 give days 3, 4 and 5. A start after end yields
        /// nothing.
        /// </summary>
        static IEnumerable<DateTime> AllDatesBetween(DateTime start, DateTime end)
        {
            for (DateTime day = start.Date; day <= end; day = day.AddDays(1))
            {
                yield return day;
            }
        }

        /// <summary>
        /// Reads each day of the range, oldest first, and adds every matching daily file's rows to
        /// this context's local PLSValues.
        /// </summary>
        public void ReadInForExport(DateTime start, DateTime end)
        {
            DateTimeFormatInfo mDtfi = new DateTimeFormatInfo();
            mDtfi.ShortDatePattern = "yyyy/MM/dd".Replace("/", "-");

            // Dates are formatted with the invariant culture, so they match the yyyy-MM-dd part of
            // the daily file names.
            var dates = AllDatesBetween(start, end).Select(d => d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)).ToList();
            var directory = new DirectoryInfo(this.DBinitDailyPath);
            var dailyDBFiles = directory.GetFiles().OrderByDescending(p => p.CreationTime).ToList();
            int measoftotal = 0;
            int i = 0;
            int itotal = dates.Count();
            //@@@@@@@@@@@@@ Get all data in date ragne
            foreach (var fromdate in dates)
            {
                // Reports the position of the date within the range, counted from 1, against the
                // number of dates in the range.
                this.OnUpdateDays(this, new ExportChangedEvent((i+1).ToString(), itotal.ToString()));
                foreach (var file in dailyDBFiles)
                {
                    // The whole expected path is lowercased, so the comparison below ignores
                    // letter case on both sides.
                    var expectedFile = this.DBinitDailyPath.ToLower() + "data" + fromdate.ToLower() + ".mdf";
                    try
                    {
                        if (file.FullName.ToLower() == expectedFile)
                        {
                            // As in the day-count export, the daily file is read only through its
                            // DummyExport.mdf copy.
                            File.Copy(expectedFile, Path.Combine(this.PLSInstanceBasePath, "DummyExport.mdf"), true);
                            PLSDataContext dbcontext = new PLSDataContext("DummyExport", false, true);
                            dbcontext.Database.Initialize(true);
                            var query = dbcontext.PLSValues;
                            var tempquery = dbcontext.PLSValues;
                            tempquery.Load();
                            dbcontext.PLSValues = tempquery;
                            // The total used for this file's progress updates.
                            int measurementCount = query.Count();
                            int loadedCount = 0;
                            foreach (var measurement in query)
                            {
                                loadedCount++;
                                measoftotal++;
                                PLSValues.Local.Add(measurement);
                                Console.WriteLine("Exporting measurement " + measoftotal++.ToString());
                                OnProgressbarChanged(this, new ProgressUpdateEvent(loadedCount, measurementCount));
                            }
                        }

                    }
                    catch (Exception e)
                    {
                        //Move the database to archive folder
                        string tempArchivedDBpath = Path.Combine(this.PLSInstanceBasePath, "DBArchive", fromdate.ToLower());
                        // Reached only for the matching file. The archive folder and file names
                        // use the lowercased date.
                        Directory.CreateDirectory(tempArchivedDBpath);
                        int count = 0;

                        while (File.Exists(Path.Combine(tempArchivedDBpath, string.Format("daily{0}_{1}.mdf", fromdate.ToLower(), count))))
                        {
                            count++;
                        }
                        // Moving the file means it is skipped on later reads.
                        File.Move(expectedFile, Path.Combine(tempArchivedDBpath, string.Format("daily{0}_{1}.mdf", fromdate.ToLower(), count)));

                        //Create an exceptions file in the tempArchived folder 
                        File.AppendAllText(Path.Combine(tempArchivedDBpath, fromdate.ToLower() + "Exception.txt"), string.Format("{0}{1}{2}{3}", DateTime.Now, Environment.NewLine, e, Environment.NewLine));
                    }
                }


                // Advances the progress position once per date, whether or not a file was found
                // for that date.
                i++;
            }
            // Zero counts tell listeners the read has finished. Load then merges this context's
            // stored rows into Local as well.
            this.OnUpdateDays(this, new ExportChangedEvent("0", "0"));
            OnProgressbarChanged(this, new ProgressUpdateEvent(0, 100));

            PLSValues.Load();
        }

        /// <summary>
        /// Loads the stored rows, groups every local measurement by calendar day, and rewrites each
        /// day's daily file with that day's measurements.
        /// </summary>
        private void SaveAllDaysOverrideExisting()
        {
            Dictionary<string, List<PLSMeasurements>> dateDic = new Dictionary<string, List<PLSMeasurements>>();
            PLSValues.Load();
            foreach (var x in PLSValues.Local)
            {
                // Measurements whose converted time falls in year 1 are left out of the grouping
                // and so are never written.
                var j = ConvertUnixToDateTime(x.TimeStamp);
                int day = j.Day;
                int mon = j.Month;
                int year = j.Year;
                if (year != 1)
                {
                    // The key uses the invariant yyyy/MM/dd form. SaveAndOverWriteByDay parses it
                    // back with Convert.ToDateTime.
                    string date = x.TimeStamp.ConvertUnixToDateTime().ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
                    // Each day's list is built only the first time one of its measurements is
                    // seen. The total work is therefore the number of distinct days times the
                    // number of local measurements.
                    if (!dateDic.ContainsKey(date))
                    {
                        List<PLSMeasurements> thedaysmeasurements = new List<PLSMeasurements>();
                        try
                        {
                            thedaysmeasurements =
                          PLSValues.Local.Where(
                              y =>
                              (y.TimeStamp.ConvertUnixToDateTime().Year == year)
                              && (y.TimeStamp.ConvertUnixToDateTime().Month == mon)
                              && (y.TimeStamp.ConvertUnixToDateTime().Day == day)).ToList();
                        }
                        catch
                        {
                            // Fallback used if the LINQ filter throws. It runs the same year,
                            // month and day test, starting from an empty list.
                            foreach (var measurement in PLSValues.Local)
                            {
                                var measurementTime = measurement.TimeStamp.ConvertUnixToDateTime();
                                if (measurementTime.Year == year &&
                                    measurementTime.Month == mon &&
                                    measurementTime.Day == day)
                                {
                                    thedaysmeasurements.Add(measurement);
                                }

                            }
                        }

                        dateDic.Add(date, thedaysmeasurements);
                    }
                }
            }

            // Each day is written on its own and overwrites that day's file. An exception stops
            // the loop, and the remaining days are not written.
            foreach (var day in dateDic)
            {
                string key = day.Key;
                var value = day.Value;
                this.SaveAndOverWriteByDay(key, value);
            }
        }

        /// <summary>
        /// Works only from Local, without loading stored rows first. A day that fails to save is
        /// skipped and the other days are still written.
        /// </summary>
        public void SaveAllFakeOverrideExisting()
        {
            Dictionary<string, List<PLSMeasurements>> dateDic = new Dictionary<string, List<PLSMeasurements>>();
            foreach (var x in PLSValues.Local)
            {
                var j = x.TimeStamp.ConvertUnixToDateTime();
                int day = j.Day;
                int mon = j.Month;
                int year = j.Year;
                // As in SaveAllDaysOverrideExisting, measurements whose converted time is in year
                // 1 are not grouped or saved.
                if (year != 1)
                {
                    string date = x.TimeStamp.ConvertUnixToDateTime().ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
                    if (!dateDic.ContainsKey(date))
                    {
                        List<PLSMeasurements> thedaysmeasurements = new List<PLSMeasurements>();
                        try
                        {
                            thedaysmeasurements =
                          PLSValues.Local.Where(
                              y =>
                              (y.TimeStamp.ConvertUnixToDateTime().Year == year)
                              && (y.TimeStamp.ConvertUnixToDateTime().Month == mon)
                              && (y.TimeStamp.ConvertUnixToDateTime().Day == day)).ToList();
                        }
                        catch (Exception)
                        {
                            // Fallback filter used if the LINQ query throws, with the same day
                            // test.
                            foreach (var measurement in PLSValues.Local)
                            {
                                var measurementTime = measurement.TimeStamp.ConvertUnixToDateTime();
                                if (measurementTime.Year == year &&
                                    measurementTime.Month == mon &&
                                    measurementTime.Day == day)
                                {
                                    thedaysmeasurements.Add(measurement);
                                }

                            }
                        }

                        dateDic.Add(date, thedaysmeasurements);
                    }
                }
            }

            foreach (var day in dateDic)
            {
                string key = day.Key;
                var value = day.Value;
                try
                {
                    // Each day is wrapped on its own so one failing day does not stop the rest.
                    this.SaveAndOverWriteByDay(key, value);
                }
                catch (Exception)
                {


                }

            }
        }

        /// <summary>
        /// Builds a fresh DummyExport.mdf that holds only the given day's measurements, then copies
        /// it over that day's daily file. The copy runs only after the save succeeds.
        /// </summary>
        public void SaveAndOverWriteByDay(string yearmonday, List<PLSMeasurements> savedValues)
        {
            

            // Tempdata.mdf is deleted here as well before the scratch database is created.
            if (File.Exists(this.DBTempInstancePath))
            {
                File.Delete(this.DBTempInstancePath);
            }

           


            // Deleting DummyExport.mdf lets the nested constructor create and migrate it from
            // scratch.
            if (File.Exists(this.DBDummyInstance))
            {
                File.Delete(this.DBDummyInstance);
            }

            //Create Dummy database
            PLSDataContext database = new PLSDataContext("DummyExport");
            // Forces the initializer so the schema exists before any rows are added.
            database.Database.Initialize(true);
            // temp is the nested context's measurement set. The next statement removes every row
            // that set reads.
            var temp = database.PLSValues;




            //Delete all in table

            
            temp.RemoveRange(temp);


            // Convert.ToDateTime parses with the current culture's rules. The yyyy/MM/dd keys
            // passed by the save methods give the day to keep.
            DateTime date = Convert.ToDateTime(yearmonday);
            int year = date.Year;
            int mon = date.Month;
            int day = date.Day;
            // Only entries whose converted time is on that exact year, month and day are added.
            // The rest of the list is ignored.
            foreach (var x in savedValues)
            {
                var j = x.TimeStamp.ConvertUnixToDateTime();
                if (j.Year == year &&
                    j.Month == mon &&
                    j.Day == day)
                {
                    temp.Add(x);
                }
            }

            //compensate duplicate timestamps
            var query = temp.Local.GroupBy(tempx => tempx.TimeStamp).Where(groupx => groupx.Count() > 1).Select(groupx => groupx.Key).ToList();

            // Repeats until no two rows share a timestamp, moving one duplicate up by one second
            // each round. Three rows at T become T, T, T+1, then T, T+1, T+1, then T, T+2, T+1.
            // The objects are the caller's own, so the shifted timestamps are also seen in the
            // caller's list.
            while (temp.Local.GroupBy(tempx2 => tempx2.TimeStamp).Where(groupx2 => groupx2.Count() > 1).Select(groupx2 => groupx2.Key).ToList().Count() > 0)
            {
                while (query.Count > 0)
                {
                    // Moves only the first row that has the duplicated timestamp. The outer loop
                    // finds any collisions this creates.
                    temp.Local.Where(x => x.TimeStamp == query[0]).FirstOrDefault().TimeStamp += 1;
                    query.Remove(query[0]);
                }
                query = temp.Local.GroupBy(tempx => tempx.TimeStamp).Where(groupx => groupx.Count() > 1).Select(groupx => groupx.Key).ToList();
            }

            foreach (var x in temp.Local)
            {
                database.PLSValues.Local.Add(x);
            }
            // A failed save is passed on to the caller, and the copy below does not run.
            try
            {
                database.SaveChanges();
            }
            catch (Exception e)
            {
                throw;
            }

            // The daily folder is created if it is missing, so the copy below has a target.
            if (!Directory.Exists(this.DBinitDailyPath))
            {
                Directory.CreateDirectory(this.DBinitDailyPath);
            }

            if (Directory.Exists(this.DBinitDailyPath))
            {
                // Gives the yyyy-MM-dd form used in daily file names. With the invariant culture
                // the dot replacement changes nothing.
                string fileDay = date.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture).Replace("/", "-");
                fileDay = fileDay.Replace('.', '-');
                string expecteddatafile = Path.Combine(this.DBinitDailyPath, "data" + fileDay + ".mdf");
                // Overwrites any existing file for that day, so rows of that day that were not in
                // savedValues are no longer in the daily file.
                File.Copy(this.DBDummyInstance, expecteddatafile, true);
            }
        }


        /// <summary>
        /// Returns the newest measurement whose RawAverageValue is not zero, or the newest
        /// measurement if all values are zero. A null or empty list returns a new blank
        /// PLSMeasurements. For example, with timestamps 30 (value 0), 20 (value 5) and 10, a door
        /// location gets the row at 20, while an unlisted location gets the row at 30.
        /// </summary>
        private PLSMeasurements GetLastestLocationFromList(DoorLocation location, List<PLSMeasurements> measlist)
        {
            PLSMeasurements dispmeas = new PLSMeasurements();
            if (measlist == null || measlist.Count() == 0)
            {
                return dispmeas;
            }
            // ToList builds a new sorted list, so the caller's list keeps its order.
            measlist = measlist.OrderByDescending(x => x.TimeStamp).ToList();
            switch ((int)location)
            {
                // Each named location runs the same search; only the default case returns the
                // newest row without checking the value.
                case (int)DoorLocation.Frontleft:

                    for (int i = 0; i < measlist.Count(); i++)
                    {
                        if (measlist[i].RawAverageValue != 0)
                        {
                            return measlist[i];
                        }
                    }
                    return measlist[0];
                case (int)DoorLocation.Frontright:
                    for (int i = 0; i < measlist.Count(); i++)
                    {
                        if (measlist[i].RawAverageValue != 0)
                        {
                            return measlist[i];
                        }
                    }
                    return measlist[0];
                case (int)DoorLocation.Rearleft:
                    for (int i = 0; i < measlist.Count(); i++)
                    {
                        if (measlist[i].RawAverageValue != 0)
                        {
                            return measlist[i];
                        }
                    }
                    return measlist[0];
                case (int)DoorLocation.Rearright:
                    for (int i = 0; i < measlist.Count(); i++)
                    {
                        if (measlist[i].RawAverageValue != 0)
                        {
                            return measlist[i];
                        }
                    }
                    return measlist[0];
                case (int)DoorLocation.Back:
                    for (int i = 0; i < measlist.Count(); i++)
                    {
                        if (measlist[i].RawAverageValue != 0)
                        {
                            return measlist[i];
                        }
                    }
                    return measlist[0];
                case (int)DoorLocation.Front:
                    for (int i = 0; i < measlist.Count(); i++)
                    {
                        if (measlist[i].RawAverageValue != 0)
                        {
                            return measlist[i];
                        }
                    }
                    return measlist[0];
                default:
                    // Locations outside the listed cases skip the non-zero search.
                    return measlist[0];
            }
        }



        //database checker for compatibility and outdated dbs. 
        private void OutDatedDBCheck()
        {
            // Walks back one day at a time from today and tests each day's file. When the test
            // passes, it tells the user once, shows the splash screen and converts the file
            // through OpenConnection. It stops once every file has been counted as reviewed, or at
            // the year cut-off below. If any file was converted, it restarts the application.
            bool working = true;
            bool modal = false;
            int counter = 0;
            var directory = new DirectoryInfo(this.DBinitDailyPath);
            var dailyDBFiles = directory.GetFiles().OrderByDescending(p => p.CreationTime).ToList();


            DateTimeFormatInfo mDtfi = new DateTimeFormatInfo();
            mDtfi.ShortDatePattern = "yyyy/MM/dd".Replace("/", "-");


                var today = DateTime.Now;
            var day = DateTime.Now.ToString(mDtfi.ShortDatePattern, CultureInfo.InvariantCulture);
            string expectedFile = this.DBinitDailyPath + "data" + DateTime.Now.ToString(mDtfi.ShortDatePattern) + ".mdf";

            foreach (FileInfo f in dailyDBFiles)
            {
                // Files counted here are treated as reviewed before the walk starts. These are
                // files whose path contains neither data nor .mdf, or whose name has eight
                // characters or fewer.
                if (!f.FullName.ToLower().Contains("data") && !f.FullName.ToLower().Contains(".mdf") || f.Name.Count() <= 8)
                {
                    counter++;
                }
            }
            List<FileInfo> daysArchived = new List<FileInfo>();

            while (working)
            {
                // An empty folder ends the walk after one pass that does nothing.
                if (dailyDBFiles.Count() == 0)
                {
                    working = false;
                }
                foreach (var file in dailyDBFiles)
                {
                    //C:\\Users\\Public\\Documents\\CalvoMex\\PLS\\DailyDB\\
                    var expectedDayFile = this.DBinitDailyPath + "data" + day + ".mdf";

                    //begin checks
                    if (file.FullName.ToLower() == expectedDayFile.ToLower())
                    {
                        // The ConvertTest context is backed by data.mdf in the daily folder, not
                        // by the day's file. Initialising it creates that scratch file, which is
                        // deleted after each pass.
                        PLSDataContext dbcontext = new PLSDataContext("ConvertTest", true);
                        
                         dbcontext.Database.Initialize(true);
                        
                        // The day is converted only when CheckTimeStampField returns true. A
                        // failure to load the library or open the connection returns false, so
                        // that day is left alone.
                        if (CheckTimeStampField(expectedDayFile, ""))
                        {
                            if (!modal)
                            {
                                // Invoke runs the UI work on the dispatcher thread and waits for
                                // it. The modal flag limits the message to once per check.
                                System.Windows.Application.Current.Dispatcher.Invoke((Action)(()=>
                                {
                                    //splashscrn exit
                                    if (DXSplashScreen.IsActive)
                                    {
                                        DXSplashScreen.Close();
                                    }

                                    DXMessageBox.Show("Please be patient while your database is being updated. \n\n" +
                                        " Press ok to continue", "Exporting", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                }));
                                modal = true;
                            }
                            System.Windows.Application.Current.Dispatcher.Invoke((Action)(()=>
                            {
                                if (!DXSplashScreen.IsActive)
                                {
                                // The splash screen is shown again after the message box closes
                                // it, and stays up while files are converted.
                                DXSplashScreen.Show<PLS.Controls.SplashScreen>(WindowStartupLocation.CenterScreen);
                                }
                            }));
                            // Conversion happens only when the DBArchive folder under the
                            // application path holds at least one file.
                            if (Directory.Exists(Path.Combine(Settings.AppFullPath,"DBArchive")) && Directory.GetFiles(Path.Combine(Settings.AppFullPath, "DBArchive")).Count() > 0)
                            {
                                var archiveDirectory = new DirectoryInfo(Path.Combine(Settings.AppFullPath, "DBArchive"));
                                var newestArchiveFile = archiveDirectory.GetFiles().OrderBy(x => x.CreationTime).ToList().Last();
                                
                                //test conversions from per daily DB target day.
                                OpenConnection(expectedDayFile, "");
                            }
                        }
                        // A matched day counts as reviewed whether or not it was converted.
                        counter++;
                    }
                    else
                    {

                        // Files already handled in an earlier pass are skipped.
                        if (daysArchived.Contains(file))
                        {
                            continue;
                        }
                        var name = file.Name.ToLower();
                        // Names without data are counted as reviewed at once and never looked at
                        // again.
                        if (!name.Contains("data"))
                        {
                            daysArchived.Add(file);
                            counter++;
                            continue;
                        }
                        // Removes the first data and the last four characters, .mdf, then turns
                        // dashes or dots into slashes. A name of the form dataYYYY-MM-DD.mdf
                        // becomes YYYY/MM/DD.
                        var datePart = name.Remove(name.IndexOf("data"), "data".Length);
                        datePart = datePart.Substring(0, datePart.Length - 4);
                        DateTime fileDate = DateTime.Now;
                        try
                        {
                            if (datePart.Contains('-'))
                            {
                                datePart = datePart.Replace('-', '/');
                            }
                            if (datePart.Contains('.'))
                            {
                                datePart = datePart.Replace('.', '/');
                            }
                            // An unparsable name leaves fileDate at the current time, which is not
                            // later than now, so such a file is not counted in this branch.
                            fileDate = Convert.ToDateTime(datePart);
                        }
                        catch (Exception)
                        {
                            
                        }
                        var nowtime = DateTime.Now;
                        // Files dated after now are counted as reviewed, because the walk only
                        // goes backwards.
                        if (fileDate > DateTime.Now)
                        {
                            daysArchived.Add(file);
                            counter++;
                            continue;
                        }
                    }

                    //finish work if we have reviewed all files
                    if (counter >= dailyDBFiles.Count())
                    {
                            working = false; ;
                            break;
                    }
                }

                //remove the conversion test database
                if (System.IO.File.Exists(PLSDailyDBData))
                {
                    // Removes the scratch file the ConvertTest context created, so the next day
                    // starts with a new one.
                    System.IO.File.Delete(PLSDailyDBData);
                }

                //change target day and continue on ward
                today = today.AddDays(-1);
                // The custom format has literal dashes, so the result matches the daily file
                // names.
                day = today.ToString(mDtfi.ShortDatePattern);

                //dont work beyond the year 2000
                if (today.Year<=2000)
                {
                    // A fixed year cut-off also ends the walk, so a missing file cannot make it go
                    // on for ever.
                    working = false;
                }
            }
            // modal is set only when at least one file passed the check. The process then restarts
            // through the Windows Forms restart call and exits with code 1.
            if (modal)
            {
                System.IO.File.Delete(PLSDailyDBData);
                System.Windows.Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    System.Windows.Forms.Application.Restart();
                    Environment.Exit(1);
                }));
            }
            System.IO.File.Delete(PLSDailyDBData);
        }

        /// <summary>
        /// Loads today's file in full, then earlier days newest first, until the number of rows
        /// taken from earlier days reaches amount. Each file's VIN records are merged into
        /// PLSVinTrackings. With an amount of 100, today holding 50 rows and yesterday 80: all 50
        /// are added, yesterday adds 80, and the day before adds rows until the 100th older row,
        /// which is still added, and then the read stops.
        /// </summary>
        private void ReadInDaily(string amount)
        {
            // A non-numeric amount throws FormatException, which StartReadDaily does not catch.
            int amnt = Convert.ToInt32(amount);
            int num = 0;
            int counter = 0;
            bool working = true;
            DateTimeFormatInfo mDtfi = new DateTimeFormatInfo();
            mDtfi.ShortDatePattern = "yyyy/MM/dd".Replace("/", "-");
            var today = DateTime.Now;
            var day = DateTime.Now.ToString(mDtfi.ShortDatePattern, System.Globalization.CultureInfo.InvariantCulture);
            string expectedFile = this.DBinitDailyPath + "data" + DateTime.Now.ToString(mDtfi.ShortDatePattern, System.Globalization.CultureInfo.InvariantCulture) + ".mdf";
            ObservableCollection < PLSMeasurements > measurements = new ObservableCollection<PLSMeasurements>();
            
            //@@@@@@@@@@@@@ Get The List Of the Daily Databases

            var directory = new DirectoryInfo(this.DBinitDailyPath);
            var dailyDBFiles = directory.GetFiles().OrderByDescending(p => p.CreationTime).ToList();
            // With no daily files it returns at once. StartReadDaily still builds tempData
            // afterwards.
            if (dailyDBFiles.Count == 0)
            {
                return;
            }
            foreach (FileInfo f in dailyDBFiles)
            {
                // Counts as reviewed only files whose path contains neither data nor .mdf.
                if (!f.FullName.ToLower().Contains("data") && !f.FullName.ToLower().Contains(".mdf"))
                {
                    counter++;
                }
            }

            List<FileInfo> daysArchived = new List<FileInfo>();
            while (working)
            {
                // An amount of 0 reads nothing, not even today's file.
                if (amnt == 0)
                {
                    working = false;
                    break;
                }
                foreach (var file in dailyDBFiles)
                {
                    var expectedDayFile = this.DBinitDailyPath + "data" + day + ".mdf";
                    try
                    {
                        if (file.FullName.ToLower() == expectedDayFile.ToLower())
                        {
                            // The day's file is copied over data.mdf, and a "Database" context is
                            // opened on it. Its constructor runs migrations on the copy.
                            File.Copy(expectedDayFile, Path.Combine(this.PLSInstanceBasePath, "data.mdf"), true);
                            PLSDataContext dbcontext = new PLSDataContext("Database");
                            var query = dbcontext.PLSValues;
                            query.Load();
                            dbcontext.PLSVinTrackings.Load();

                            // Import VIN tracking entries from daily DB
                            foreach (var vinEntry in dbcontext.PLSVinTrackings.Local.ToList())
                            {
                                // Lookup is only in this context's Local, so a VIN met on several
                                // days ends up as one merged entry.
                                var existingEntry = this.PLSVinTrackings.Local.FirstOrDefault(v => v.Vin == vinEntry.Vin);
                                if (existingEntry == null)
                                {
                                    this.PLSVinTrackings.Local.Add(new PLSVinTracking
                                    {
                                        Vin = vinEntry.Vin,
                                        IsScanned = vinEntry.IsScanned,
                                        IsSoftClose = vinEntry.IsSoftClose,
                                        MeasurementCount = vinEntry.MeasurementCount
                                    });
                                }
                                else
                                {
                                    // Merge: OR for booleans, max for counts
                                    existingEntry.IsScanned |= vinEntry.IsScanned;
                                    existingEntry.IsSoftClose |= vinEntry.IsSoftClose;
                                    existingEntry.MeasurementCount = Math.Max(existingEntry.MeasurementCount, vinEntry.MeasurementCount);
                                }
                            }

                            // Each row is added to this context's Local as Added. Rows from
                            // today's file do not advance num.
                            foreach (var measurement in query)
                            {
                                PLSValues.Local.Add(measurement);
                                if(!(file.FullName.ToLower() == expectedFile.ToLower()))
                                {
                                    num++;

                                }
                                // Ends both the row loop and the day walk once enough older rows
                                // have been taken.
                                if (num >= amnt)
                                {
                                    measurements.Add(measurement);
                                    working = false;
                                    break;
                                }

                            }
                        // A loaded file counts toward the number of reviewed files.
                        counter++;
                        }
                        else
                        {
                            // For files that do not match the current day, those seen before are
                            // skipped, names without data are counted as reviewed, and
                            // future-dated files are counted as reviewed.
                            if (daysArchived.Contains(file))
                            {
                                continue;
                            }
                            var name = file.Name.ToLower();
                            if (!name.Contains("data"))
                            {
                                daysArchived.Add(file);
                                counter++;
                                continue;
                            }
                            var datePart = name.Remove(name.IndexOf("data"), "data".Length);
                            datePart = datePart.Substring(0, datePart.Length - 4);
                            DateTime fileDate = DateTime.Now;
                            try
                            {
                                if (datePart.Contains('-'))
                                {
                                    datePart = datePart.Replace('-', '/');
                                }
                                if (datePart.Contains('.'))
                                {
                                    datePart = datePart.Replace('.', '/');
                                }
                                // An unparsable date part leaves fileDate at the current time.
                                fileDate = Convert.ToDateTime(datePart);
                            }
                            catch (Exception)
                            {

                            }
                            var nowtime = DateTime.Now;
                            if (fileDate > DateTime.Now)
                            {
                                daysArchived.Add(file);
                                counter++;
                                continue;
                            }
                            // A past-dated file is remembered so later passes skip it quickly, but
                            // it is not counted as reviewed until its own day is reached.
                            daysArchived.Add(file);
                        }

                    }
                    catch (Exception e)
                    {
                        //Move the PLS database to archive folder
                        string tempArchivedDBpath = Path.Combine(this.PLSInstanceBasePath, "DBArchive", day);
                        // The day's file, Tempdata.mdf and data.mdf are moved into DBArchive under
                        // the day, all with the same free suffix. If one of them is missing,
                        // File.Move throws FileNotFoundException out of this catch; that is an
                        // IOException, so StartReadDaily then exits the process.
                        Directory.CreateDirectory(tempArchivedDBpath);
                        int count = 0;

                        while (File.Exists(Path.Combine(tempArchivedDBpath, string.Format("daily{0}_{1}.mdf", day, count))))
                        {
                            count++;
                        }
                        File.Move(expectedDayFile, Path.Combine(tempArchivedDBpath, string.Format("daily{0}_{1}.mdf", day, count)));

                        //Move the tempdata database to archive folder
                        File.Move(Path.Combine(this.PLSInstanceBasePath, "Tempdata.mdf"), Path.Combine(tempArchivedDBpath, string.Format("TempData{0}_{1}.mdf", day, count)));

                        //Move data.mdf to the archive folder
                        File.Move(Path.Combine(this.PLSInstanceBasePath, "data.mdf"), Path.Combine(tempArchivedDBpath, string.Format("data{0}_{1}.mdf", day, count)));

                        //Create an exceptions file in the tempArchived folder 
                        File.AppendAllText(Path.Combine(tempArchivedDBpath, day + "Exception.txt"), string.Format("{0}{1}{2}{3}", DateTime.Now, Environment.NewLine, e, Environment.NewLine));

                        counter++;
                        // The message tells the user that data for that day was taken out of the
                        // current data.
                        this.ExceptionStrings.Add("There was a problem loading daily database for the date " + day + ", the file has been archived and removed from current data.");
                        
                    }
                    // Convert.ToDateTime(day) uses the current culture. The walk stops at a fixed
                    // year so it cannot go on for ever.
                    if (Convert.ToDateTime(day).Year <= 2006)
                    {
                        working = false;
                    }


                    // Stops the day walk once enough older rows have been read.
                    if (amnt <= num)
                    {
                        working = false;
                        break;
                    }
                    
                    // Stops once every file in the folder has been counted as reviewed.
                    if (counter >= dailyDBFiles.Count())
                    {
                        working = false;
                        break;
                    }
                }
                today = today.AddDays(-1);
                // The next pass looks for the previous day's file.
                day = today.ToString(mDtfi.ShortDatePattern);
            }
            try
            {
                // Deletes the last day's copy and recreates data.mdf empty through a fresh
                // "Database" context. Any failure here is ignored.
                File.Delete(this.PLSInstanceBasePath + "\\data.mdf");
                PLSDataContext dbcontext = new PLSDataContext("Database");
                dbcontext.Database.Initialize(true);
            }
            catch (Exception e)
            {
            }
        }

        //database conversion check
        //existing old databases will default to null not a non-existent column. 
        private bool CheckTimeStampField(string databasefile, string password)
        {
            // Returns true only when the SQL Server Compact library loads, a connection is
            // created, and DBConversion.FieldCheck returns true. Any exception gives false.
            DbConnection con = null;
            String connectionString = this.GetConnectionString(databasefile, password);
            try
            {
                // Loading the assembly by its full name throws if it cannot be found, and the
                // catch below turns that into false.
                Assembly loaded = Assembly.Load("System.Data.SqlServerCe, Version=4.0.0.0, Culture=neutral, PublicKeyToken=89845dcd8080cc91");
                if (loaded != null)
                {
                    // The connection is created through reflection with the connection string
                    // built by GetConnectionString.
                    con = (DbConnection)loaded.CreateInstance("System.Data.SqlServerCe.SqlCeConnection", false,
                        BindingFlags.CreateInstance, null, new object[] { connectionString }, null, null);
                    if (con == null)
                    {
                        return false;
                    }
                    var CheckConversion = new DBConversion();
                    bool goahead = CheckConversion.FieldCheck(databasefile, con);
                    con.Close();
                    if (goahead)
                    {
                        return true;
                    }
                    return false;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        //converts database if it has no MPESTimeStamp field
        private bool OpenConnection(string databasefile, string password)
        {
            // Runs the conversion by constructing DBConversion with the file, the connection and
            // this context. It returns true whenever that construction does not throw.
            DbConnection con = null;
            String connectionString = this.GetConnectionString(databasefile, password);
            try
            {
                Assembly loaded = Assembly.Load("System.Data.SqlServerCe, Version=4.0.0.0, Culture=neutral, PublicKeyToken=89845dcd8080cc91");
                if (loaded != null)
                {
                    con = (DbConnection)loaded.CreateInstance("System.Data.SqlServerCe.SqlCeConnection", false,
                        BindingFlags.CreateInstance, null, new object[] { connectionString }, null, null);
                    if (con == null)
                    {
                        return false;
                    }
                    //database conversion
                    var CheckConversion = new DBConversion(databasefile, con, this);
                    // After the conversion the connection is closed; the DBConversion object is
                    // not used again.
                    con.Close();
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Builds a SQL Server Compact connection string. The file C:\x.mdf with no password gives
        /// Data Source="C:\x.mdf"; Max Database Size=4091.
        /// </summary>
        private String GetConnectionString(String databasefile, String password)
        {
            String str = "Data Source=\"" + databasefile + "\"; Max Database Size=4091";

            if (!String.IsNullOrEmpty(password))
            {
                // The password is inserted inside quotes exactly as given.
                str += "; Password=\"" + password + "\"";
            }

            // check for read-only and add ReadOnly and Temp Path attributes
            bool isRO = false;
            // If the file attributes cannot be read, the file is treated as writable.
            try
            {
                FileInfo fi = new FileInfo(databasefile);
                isRO = ((fi.Attributes & FileAttributes.ReadOnly) != 0);
            }
            catch
            {
            }
            if (isRO)
            {
                // A read-only file is opened in read-only mode, with the system temp folder as its
                // work path.
                str += "; Mode=Read Only; Temp Path=\"" + Path.GetTempPath() + "\"";
            }
            return str;
        }

        /// <summary>
        /// Writes a CSV with a header row and one row per stored measurement into an Export folder,
        /// then tells the user where the file is.
        /// </summary>
        private void Export()
        {
            //Create exports folder
            String path = this.PLSInstanceBasePath + "Export\\";
            // PLSInstanceBasePath has no trailing separator, so this folder is the instance
            // folder's name with Export added to it, next to the instance folder.
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            DirectoryInfo info = new DirectoryInfo(path);

            //Create a txt document that contains the previous table in csv
            String filename = path + "DatabaseExport_" + DateTime.Now.ToFileTime().ToString() + ".csv";
            // Creates an empty file first. WriteAllLines below then overwrites it with the whole
            // content.
            File.Create(filename).Close();

            var exportCSV = new List<string>();
            //Export values list
            {
                // The header names eighteen columns, while each data row below holds only the
                // converted timestamp and the VIN.
                string headers =
                    /*1*/    "TimeStamp" + ", " +
                    /*2*/    "Vin" + ", " +
                    /*3*/    "ModelId" + ", " +
                    /*4*/    "Date created" + ", " +
                    /*5*/    "Model name" + ", " +
                    /*6*/    "Gap Tolerance" + ", " +
                    /*7*/    "LHFRAverage" + ", " +
                    /*8*/    "LHFREval" + ", " +
                    /*9*/    "LHRRAverage" + ", " +
                    /*10*/    "LHRREval" + ", " +
                    /*11*/    "RHFRAverage" + ", " +
                    /*12*/    "RHFREval" + ", " +
                    /*13*/    "RHRRAverage" + ", " +
                    /*14*/    "RHRREval" + ", " +
                    /*15*/    "TrunkAverage" + ", " +
                    /*16*/    "TrunkEval" + ", " +
                    /*17*/    "HoodAverage" + ", " +
                    /*18*/    "HoodEval";

                exportCSV.Add(headers);

                // Enumerating the set queries the database file, so only saved rows are exported,
                // newest first.
                foreach (PLSMeasurements plsvalue in this.PLSValues.OrderByDescending(m => m.TimeStamp))
                {
                    string row = plsvalue.TimeStamp.ConvertUnixToDateTime().ToString() + "," +
                                                                    plsvalue.Vin;
                    exportCSV.Add(row);
                }
                File.WriteAllLines(filename, exportCSV);
            }

            // The message box is shown on the calling thread.
            DXMessageBox.Show("Database reset. Data backed up at " + filename, "Database reset", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// Adds a new measurement to PLSValues.Local according to the row limit, then adds it to
        /// tempData. If tempData is being saved or renewed, or something fails, the measurement
        /// goes to the pending list instead.
        /// </summary>
        public void AddMeasToValues(PLSMeasurements newmeas)
        {
            DateTimeFormatInfo mDtfi = new DateTimeFormatInfo();
            mDtfi.ShortDatePattern = "yyyy/MM/dd".Replace("/", "-");
            try
            {
                this.addMeasStopwatch.Reset();
                this.addMeasStopwatch.Start();
                if (PLSValues.Local.Count > 0)
                {
                    // The measurement's date is formatted with the invariant culture and today's
                    // date with the current culture. A measurement from another day is not added
                    // to PLSValues when Local is not empty, but it still goes on to tempData.
                    if (newmeas.TimeStamp.ConvertUnixToDateTime().ToString(mDtfi.ShortDatePattern, CultureInfo.InvariantCulture).ToString() == DateTime.Now.ToString(mDtfi.ShortDatePattern).ToString())
                    {
                        bool overLimit = false;
                        bool isFromToday = false;
                        int index = 0;

                        try 
                        {
                            // Count runs against the database, so rows held only in Local are not
                            // counted. If it fails, index stays 0 and the limit is not reached.
                            index = PLSValues.Count() - 1;
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("?????????????????????????????????????? " + ex.ToString() +" Error, did not add last measurement to the database ???????????????????????????????????");
                        }

                        // With the default limit of 1500, a database of 1600 rows gives an index
                        // of 1599, which is over the limit.
                        if (index > this.MeasurLimit)
                        {
                            overLimit = true;
                        }
                        else
                        {
                            overLimit = false;
                        }

                        // isFromToday is false only when both the year and the day of the month of
                        // the first local row differ from now.
                        if (!(PLSValues.Local[0].TimeStamp.ConvertUnixToDateTime().Year != DateTime.Now.Year &&
                            PLSValues.Local[0].TimeStamp.ConvertUnixToDateTime().Day != DateTime.Now.Day))
                        {
                            isFromToday = true;
                        }
                        else
                        {
                            isFromToday = false;
                        }

                        // Under the limit, the measurement is always added.
                        if ((!overLimit && isFromToday) || (!overLimit && !isFromToday))
                        {
                            PLSValues.Local.Add(newmeas);
                        }
                        else if (overLimit && !isFromToday)
                        {
                            // Over the limit, the oldest local row is replaced only when it is not
                            // from today. Over the limit with a row from today, the measurement is
                            // not added to PLSValues.
                            PLSValues.Local.Remove(PLSValues.Local[0]);
                            PLSValues.Local.Add(newmeas);
                        }
                    }
                }
                else
                {
                    PLSValues.Local.Add(newmeas);
                }

                // Compared with the stored year and day to tell whether tempData still belongs to
                // today.
                var currentyear = DateTime.Now.Year;
                var currentDayOfYear = DateTime.Now.DayOfYear;
                bool resetTempTable = false;

                //begin rework tempdata.mdf as canidate for daily database
                if (!this.CurrentlySavingDatabase && !this.CurrentlyRenewingTemp)
                {


                    // A change of year clears tempData without raising the renewal flag.
                    if (currentyear !=
                        this.CurrentlySavingYear)
                    {
                        // RemoveRange reads the stored rows of the set and marks every one of them
                        // for deletion. The deletions reach the file when tempData is next saved.
                        this.tempData.PLSValues.RemoveRange(this.tempData.PLSValues);
                        this.tempData.PLSVinTrackings.RemoveRange(this.tempData.PLSVinTrackings);
                        resetTempTable = true;
                    }
                    else if (currentDayOfYear !=
                            this.CurrentlySavingDayOfYear)
                    {
                        try
                        {
                            // The flag stays raised if clearing throws, which sends new
                            // measurements to the pending list.
                            this.CurrentlyRenewingTemp = true;

                            this.tempData.PLSValues.RemoveRange(this.tempData.PLSValues);
                            this.tempData.PLSVinTrackings.RemoveRange(this.tempData.PLSVinTrackings);
                            resetTempTable = true;
                            this.CurrentlyRenewingTemp = false;


                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e.ToString());
                        }
                    }
                    if (resetTempTable)
                    {
                        // Today's daily file is removed, if present, so that SaveTodayOnly creates
                        // it again from the renewed tempData.
                        if (System.IO.File.Exists(this.DBInstanceBasePath + "data" + DateTime.Now.ToString(mDtfi.ShortDatePattern) + ".mdf"))
                        {
                            System.IO.File.Delete(this.DBInstanceBasePath + "data" + DateTime.Now.ToString(mDtfi.ShortDatePattern) + ".mdf");
                        }
                        // initialDBSetup is already set, so this only copies today's local rows
                        // and the VIN records into tempData.
                        this.InitializeTempData();
                        this.CurrentlySavingYear = currentyear;
                        this.CurrentlySavingDayOfYear =
                            currentDayOfYear;
                        resetTempTable = false;
                    }
                    //end rework tempdata.mdf as canidate for daily database
                    //add measurement to tempdata after refreshing tempdata
                    if (this.CurrentlyRenewingTemp)
                    {

                        // Reached only when clearing tempData threw after the renewal flag was
                        // raised.
                        this.TempsTempMeasurementsToAdd.Add(newmeas);

                    }
                    else
                    {
                        this.tempData.PLSValues.Local.Add(newmeas);
                        if (this.TempsTempMeasurementsToAdd.Count > 0)
                        {
                            // The pending list is copied first, then each copied measurement is
                            // added to tempData and the list is cleared.
                            List<PLSMeasurements> pendingMeasurements = new List<PLSMeasurements>();
                            try
                            {
                                pendingMeasurements.AddRange(this.TempsTempMeasurementsToAdd);
                            }
                            catch (Exception e)
                            {
                                Console.WriteLine(e.ToString());
                            }

                            foreach (PLSMeasurements pendingMeas in pendingMeasurements)
                            {
                                this.tempData.PLSValues.Local.Add(pendingMeas);
                            }
                            this.TempsTempMeasurementsToAdd.Clear();
                            pendingMeasurements.Clear();
                        }

                    }
                    Console.WriteLine("IT TOOOK +++++++++++++++++++++++++++++++++++ " + this.addMeasStopwatch.Elapsed.ToString());
                    this.addMeasStopwatch.Stop();
                }
                else
                { 
                // Measurements that arrive during a save or renewal wait here until the next call
                // that adds directly to tempData.
                this.TempsTempMeasurementsToAdd.Add(newmeas);
                }
            }
            catch (Exception e)
            {

                Console.WriteLine(e.ToString());
                // On failure, only measurements from today are kept for tempData.
                if (newmeas.TimeStamp.ConvertUnixToDateTime().ToString(mDtfi.ShortDatePattern) == DateTime.Now.ToString(mDtfi.ShortDatePattern))
                {
                    this.TempsTempMeasurementsToAdd.Add(newmeas);
                }
            }
        }

        /// <summary>
        /// A blank VIN is ignored. A new VIN is added to both this context and tempData. For an
        /// existing entry, only IsScanned can change, from false to true, and isSoftClose and
        /// measurementCount are ignored. tempData must already exist.
        /// </summary>
        public void AddVinTrackingEntry(string vin, bool isScanned, bool isSoftClose = false, int measurementCount = 0)
        {
            if (string.IsNullOrWhiteSpace(vin))
                return;

            // Check PLSVinTrackings.Local first
            var existingInValues = this.PLSVinTrackings.Local.FirstOrDefault(v => v.Vin == vin);
            // Adding only after a lookup keeps one record per VIN, in line with the unique index.
            if (existingInValues == null)
            {
                this.PLSVinTrackings.Local.Add(new PLSVinTracking
                {
                    Vin = vin,
                    IsScanned = isScanned,
                    IsSoftClose = isSoftClose,
                    MeasurementCount = measurementCount
                });
            }
            else if (isScanned && !existingInValues.IsScanned)
            {
                existingInValues.IsScanned = true;
            }

            // Check tempData.PLSVinTrackings.Local
            var existingInTemp = this.tempData.PLSVinTrackings.Local.FirstOrDefault(v => v.Vin == vin);
            if (existingInTemp == null)
            {
                this.tempData.PLSVinTrackings.Local.Add(new PLSVinTracking
                {
                    Vin = vin,
                    IsScanned = isScanned,
                    IsSoftClose = isSoftClose,
                    MeasurementCount = measurementCount
                });
            }
            else if (isScanned && !existingInTemp.IsScanned)
            {
                existingInTemp.IsScanned = true;
            }
        }

        /// <summary>
        /// Sets the soft-close flag and measurement count of a VIN in both contexts, creating the
        /// entry if needed. If both arguments are null, nothing happens.
        /// </summary>
        public void UpdateVinTrackingRecord(string vin, bool? isSoftClose = null, int? measurementCount = null)
        {
            if (string.IsNullOrWhiteSpace(vin)) return;
            if (!measurementCount.HasValue && !isSoftClose.HasValue) return;

            var existingInValues = this.PLSVinTrackings.Local.FirstOrDefault(v => v.Vin == vin);
            if (existingInValues != null)
            {
                // Only the values that were supplied are changed. IsScanned is never touched here.
                if (isSoftClose.HasValue) existingInValues.IsSoftClose = isSoftClose.Value;
                if (measurementCount.HasValue) existingInValues.MeasurementCount = measurementCount.Value;
            }
            else
            {
                // A missing VIN is created unscanned, with defaults for anything not given.
                // Passing only measurementCount 3 creates IsSoftClose false with a count of 3.
                this.PLSVinTrackings.Local.Add(new PLSVinTracking
                {
                    Vin = vin, IsScanned = false,
                    IsSoftClose = isSoftClose ?? false,
                    MeasurementCount = measurementCount ?? 0
                });
            }

            // The same update is applied to tempData's entry, so today's file gets the same values
            // when it is next saved.
            var existingInTemp = this.tempData.PLSVinTrackings.Local.FirstOrDefault(v => v.Vin == vin);
            if (existingInTemp != null)
            {
                if (isSoftClose.HasValue) existingInTemp.IsSoftClose = isSoftClose.Value;
                if (measurementCount.HasValue) existingInTemp.MeasurementCount = measurementCount.Value;
            }
            else
            {
                this.tempData.PLSVinTrackings.Local.Add(new PLSVinTracking
                {
                    Vin = vin, IsScanned = false,
                    IsSoftClose = isSoftClose ?? false,
                    MeasurementCount = measurementCount ?? 0
                });
            }
        }

        /// <summary>
        /// Adds only to this context's Local. It skips the limit check and tempData, so these rows
        /// reach disk only through the save methods.
        /// </summary>
        public void AddFakeMeasToValues(PLSMeasurements newmeas)
        {
            this.PLSValues.Local.Add(newmeas);
        }

        /// <summary>
        /// The first call deletes Tempdata.mdf, ignoring a failure to do so, and creates and
        /// migrates the temp context. Every call then adds today's local measurements and a new
        /// copy of each local VIN record to tempData.
        /// </summary>
        public void InitializeTempData()
        {
            if (!this.initialDBSetup)
            {
                if (System.IO.File.Exists(this.PLSInstanceBasePath + "\\Tempdata.mdf"))
                {
                    try
                    {
                        System.IO.File.Delete(this.PLSInstanceBasePath + "\\Tempdata.mdf");
                    }
                    catch
                    {
                    }
                }
                // The "Temp" name maps to Tempdata.mdf in the constructor.
                this.tempData = new PLSDataContext("Temp");
                this.tempData.Database.Initialize(true);
                this.initialDBSetup = true;
            }

            ObservableCollection<PLSMeasurements> tempMeas = new ObservableCollection<PLSMeasurements>();
            foreach (PLSMeasurements measvalue in this.PLSValues.Local)
            {
                // A row is copied only when its converted day, month and year all match now.
                if (measvalue.TimeStamp.ConvertUnixToDateTime().Day == DateTime.Now.Day)
                {
                    if (measvalue.TimeStamp.ConvertUnixToDateTime().Month == DateTime.Now.Month)
                    {
                        if (measvalue.TimeStamp.ConvertUnixToDateTime().Year == DateTime.Now.Year)
                        {
                            tempMeas.Add(measvalue);
                        }
                    }
                }
            }

            foreach (PLSMeasurements measvalue in tempMeas)
            {
                // Added to tempData's set, so they are inserted into Tempdata.mdf on the next
                // save.
                this.tempData.PLSValues.Add(measvalue);
            }
            this.tempData.PLSValues.Load();

            // Also copy VIN tracking records to temp database
            foreach (var vinEntry in this.PLSVinTrackings.Local.ToList())
            {
                // New objects are created so that tempData tracks its own copies rather than this
                // context's entities.
                this.tempData.PLSVinTrackings.Add(new PLSVinTracking
                {
                    Vin = vinEntry.Vin,
                    IsScanned = vinEntry.IsScanned,
                    IsSoftClose = vinEntry.IsSoftClose,
                    MeasurementCount = vinEntry.MeasurementCount
                });
            }
            this.tempData.PLSVinTrackings.Load();
        }

        /// <summary>
        /// Saves tempData to Tempdata.mdf and copies that file over today's daily file. While this
        /// runs, AddMeasToValues queues new measurements instead of adding them to tempData.
        /// </summary>
        public void SaveTodayOnly()
        {

            DateTimeFormatInfo mDtfi = new DateTimeFormatInfo();
            mDtfi.ShortDatePattern = "yyyy/MM/dd".Replace("/", "-");
            this.CurrentlySavingDatabase = true;
            this.saveTodayStopwatch.Start();
            try
            {
                // Load merges stored rows into Local; SaveChanges then writes the pending
                // additions, changes and deletions.
                this.tempData.PLSValues.Load();
                this.tempData.SaveChanges();
            }
            catch (Exception e)
            {
                // A failed save is appended to SaveError.txt in the Logging folder, and the copy
                // is still attempted.
                var ErrorFile = System.IO.Path.Combine(PLSInstanceBasePath, "Logging", "SaveError.txt");
                if (!File.Exists(ErrorFile))
                {
                    File.Create(ErrorFile).Close();
                }
                File.AppendAllText(ErrorFile, string.Format("{0}{1}{2}{3}", DateTime.Now, Environment.NewLine, e.ToString(), Environment.NewLine));
            }
            try
            {
                // The invariant date keeps this name the same as the one ReadInDaily expects for
                // today. A failed copy is only written to the console.
                System.IO.File.Copy(this.PLSInstanceBasePath + "\\Tempdata.mdf", this.DBInstanceBasePath + "data" + DateTime.Now.ToString(mDtfi.ShortDatePattern, CultureInfo.InvariantCulture) + ".mdf", true);
            }
            catch
            {
                Console.WriteLine("***************  Problem with tempdata and saving **************");
            }

            Console.WriteLine(" ========================   Today" + this.saveTodayStopwatch.Elapsed.ToString());
            this.saveTodayStopwatch.Stop();
            this.CurrentlySavingDatabase = false;
        }

        /// <summary>
        /// Adds the seconds to midnight UTC at the Unix epoch. For example, 86400 gives the start
        /// of the following day.
        /// </summary>
        public DateTime ConvertUnixToDateTime(double unixtime)
        {
            return (new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).AddSeconds(unixtime);
        }

        /// <summary>
        /// The epoch used here has no kind, and the argument is not converted. A value one hour
        /// after the epoch gives 3600, whatever the argument's kind.
        /// </summary>
        public double ConvertDateTimeToUnix(DateTime date)
        {
            return date.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
        }

        public event EventHandler<ProgressUpdateEvent> ProgressBarChanged;

        /// <summary>
        /// Raises ProgressBarChanged only when a handler is attached, so the read methods can
        /// report progress with no listener.
        /// </summary>
        public void OnProgressbarChanged(object sender, ProgressUpdateEvent e)
        {
            if (ProgressBarChanged != null)
            { 
                ProgressBarChanged(sender,e);
            }
        }

        public event EventHandler<ExportChangedEvent> UpdateDays;

        /// <summary>
        /// Raises UpdateDays for the read methods' day or file counter. Zero counts mark the end of
        /// a read.
        /// </summary>
        public void OnUpdateDays(object sender, ExportChangedEvent e)
        {
            if (UpdateDays != null)
            {
                UpdateDays(sender, e);
            }
        }

        public event EventHandler<Events.ImportProgressChanged> ImportProgressChanged;

        /// <summary>
        /// Raises ImportProgressChanged only when a handler is attached.
        /// </summary>
        public void OnImportProgressChanged(object sender, Events.ImportProgressChanged e)
        {
            if (ImportProgressChanged != null)
            {
                ImportProgressChanged(sender, e);
            }
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // The base call runs first, then the types listed below are removed from the model.
            base.OnModelCreating(modelBuilder);

            // set up entities to ignore
            modelBuilder.Ignore<System.Threading.SynchronizationContext>();

            // setup CalvoMex.EZAnything.Data.Models.Model
            modelBuilder.Entity<Model>().Ignore(m => m.AsString);
            // ignore complex entities
            {
                // CalvoMex.EZAnything.Data.Models.Model
                modelBuilder.Ignore<Model>();
                // These shared library types are kept out of the model, so no tables are created
                // for them.
                modelBuilder.Ignore<Location>();
                modelBuilder.Ignore<Vehicle>();
                modelBuilder.Ignore<ToleranceGroup>();

                // CalvoMex.EZAnything.Data.Models.DoorMeasurement
                modelBuilder.Ignore<Measurement>();
                modelBuilder.Ignore<CurveData>();

                // CalvoMex.EZAnything.Data.Models.VehicleType
                modelBuilder.Ignore<VehicleClassShort>();
                modelBuilder.Ignore<CompleteMeasurement>();
                
                // CalvoMex.EZAnything.Data.Models.EZDevice
                modelBuilder.Ignore<EZDevice>();

                //Measurement
                modelBuilder.Entity<Measurement>().Ignore(m => m.LaserDistance);
                // These calls exclude those Measurement properties by name.
                modelBuilder.Entity<Measurement>().Ignore(m => m.Encoder1);
                modelBuilder.Entity<Measurement>().Ignore(m => m.Encoder2);
                modelBuilder.Entity<Measurement>().Ignore(m => m.Encoder3);
            }

            // set up VIN entity
            modelBuilder.Entity<PLSVinTracking>()
             .Property(x => x.Vin)
             .HasMaxLength(32)
             .IsRequired()
             .HasColumnAnnotation("Index", new System.Data.Entity.Infrastructure.Annotations.IndexAnnotation(
             new System.ComponentModel.DataAnnotations.Schema.IndexAttribute("IX_PLSVinTracking_Vin") { IsUnique = true }));
        }
    }
}
