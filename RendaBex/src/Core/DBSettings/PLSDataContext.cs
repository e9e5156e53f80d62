/*
 * A SQL Server Compact data context for Entity Framework that stores device and measurement rows,
 * with helpers that archive, split and export the data file under a fixed public folder. When it
 * is built, the context creates the database if needed. If the stored schema no longer matches, it
 * moves the old data.mdf into DBArchive. IndividualizeCurrentDatabase loads every measurement and
 * groups the rows by calendar day. For each day it calls SaveaDatabaseDay, which makes the
 * database hold only that day's rows and copies the file into DailyDB; afterwards the full set is
 * written back. OnModelCreating keeps runtime-only members and helper types out of the mapped
 * schema.
 */
using DevExpress.Xpf.Core;
using CalvoMex.EZAnything.Data.Models;
using CalvoMex.EZAnything.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Entity;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using System.Threading;

namespace RendaBex.Core.DBSettings
{
    // Inside the namespace, so that it comes before the namespace RendaBex.Model.
    using Model = CalvoMex.EZAnything.Data.Models.Model;

    public class PLSDataContext : DbContext
    {
        /// <summary>
        /// Mapped set of devices; only members not ignored in OnModelCreating become columns.
        /// </summary>
        public DbSet<EZDevice> EZDevices { get; set; }

        /// <summary>
        /// Mapped set of measurement rows; the day-splitting and export code reads and rewrites
        /// this set.
        /// </summary>
        public DbSet<PLSMeasurements> PLSValues { get; set; }

        /// <summary>
        ///Path C:\\Users\\Public\\Documents\\CalvoMex\\PLS\\
        /// </summary>
        public string AppFullPath = @"C:\Users\Public\Documents\CalvoMex\PLS\";
        /// <summary>
        /// Stays empty until SaveaDatabaseDay first runs and sets it to data.mdf, the file name it
        /// copies from.
        /// </summary>
        public string DBName = "";

        /// <summary>
        /// The name goes to the DbContext base as its database name or connection string name.
        /// </summary>
        public PLSDataContext(string name = "Database") : base(name)
        {
            // The database is created only when it does not exist, so a schema change surfaces as
            // an InvalidOperationException on initialization rather than as a rebuild.
            Database.SetInitializer(new CreateDatabaseIfNotExists<PLSDataContext>());
            try
            {
                // With false, the initializer runs only if it has not already run for this context
                // type in the application domain.
                this.Database.Initialize(false);
            }
            catch (SqlCeException e)
            {
                // The folder is created so that a later construction can create the database file
                // there.
                Directory.CreateDirectory(AppFullPath);
                //This will fail in system directories if not elevated privelage.
            }
            catch (System.InvalidOperationException ex)
            {
                //Probably Model Changed.  So lets back up old settings and make a new database.
                string pathName_Source = System.IO.Path.Combine(AppFullPath, "data.mdf");
                // The archive folder must exist before File.Copy writes into it.
                Directory.CreateDirectory(System.IO.Path.Combine(AppFullPath, "DBArchive"));
                // ToFileTime gives the current time as a count of 100-nanosecond ticks, so each
                // archive gets its own numeric suffix.
                string pathName = System.IO.Path.Combine(AppFullPath, "DBArchive", "data" + DateTime.Now.ToFileTime().ToString() + ".mdf");
                File.Copy(pathName_Source, pathName);
                // The source is deleted only after the copy succeeds, so a later initialization
                // finds no file and creates a new one.
                File.Delete(pathName_Source);
            }
        }

        /// <summary>
        /// Separates the current database based upon day, creating individual yearmonday.mdf files periodically
        /// </summary>
        public void IndividualizeCurrentDatabase()
        {
            //Force load all data.
            DbSet<PLSMeasurements> v = PLSValues;
            // Load pulls every row into PLSValues.Local, which the day grouping below scans.
            v.Load();
            PLSValues = v;

            //Copy data into unrelated table to avoid ObservableCollection binding to only SOME tables overlapping.
            PLSDataContext copy = new PLSDataContext("Database");
            copy.PLSValues.AddRange(PLSValues);

            //All values, one table
            ObservableCollection<PLSMeasurements> AllValues = new ObservableCollection<PLSMeasurements>();
            // The snapshot outlives the per-day wipes: SaveaDatabaseDay filters from it, and it is
            // re-added at the end.
            foreach (PLSMeasurements m in PLSValues)
            {
                AllValues.Add(m);
            }

            //Sort into unique days.
            Dictionary<string, List<PLSMeasurements>> Days = new Dictionary<string, List<PLSMeasurements>>();
            foreach (PLSMeasurements m in PLSValues)
            {
                DateTime x = Converter.ConvertUnixToDateTime(m.TimeStamp);
                // The key holds only the date, so rows from the same day share one key and one
                // list.
                string yearmonday = x.ToString("yyyy/MM/dd");
                int curDay = x.Day;
                int curMonth = x.Month;
                int curYear = x.Year;
                // A day's list is built only the first time its key is seen, by scanning all
                // loaded rows; with K distinct days this makes K full scans.
                if (!Days.ContainsKey(yearmonday))
                {
                    List<PLSMeasurements> MList = new List<PLSMeasurements>();
                    foreach (PLSMeasurements n in PLSValues.Local)
                    {
                        DateTime y = Converter.ConvertUnixToDateTime(n.TimeStamp);
                        if (y.Year == curYear && y.Month == curMonth && y.Day == curDay)
                            MList.Add(n);
                    }
                    Days.Add(yearmonday, MList);
                }
            }
            //Save each day to a submained database.
            foreach (KeyValuePair<string, List<PLSMeasurements>> kvp in Days)
            {

                string yearmonday = kvp.Key;
                List<PLSMeasurements> MList = kvp.Value;
                // Each call leaves this database holding only the given day's rows and copies its
                // file into DailyDB before the next day runs.
                SaveaDatabaseDay(AllValues, yearmonday, MList);
            }
            // Each day pass leaves only its day in this database, so every row is written back.
            PLSValues.RemoveRange(PLSValues);
            // The deletes are committed before the snapshot is re-added, so the database ends with
            // exactly the rows held in AllValues.
            SaveChanges();
            PLSValues.AddRange(AllValues);
            SaveChanges();
        }

