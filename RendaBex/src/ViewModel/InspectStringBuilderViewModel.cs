/*
 * Backs an editor for an inspection format string. Variable names come from the columns of the
 * PLSMeasurements table in a SQL Server Compact file; they are wrapped as InspectVariableItem
 * objects and inserted into FinalInspectString. ExampleInspectString mirrors that text with each
 * variable replaced by its example. The constructor reads the columns first, so VariableItems
 * exists before the format string triggers the example. If loading the provider, connecting or
 * reading fails, DatabasePresent is false and VariableItems stays null, which turns off example
 * updates. _itemList keeps every column, and VariableItems is a filtered copy rebuilt when
 * visibility flips.
 */
using RendaBex.Model;
using System;
using System.Collections.Generic;
using System.Data;
using DataColumn = System.Data.DataColumn;
using DataTable = System.Data.DataTable;

using System.Xml.Serialization;
using System.IO;
using System.Linq;
using RendaBex.Properties;
using System.Windows;
using System.Collections.ObjectModel;
using System.Reflection;

namespace RendaBex.ViewModel
{
    public class InspectStringBuilderViewModel : CommonBase
    {
        #region User-bound Fields
        string _finalInspectString;
        /// <summary>
        /// Each set rebuilds the example, so every edit refreshes the preview, including inserts
        /// made by AddVariableToString. Blank text makes UpdateExampleString return early, so the
        /// preview keeps its previous value.
        /// </summary>
        public string FinalInspectString
        {
            get { return _finalInspectString; }
            set
            {
                _finalInspectString = value;
                OnPropertyChanged("FinalInspectString");
                UpdateExampleString();
            }
        }

        string _exampleInspectString;
        public string ExampleInspectString
        {
            get { return _exampleInspectString; }
            set
            {
                _exampleInspectString = value;
                OnPropertyChanged("ExampleInspectString");
            }
        }

        string _passString;
        public string PassString
        {
            get => _passString;
            set
            {
                _passString = value;
                OnPropertyChanged("PassString");
            }
        }

        string _warningString;
        public string WarningString
        {
            get => _warningString;
            set
            {
                _warningString = value;
                OnPropertyChanged("WarningString");
            }
        }

        string _failString;
        public string FailString
        {
            get => _failString;
            set
            {
                _failString = value;
                OnPropertyChanged("FailString");
            }
        }

        string _nullString;
        public string NullString
        {
            get => _nullString;
            set
            {
                _nullString = value;
                OnPropertyChanged("NullString");
            }
        }

        bool _canshowAll = false;
        /// <summary>
        /// Each assignment runs FlipShowAll whatever value is assigned, so assigning true twice
        /// flips visibility twice. The change notification is raised under the name ShowAll.
        /// </summary>
        public bool CanShowAll
        {
            get => _canshowAll;
            set
            {
                _canshowAll = value;
                OnPropertyChanged("ShowAll");
                FlipShowAll();
            }
                
        }

        #endregion
        #region Non-User Fields
        bool _databasePresent;
        public bool DatabasePresent
        {
            get => _databasePresent;
            set
            {
                _databasePresent = value;
                OnPropertyChanged("DatabasePresent");
            }
        }

        /// <summary>
        /// This holds the items of _itemList whose IsViewed is set, and it stays null until
        /// ParseNames runs. It is replaced with a new collection rather than edited in place, so
        /// bindings receive a new instance after each flip.
        /// </summary>
        ObservableCollection<InspectVariableItem> _variableItems;
        public ObservableCollection<InspectVariableItem> VariableItems
        {
            get => _variableItems;
            set
            {
                _variableItems = value;
                OnPropertyChanged("VariableItems");
            }
        }

        InspectVariableItem _selectedVariable;
        public InspectVariableItem SelectedVariable
        {
            get => _selectedVariable;
            set
            {
                _selectedVariable = value;
                OnPropertyChanged("SelectedVariable");
            }
        }

        /// <summary>
        /// Every column read from the database is kept here, whether viewed or not. ParseNames only
        /// appends, so each further GeneratePlaceholders call adds another copy of every column.
        /// </summary>
        private List<InspectVariableItem> _itemList = new List<InspectVariableItem>();

        #endregion

