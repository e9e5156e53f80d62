using System;
using System.IO;

namespace RendaBex.Core.DBSettings
{
    /// <summary>
    /// The database tab: takes a PLS database file as PLS's data.mdf and splits it into one file
    /// per day (DailyDB) through PLSDataContext.
    /// </summary>
    public class DBManager
    {
        public string DatabasePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\CalvoMex\\PLS\\data.mdf";
        public string ArchivePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\CalvoMex\\PLS\\DBArchive\\";

        /// <summary>
        /// Puts the file at <paramref name="path"/> in place of data.mdf; the data.mdf it replaces
        /// goes to DBArchive, as PLSDataContext archives a database it cannot use.
        /// </summary>
        public bool SetInitialDB(string path)
        {
            try
            {
                if (Path.GetFullPath(path) == Path.GetFullPath(DatabasePath))
                {
                    return File.Exists(path);
                }
                if (File.Exists(DatabasePath))
                {
                    Directory.CreateDirectory(ArchivePath);
                    File.Copy(DatabasePath, ArchivePath + "data" + DateTime.Now.ToFileTime().ToString() + ".mdf");
                }
                File.Copy(path, DatabasePath, true);
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                return false;
            }
        }

        public bool IndividualizeCurrentDatabase()
        {
            try
            {
                new PLSDataContext("Database").IndividualizeCurrentDatabase();
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                return false;
            }
        }
    }
}