        /// <summary>
        /// Takes the passed db entries and saves them to a database file with a matching yyyy/mm/dd.  This includes other entries in this day not in MList.
        /// </summary>
        /// <param name="yearmonday"></param>
        /// <param name="MList"></param>
        public void SaveaDatabaseDay(ObservableCollection<PLSMeasurements> savedvalues, string yearmonday, List<PLSMeasurements> MList)
        {
            // An empty name falls back to data.mdf, the same file the constructor archives.
            if (DBName == "")
            {
                DBName = "data.mdf";
            }
            string pathName = System.IO.Path.Combine(AppFullPath, DBName); ;
            //Wipe our Values
            DbSet<PLSMeasurements> LocalDayMeas = new PLSDataContext("Database").PLSValues;

            //Remove all PLSValues
            LocalDayMeas.RemoveRange(LocalDayMeas);

            //Load in Entries that match the day passed
            DateTime x = Convert.ToDateTime(yearmonday);
            // The key was written as yyyy/MM/dd and is parsed back here; only its year, month and
            // day are compared below.
            int year = x.Year;
            int month = x.Month;
            int day = x.Day;
            foreach (PLSMeasurements m in savedvalues)
            {
                // A snapshot row is staged when its converted timestamp falls on the same year,
                // month and day as the key.
                if (Converter.ConvertUnixToDateTime(m.TimeStamp).Year == year && Converter.ConvertUnixToDateTime(m.TimeStamp).Month == month && Converter.ConvertUnixToDateTime(m.TimeStamp).Day == day)
                {
                    LocalDayMeas.Add(m);
                }
            }

            // This database is emptied and committed before the staged rows are added back.
            PLSValues.RemoveRange(PLSValues);
            SaveChanges();

            // The staged rows sit in the other context's Local collection; adding them to this
            // context's Local marks them for insert on the next save.
            foreach (var log in LocalDayMeas.Local)
            {
                PLSValues.Local.Add(log);
            }
            SaveChanges();

            if (!System.IO.Directory.Exists(this.AppFullPath + "\\DailyDB\\"))
            {
                System.IO.Directory.CreateDirectory(this.AppFullPath + "DailyDB\\");
            }
            // The daily copy is made only if the data file exists, and it overwrites any earlier
            // copy for the same day.
            if (System.IO.File.Exists(pathName))
            {
                // The slashes of the day key are replaced with dashes to form a valid file name
                // such as datayyyy-MM-dd.mdf.
                string dailyPathName = System.IO.Path.Combine(AppFullPath, "DailyDB\\data" + x.ToString("yyyy/MM/dd").Replace("/", "-") + ".mdf");
                File.Copy(pathName, dailyPathName, true);
            }
        }

