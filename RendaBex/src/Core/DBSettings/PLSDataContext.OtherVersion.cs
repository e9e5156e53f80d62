/*
 * An Entity Framework DbContext over a SQL Server Compact store that holds device and measurement
 * sets. The constructor initializes the database. If that fails, it either creates the data folder
 * or moves the existing data.mdf into an archive so the next context starts fresh.
 * IndividualizeCurrentDatabase loads every measurement, groups the measurements by calendar day
 * and passes each group to SaveaDatabaseDay. That method rewrites this context's measurement table
 * with one day's rows and copies the database file into a dated DailyDB file. Export writes all
 * measurements, newest first, to a CSV file.
 */
using DevExpress.Xpf.Bars;
using CalvoMex.EZAnything.Data;
using CalvoMex.EZAnything.Data.Models;
using CalvoMex.EZAnything.Utils;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Entity;
using System.Data.Entity.Infrastructure.Annotations;
using System.Data.Entity.ModelConfiguration.Conventions;
using System.Data.SqlServerCe;
using System.Diagnostics.Eventing.Reader;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Contexts;
using System.Security.Policy;
using System.Threading;
using System.Windows;
using System.Windows.Documents;

namespace RendaBex.Core.DBSettings
{
    public class PLSDataContext : DbContext
    {
        public DbSet<EZDevice> EZDevices { get; set; }
        public DbSet<PLSMeasurements> PLSValues { get; set; }


        public string AppFullPath = @"C:\Users\Public\Documents\CalvoMex\PLS\";



        public string DBName = "";
         

        public PLSDataContext(string name = "Database")
            : base(name) 
        {
            
            // The initializer only creates the database when it is missing. Initialize(false)
            // skips the work if it has already run for this context type in the app domain.
            Database.SetInitializer(new CreateDatabaseIfNotExists<PLSDataContext>());
            try
            {
                Database.Initialize(false);
            }

            catch (SqlCeException ex)
            {
                // Only the folder is created here; initialization is not retried in this
                // constructor.
                Directory.CreateDirectory(AppFullPath);
            }
            catch (InvalidOperationException ex)
            {

                var s_Source = Path.Combine(AppFullPath, "data.mdf");
                Directory.CreateDirectory(Path.Combine(AppFullPath, "DBArchive"));
                // ToFileTime gives 100-nanosecond ticks since 1601, so each archived copy gets a
                // distinct, increasing name.
                var s_DestinationArchived = Path.Combine(AppFullPath, "DBArchive", "data" + DateTime.Now.ToFileTime().ToString() + ".mdf");
                File.Copy(s_Source, s_DestinationArchived);
                // Removing data.mdf after the copy lets a later context recreate the database from
                // the current model.
                File.Delete(s_Source);

            }


        }

        public void IndividualizeCurrentDatabase()
        {
            var savedvalues = PLSValues;

            // Load pulls every stored measurement into PLSValues.Local, which the grouping loops
            // below read.
            savedvalues.Load();

            PLSValues = savedvalues;

            var db_old = new PLSDataContext("Database");

            db_old.PLSValues.AddRange(PLSValues);

            // This snapshot keeps every measurement available, because SaveaDatabaseDay deletes
            // all rows from PLSValues on each call.
            ObservableCollection<PLSMeasurements> setofvalues = new ObservableCollection<PLSMeasurements>();
            foreach (PLSMeasurements i in PLSValues)
            {
                setofvalues.Add(i);
            }
            var dict = new Dictionary<string, List<PLSMeasurements>>();

            foreach (var plsv in PLSValues)
            {
                var date = plsv.TimeStamp.ConvertUnixToDateTime();
                // In a custom format, "/" is the current culture's date separator, so the key's
                // separator depends on culture. SaveaDatabaseDay parses the key back with the same
                // culture.
                var d = date.ToString("yyyy/MM/dd");
                var day = date.Day;
                var month = date.Month;
                var year = date.Year;
                // Only the first measurement of each day builds that day's list, by scanning all
                // loaded rows. Later measurements from the same day find the key already present.
                if (!dict.ContainsKey(d))
                {
                    var mlist = new List<PLSMeasurements>();
                    foreach (var tmpd in PLSValues.Local)
                    {

                        var date2 = tmpd.TimeStamp.ConvertUnixToDateTime();
                        if (date2.Year == year && date2.Month == month && date2.Day == day)
                        {
                            mlist.Add(tmpd);
                        }
                    }
                    dict.Add(d, mlist);
                }

            }
            foreach (var dictEntry in dict) //for each day
            {
                string key = dictEntry.Key;
                List<PLSMeasurements> value = dictEntry.Value;
                SaveaDatabaseDay(setofvalues, key, value);


            }

        }
               