        #region Constructor
        public InspectStringBuilderViewModel(string inspectFormatString, string passString, string warningString, string failString, string nullString)
        {
            // The columns must be read before FinalInspectString is set, because that setter
            // builds the example and UpdateExampleString returns early while VariableItems is
            // null.
            GeneratePlaceholders();

            PassString = passString;
            WarningString = warningString;
            FailString = failString;
            NullString = nullString;

            // A blank format starts FinalInspectString as an empty string, so AddVariableToString
            // can always call Insert on it.
            if (!string.IsNullOrWhiteSpace(inspectFormatString))
            {
                FinalInspectString = inspectFormatString;
                UpdateExampleString();
            }
            else
            {
                // A null format becomes an empty string. With no text, the setter's
                // UpdateExampleString returns early and ExampleInspectString stays null.
                FinalInspectString = inspectFormatString ?? string.Empty;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Add a variable to the user-edited inspection string
        /// </summary>
        /// <param name="item">Variable item</param>
        /// <param name="index">Index to insert at</param>
        public void AddVariableToString(InspectVariableItem item, int index)
        {
            // index must lie between 0 and the current length, otherwise String.Insert throws
            // ArgumentOutOfRangeException. For example, index 0 on "ABC" puts the variable's text
            // before A.
            FinalInspectString = FinalInspectString.Insert(index, item.ToString());
        }

        /// <summary>
        /// Get a string with example variables.
        /// </summary>
        /// <param name="NewText">Use this if querying a string that hasn't yet been set to FinalInspectString (e.g. in a KeyHandler with only KeyEventArgs) </param>
        public void UpdateExampleString(string NewText = "")
        {
            //Only update if we have variables
            if (string.IsNullOrWhiteSpace(FinalInspectString)) return;
            // Without database columns there is nothing to substitute, so the preview is left as
            // it was.
            if (VariableItems == null) return;

            string currentString = "";
            if (string.IsNullOrWhiteSpace(NewText))
            {
                currentString = FinalInspectString;
            }
            else
            {
                // Non-blank NewText is used instead of FinalInspectString but is not stored, so
                // only ExampleInspectString changes.
                currentString = NewText;
            }

            //Replace all variables with examples
            foreach(InspectVariableItem variable in VariableItems)
            {
                // The variable stands in the string as AddVariableToString inserted it.
                if(currentString.Contains(variable.ToString()))
                {
                    // Replace swaps every occurrence, so a variable used twice shows its example
                    // twice. Only items in VariableItems are substituted, so hidden items in
                    // _itemList stay as raw text. An example containing another variable's text
                    // can be replaced again by a later item.
                    currentString = currentString.Replace(variable.ToString(), variable.Example);
                }
            }

            ExampleInspectString = currentString;
        }

        /// <summary>
        /// Generate placeholders based off the PLS Database file structure.
        /// </summary>
        public void GeneratePlaceholders()
        {
            // Only this fixed path is tried. An empty password is passed, so GetConnectionString
            // adds no Password clause.
            string pDataPath = "C:\\Users\\Public\\Documents\\CalvoMex\\PLS\\data.mdf";
            if (Connect(pDataPath, ""))
            {
                DatabasePresent = true;
            }
            else
            {
                DatabasePresent = false;
            }
        }

        private bool Connect(string file, string password)
        {
            System.Data.Common.DbConnection connection = null;
            string connectionString = GetConnectionString(file, password);

            try
            {
                // The provider is loaded at run time by its full name, with no compile-time
                // reference. If it cannot be found, Assembly.Load throws and the catch below
                // returns false.
                Assembly asmb = Assembly.Load("System.Data.SqlServerCe, Version=4.0.0.0, Culture=neutral, PublicKeyToken=89845dcd8080cc91");

                if (asmb != null)
                {
                    // The connection string is passed to the type's constructor.
                    // Assembly.CreateInstance returns null when the type is not in the assembly,
                    // which the check below turns into false.
                    connection = (System.Data.Common.DbConnection)asmb.CreateInstance("System.Data.SqlServerCe.SqlCeConnection",
                            false, System.Reflection.BindingFlags.CreateInstance, null, new Object[] { connectionString },
                            null, null);

                    //check for invalid.    
                    if (connection == null)
                        return false;

                    // The cast relies on GetColumnNames returning a List<string>. GetColumnNames
                    // opens the connection, and Close below ends it before parsing.
                    List<string> columnNames = (List<string>)GetColumnNames(connection);

                    connection.Close();

                    // Any exception thrown before this point skips ParseNames, so VariableItems
                    // stays null and DatabasePresent becomes false.
                    ParseNames(columnNames);
                    
                    
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void ParseNames(List<string> names)
        {
            foreach(string name in names)
            {
                switch (name)
                {
                    case "LHFRAverage":
                    case "LHRRAverage":
                    case "RHRRAverage":
                    case "RHFRAverage":
                    case "TrunkAverage":
                        // Average columns are built with (true, false), Eval columns and Vin with
                        // (true, true), and every other column with (false, false). What these
                        // flags mean is decided by the InspectVariableItem constructor.
                        _itemList.Add(new InspectVariableItem(name, true, false));
                        break;
                    case "LHFREval":
                    case "LHRREval":
                    case "RHFREval":
                    case "RHRREval":
                    case "TrunkEval":
                        _itemList.Add(new InspectVariableItem(name, true, true));
                        break;
                    case "Vin":
                        _itemList.Add(new InspectVariableItem(name, true, true));
                        break;

                    default:
                        _itemList.Add(new InspectVariableItem(name, false, false));
                        break;
                }
            }

            // The first VariableItems holds only the items whose IsViewed is set once they are
            // constructed.
            VariableItems = new ObservableCollection<InspectVariableItem>(_itemList.Where(x => x.IsViewed));
        }

        public void FlipShowAll()
        {
            foreach(var item in _itemList)
            {
                // A viewed item that is not Default becomes hidden, and a hidden item becomes
                // viewed. A viewed Default item is switched off here and then switched back on by
                // the check below.
                item.IsViewed = !item.IsViewed;

                //Need to still show default items, or else confusion ensues
                if (!item.IsViewed && item.Default) item.IsViewed = true;
            }

            VariableItems = new ObservableCollection<InspectVariableItem>(_itemList.Where(x => x.IsViewed));
        }

        private void ShowAll()
        {
            VariableItems = new ObservableCollection<InspectVariableItem>(_itemList);
        }

        private IEnumerable<string> GetColumnNames(System.Data.Common.DbConnection connection)
        {

            List<string> names = new List<string>();

            connection.Open();

            System.Data.Common.DbCommand command = connection.CreateCommand();
            // The condition where 1=0 returns no rows but still gives the table's column schema.
            // The loop below therefore reads nothing, and GetSchemaTable returns one row per
            // column.
            command.CommandText = "select * from PLSMeasurements where 1=0";
            System.Data.Common.DbDataReader reader = command.ExecuteReader();
            // Advance past the first row, since we don't need it and the converted Access file fails if
            //   we don't.
            while (reader.Read())
            {
            }
            DataTable dt = reader.GetSchemaTable();
            foreach (DataRow row in dt.Rows)
                names.Add(row.Field<string>("ColumnName"));

            return names;
        }
        #endregion

        #region Database Connection Methods
        private string GetConnectionString(string path, string password)
        {
            // For path C:\a.mdf with no password and a writable file, the result is "Data
            // Source=C:\a.mdf; Max Database Size=4091".
            string connectionString = "Data Source=" + path + "; Max Database Size=4091";

            if (!string.IsNullOrEmpty(password))
                connectionString += "; Password=\"" + password + "\"";

            // Read only.
            bool readOnly = false;
            try
            {
                FileInfo info = new FileInfo(path);
                // If reading the attributes throws, readOnly stays false and no read-only options
                // are added.
                readOnly = (info.Attributes & FileAttributes.ReadOnly) != 0;
            }
            catch (Exception)
            {
            }

                // force read only file to be opened in temp directory otherwise
            //    an exception is thrown
            if (readOnly)
                connectionString += "; Mode=Read Only; Temp Path=\"" + Path.GetTempPath() + "\"";

            // For a read-only file, Mode=Read Only and a Temp Path pointing at the user's temp
            // directory are appended after any Password clause.
            return connectionString;
        }
        #endregion
    }
}