        private void Export(string dataPath)
        {
            string EXPORT_PATH = @"C:\Users\Public\Documents\CalvoMex\PLS\Export\";
            if (!Directory.Exists(EXPORT_PATH))
                Directory.CreateDirectory(EXPORT_PATH);

            DirectoryInfo dir = new DirectoryInfo(EXPORT_PATH);

            // The ToFileTime suffix gives each export its own file name.
            string backupDBPath = EXPORT_PATH + "DatabaseExport_" + DateTime.Now.ToFileTime().ToString() + ".csv";  //Export .csv Name

            System.IO.File.Create(backupDBPath).Close();

            List<string> csv = new List<string>();

            // The header lists the columns in the same order that each row below concatenates
            // them.
            string Line = ($"TimeStamp, Vin, ModelId, Date created, Model name, Gap Tolerance, LHFRAverage, LHFREval, LHRRAverage, LHRREval, RHFRAverage, RHFREval, RHRRAverage, RHRREval, TrunkAverage, TrunkEval, HoodAverage, HoodEval");

            csv.Add(Line);
            //Export all measurements, newest first
            foreach (PLSMeasurements measurement in PLSValues.OrderByDescending(m => m.TimeStamp))
            {
                // Each Eval value is cast to LedState, so the CSV holds the enum name instead of a
                // number when the value matches a member.
                string row = (
                   measurement.TimeStamp + "," +
                   measurement.Vin + "," +
                   measurement.ModelId + "," +
                   measurement.CreatedDate + "," +
                   measurement.CarModel + "," +
                   measurement.GapTolerance + "," +
                   measurement.LHFRAverage + "," +
                   (CalvoMex.EZAnything.Data.LedState)measurement.LHFREval + "," +
                   measurement.LHRRAverage + "," +
                   (CalvoMex.EZAnything.Data.LedState)measurement.LHRREval + "," +
                   measurement.RHFRAverage + "," +
                   (CalvoMex.EZAnything.Data.LedState)measurement.RHFREval + "," +
                   measurement.RHRRAverage + "," +
                   (CalvoMex.EZAnything.Data.LedState)measurement.RHRREval + "," +
                   measurement.TrunkAverage + "," +
                   (CalvoMex.EZAnything.Data.LedState)measurement.TrunkEval + "," +
                   measurement.HoodAverage + "," +
                   (CalvoMex.EZAnything.Data.LedState)measurement.HoodEval
                   );

                //Catted file
                csv.Add(row);
            }
            // WriteAllLines overwrites the empty file created above with the header and one line
            // per measurement.
            File.WriteAllLines(backupDBPath, csv);
            DXMessageBox.Show("Database reset. Data backed up at " + backupDBPath, "Database reset");
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);

            // SynchronizationContext is kept out of the model so that it is not treated as an
            // entity type.
            modelBuilder.Ignore<SynchronizationContext>();
      
            // These EZDevice members are excluded from the EZDevice table, so they are not loaded
            // or saved with it.
            modelBuilder.Entity<EZDevice>().Ignore(d => d.messagingService);
            modelBuilder.Entity<EZDevice>().Ignore(d => d.SessionActive);
            modelBuilder.Entity<EZDevice>().Ignore(d => d.Status);
            modelBuilder.Entity<EZDevice>().Ignore(d => d.ConnectionStatus);
            modelBuilder.Entity<EZDevice>().Ignore(d => d.CurSessionMeasurements);
            modelBuilder.Entity<EZDevice>().Ignore(d => d.CurVehicleMeasurements);
            modelBuilder.Entity<EZDevice>().Ignore(d => d.GapModeEnabled);
            modelBuilder.Entity<EZDevice>().Ignore(d => d.DoorClosed);
            modelBuilder.Entity<EZDevice>().Ignore(d => d.CanReceiveData);
            modelBuilder.Entity<EZDevice>().Ignore(d => d.Leds);
            modelBuilder.Entity<EZDevice>().Ignore(d => d.LastCurveData);
            modelBuilder.Entity<EZDevice>().Ignore(d => d.Mode);
            modelBuilder.Entity<EZDevice>().Ignore(d => d.Name);
            modelBuilder.Entity<EZDevice>().Ignore(d => d.MostRecentMeas);
            modelBuilder.Entity<EZDevice>().Ignore(d => d.MeasThatMatters);
            modelBuilder.Entity<EZDevice>().Ignore(d => d.LaserStatusByte);

            modelBuilder.Entity<EZDevice>().Ignore(d => d.GeneralSettings);
            modelBuilder.Entity<EZDevice>().Ignore(d => d.FactorySettings);

            modelBuilder.Entity<EZDevice>().Ignore(d => d.Profiles);
            modelBuilder.Entity<EZDevice>().Ignore(d => d.ActiveProfile);
            modelBuilder.Entity<EZDevice>().Ignore(d => d.DefaultProfile);

            modelBuilder.Entity<Model>().Ignore(m => m.AsString);
            // These helper types are removed from the model entirely, so none of them gets a
            // table.
            modelBuilder.Ignore<Model>();
            modelBuilder.Ignore<Location>();
            modelBuilder.Ignore<Vehicle>();
            modelBuilder.Ignore<ToleranceGroup>();
            modelBuilder.Ignore<Measurement>();
            modelBuilder.Ignore<CurveData>();
            modelBuilder.Ignore<VehicleClassShort>();
            modelBuilder.Ignore<CompleteMeasurement>();

            modelBuilder.Entity<Measurement>().Ignore(m => m.LaserDistance);
            modelBuilder.Entity<Measurement>().Ignore(m => m.Encoder1);
            modelBuilder.Entity<Measurement>().Ignore(m => m.Encoder2);
            modelBuilder.Entity<Measurement>().Ignore(m => m.Encoder3);
        }
    }
}