        /// <summary>
        /// Uses the date in yearmonday to select that day's rows from savedvalues. MList is not
        /// read.
        /// </summary>
        public void SaveaDatabaseDay(ObservableCollection<PLSMeasurements> savedvalues, string yearmonday, List<PLSMeasurements> MList)
        {
            if (DBName == "")
            {
                DBName = "data.mdf";
            }
            string sourceFile = Path.Combine(AppFullPath, DBName);

            // This second context serves as a staging set. Nothing is saved through it; only its
            // Local view is read below.
            PLSDataContext db_old = new PLSDataContext("Database");

            DbSet<PLSMeasurements> current = db_old.PLSValues;
            // Marks every stored row as deleted in db_old, so its Local view then holds only the
            // rows added below.
            current.RemoveRange(current);
            DateTime date = Convert.ToDateTime(yearmonday);
            var year = date.Year;
            var month = date.Month;
            var day = date.Day;

            foreach (PLSMeasurements i in savedvalues)
            {
                if (i.TimeStamp.ConvertUnixToDateTime().Year == year &&
                    i.TimeStamp.ConvertUnixToDateTime().Month == month &&
                    i.TimeStamp.ConvertUnixToDateTime().Day == day)
                {
                    current.Add(i);

                }

            }

            // The first SaveChanges deletes every stored measurement. The second one inserts only
            // this day's rows, so after the call the database holds a single day.
            PLSValues.RemoveRange(PLSValues);
            SaveChanges();
            foreach (PLSMeasurements i in current.Local)
            {
                PLSValues.Local.Add(i);
            }
            SaveChanges();
            if (!System.IO.Directory.Exists(AppFullPath + "\\DailyDB\\"))
            {
                System.IO.Directory.CreateDirectory(AppFullPath + "DailyDB\\");
            }
            if (System.IO.File.Exists(sourceFile))
            {
                // The file name uses the day with "/" replaced by "-". Overwrite is true, so
                // running the same day again replaces that day's copy.
                var  destinationArchived = System.IO.Path.Combine(AppFullPath, "DailyDB\\" + "data" + date.ToString("yyyy/MM/dd").Replace("/", "-") + ".mdf");
                System.IO.File.Copy(sourceFile, destinationArchived, true);
            }

        }
        

        private void Export(String dataPath)
        {
            String dataPath1 = @"C:\Users\Public\Documents\CalvoMex\PLS\Export\";
            if (!Directory.Exists(dataPath1)) Directory.CreateDirectory(dataPath1);
            DirectoryInfo d = new DirectoryInfo(dataPath1);

            String pathString1 = dataPath1 + "DatabaseExport_" + DateTime.Now.ToFileTime().ToString() + ".csv";

            // This creates an empty file straight away; WriteAllLines later overwrites it with the
            // full content.
            FileStream mydataStreamWriter1 = File.Create(pathString1);
            mydataStreamWriter1.Close();
            List<String> csvlines = new List<string>();
            // The header has 18 columns, in the same order as the values joined for each row
            // below.
            String line = "TimeStamp, Vin, ModelId, Date created, Model name, Gap Tolerance, LHFRAverage, LHFREval, LHRRAverage, LHRREval, RHFRAverage, RHFREval, RHRRAverage, RHRREval, TrunkAverage, TrunkEval, HoodAverage, HoodEval";
            csvlines.Add(line);
            foreach (PLSMeasurements Mess in PLSValues.OrderByDescending(m => m.TimeStamp))
            {
                // Values are joined with plain commas and no quoting. Each Eval integer is cast to
                // LedState so its enum name is written; a value with no matching name prints as
                // its number.
                line = Mess.TimeStamp + "," +
                    Mess.Vin + "," +
                    Mess.ModelId + "," +
                    Mess.CreatedDate + "," +
                    Mess.CarModel + "," +
                    Mess.GapTolerance + "," +

                    Mess.LHFRAverage + "," +
                    ((LedState)Mess.LHFREval).ToString() + "," +
                    Mess.LHRRAverage + "," +
                    ((LedState)Mess.LHRREval).ToString() + "," +

                    Mess.RHFRAverage + "," +
                    ((LedState)Mess.RHFREval).ToString() + "," +
                    Mess.RHRRAverage + "," +
                    ((LedState)Mess.RHRREval).ToString() + "," +

                    Mess.TrunkAverage + "," +
                    ((LedState)Mess.TrunkEval).ToString() + "," +
                    Mess.HoodAverage + "," +
                    ((LedState)Mess.HoodEval).ToString();

                csvlines.Add(line);

            }
            File.WriteAllLines(pathString1, csvlines);
            DevExpress.Xpf.Core.DXMessageBox.Show("Database reset. Data backed up at " + pathString1, "Database reset");
        }
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            
            // Each Ignore keeps the named type, or the named property, out of the mapped schema,
            // so no tables or columns are created for them.
            modelBuilder.Ignore<SynchronizationContext>();
            modelBuilder.Entity<Model>().Ignore(m => m.AsString);
            modelBuilder.Ignore<Model>();
            modelBuilder.Ignore<Location>();
            modelBuilder.Ignore<Vehicle>();
            modelBuilder.Ignore<ToleranceGroup>();
            modelBuilder.Ignore<Measurement>();
            modelBuilder.Ignore<CurveData>();
            modelBuilder.Ignore<VehicleClassShort>();
            modelBuilder.Ignore<CompleteMeasurement>();
            modelBuilder.Ignore<EZDevice>();
            modelBuilder.Entity<Measurement>().Ignore(m => m.LaserDistance);
            modelBuilder.Entity<Measurement>().Ignore(m => m.Encoder1);
            modelBuilder.Entity<Measurement>().Ignore(m => m.Encoder2);
            modelBuilder.Entity<Measurement>().Ignore(m => m.Encoder3);


        }

    }

}
