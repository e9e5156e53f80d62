/*
 * Keeps the list of car model sheets read from a tolerance spreadsheet, the read-me text and the
 * current selection, raising PropertyChanged so bound views refresh. When built with existing set
 * to true, it opens the workbook at ToleranceDataPath: each worksheet not named "ReadMe" becomes a
 * CarModelSheet numbered by its 1-based sheet position, and the ReadMe sheet's first cell becomes
 * ReadMeText. If the file cannot be opened, the user is asked to close it and the load is retried.
 * If it cannot be parsed, the user may move it aside and restart the application, or exit. Adding
 * and renaming change the in-memory list, while deleting also removes the sheet from the workbook
 * file.
 */
#region Using directives

using ClosedXML.Excel;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using RendaBex.Core.Tolerance;
using RendaBex.Properties;
using System.ComponentModel;
using System.Windows.Forms;
using RendaBex.Views;
#endregion

namespace RendaBex.Core.Tolerance
{
    public class WorkBook : INotifyPropertyChanged
    {
        #region Data

        public MainViewModel MainViewModel;
        public CarModelSheet CarModel;
        private string readmetext;

        private CarModelSheet selectedqdacarmodelsheet;
        private CarModelSheet selectedCarModel;

        private List<CarModelSheet> carmodellist = new List<CarModelSheet>();


        /// <summary>
        /// Under the all-users Documents folder; every workbook read and write in this class opens
        /// this path anew.
        /// </summary>
        public string ToleranceDataPath = (Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + @"\CalvoMex\PLS\spec.xlsx");

        public string TempTolDataPath = (Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + @"\CalvoMex\PLS\TempData\Spec.xlsx");

        #endregion

        #region Properties

        /// <summary>
        /// Returns placeholder text until a value is assigned, so a view bound to it never shows
        /// null.
        /// </summary>
        public string ReadMeText
        {
            get
            {
                if (readmetext == null)
                {
                    return ("Example Read Me File");
                }

                else return (readmetext);

            }

            set
            {
                readmetext = value;
                OnPropertyChanged("ReadMeText");
            }
        }

        public List<CarModelSheet> CarModelList
        {
            get
            {
                return carmodellist;
            }

            set
            {
                carmodellist = value;
                OnPropertyChanged("CarModelList");

            }
        }

        public CarModelSheet SelectedQDACarModel
        {
            get
            {
                return selectedqdacarmodelsheet;
            }

            set
            {
                selectedqdacarmodelsheet = value;
                OnPropertyChanged("SelectedQDACarModel");
            }

        }


        public CarModelSheet SelectedCarModel
        {
            get
            {
                return selectedCarModel;
            }

            set
            {
                selectedCarModel = value;
                OnPropertyChanged("SelectedCarModel");
            }

        }


        /// <summary>
        /// Unpadded day, hour and minute of the current time, e.g. the 5th at 09:07 gives "5-9-7";
        /// the setter discards the value.
        /// </summary>
        public string dateTime
        {
            get
            {
                int day = DateTime.Now.Day;
                int hours = DateTime.Now.Hour;
                int minutes = DateTime.Now.Minute;

                return (day.ToString() + "-" + hours.ToString() + "-" + minutes.ToString());
            }
            set
            {
            }
        }


        #endregion

        #region Methods

        public WorkBook()
        {


        }

        public WorkBook(bool existing = false)
        {
            // Sets a placeholder selection first, so SelectedCarModel is not null even when
            // nothing is loaded; a successful load replaces it with the first car sheet.
            SelectedCarModel = new CarModelSheet(false, 0, "Default", "");
            if (existing)
            {
                GetCarsandReadME();
            }
            else
            {
            }
        }


        public void GetCarsandReadME()
        {
            XLWorkbook openworkbook = null;

            try
            {
                openworkbook = new XLWorkbook(ToleranceDataPath);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                // Runs at most once per failure: OK retries the whole load recursively and
                // returns, Cancel ends the process.
                while (true)
                {
                    if (DXMessageBox.Show("Please close the spreadsheet and click ok", "Close SpreadSheet", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                    {
                        GetCarsandReadME();
                        return;
                    }
                    else
                    {
                        Environment.Exit(0);
                    }
                }

            }

            try
            {
                // Counts every sheet, ReadMe included, so with ReadMe first the car sheets are
                // numbered 2, 3, … and ReadInReadMe gets ReadMe's own position.
                int x = 1;
                List<CarModelSheet> carmodellist = new List<CarModelSheet>();
                foreach (IXLWorksheet worksheet in openworkbook.Worksheets) //iterates through the worksheets in the excel file
                {
                    if (worksheet.Name == "ReadMe")
                    {
                        this.ReadInReadMe(x);
                    }
                    else
                    {
                        CarModelSheet carmodel = new CarModelSheet(true, x, worksheet.Name, "");
                        carmodellist.Add(carmodel);
                    }
                    x++;
                }
                // Assigning through the property raises the change event; First() throws when the
                // file holds only a ReadMe sheet, which lands in the catch below.
                CarModelList = carmodellist;
                SelectedCarModel = CarModelList.First();
            }
            catch (Exception)
            {
                if (DXMessageBox.Show("PLS-Wizard was unable to recognize your spreadsheet, \n\n would you like to load a default profile?", "Error", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                {
                    // Moving the file aside lets the restarted application start without it; an
                    // earlier file with that name is replaced.
                    string unreadablePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + @"\CalvoMex\PLS\Unreadablespec.xlsx";
                    File.Delete(unreadablePath);
                    File.Move(ToleranceDataPath, unreadablePath);
                    System.Windows.Forms.Application.Restart();
                }
                else
                {
                    Environment.Exit(0);
                }
            }
        }

        public void AddNewCar(bool isspeed, string tabname = "", string carname = "")
        {
            List<CarModelSheet> carmodels = new List<CarModelSheet>() { };
            // Ends as the list count plus 2, e.g. three existing models give number 5; an empty
            // list keeps 2.
            int count = 2;

            if (CarModelList.Count == 0)
            {
                count = 2;
            }
            else
            {
                foreach (CarModelSheet model in CarModelList)
                {
                    count++;
                }
            }

            var newcar = new CarModelSheet(false, count, carname, tabname);
            newcar.IsSpeedMode = isspeed;
            carmodels.Add(newcar);

            // Mutates the current list in place; the reassignment after the grouping is what
            // raises the change event.
            CarModelList.AddRange(carmodels);

            // Keeps the first model per TabName, so a new car whose tab name is already in the
            // list is dropped here, and the model kept under that tab name is selected.
            List<CarModelSheet> tempcarmodellist = CarModelList.GroupBy(x => x?.TabName).Select(y => y.FirstOrDefault()).ToList();
            CarModelList = (tempcarmodellist.Distinct()).ToList();
            SelectedCarModel = CarModelList.First(x => x?.TabName == newcar.TabName);

        }


        public void DeleteCar(string tabname = "")
        {
            if (IsLastWorkSheet())
            {
                DXMessageBox.Show("You Cannot Delete Your Last SpreadSheet");
                return;
            }

            // Opens the file separately from the list, so the sheet removal and the list removal
            // succeed or fail independently; any error while deleting or saving is ignored.
            XLWorkbook wb = new XLWorkbook(ToleranceDataPath);

            try
            {
                wb.Worksheet(selectedCarModel.ToString()).Delete();
                wb.Save();
            }
            catch { }




            // Removal is by reference, so only the exact selected instance leaves the list.
            CarModelList.Remove(SelectedCarModel);



            

        }

        public void SetAllModesToAngularForSpeedPod()
        {

            foreach (var Model in CarModelList)
            {
                Model.IsSpeedMode = true;
                // Applied to every model regardless of its current state.
                Model.SetDoorMode(false, true);
            }
        }

        public void RenameSelectedCarModel(string newName)
        {

            if (CarModelList == null)
            {
                return;
            }



            if (CarModelList.Count() == 0)
            {
                return;
            }

            // Looks the model up by the selection's TabName, so it finds the first list entry
            // sharing that name rather than requiring the same instance.
            var model = CarModelList.FirstOrDefault(x => x.TabName == SelectedCarModel.TabName);

            if (model == null) { return; }
            {

                var result = model.RenameTab(newName);

                // RenameTab reports a failed save by returning false; the list still raises its
                // change events below.
                if (result == false)
                {
                    DXMessageBox.Show("Problem saving workbook, please try again", "Error changing name", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }

            // Raised even when the rename failed, so views re-read whatever names the models now
            // hold.
            OnPropertyChanged("CarModelList");
            OnPropertyChanged("SelectedCarModel");
        }

        /// <summary>
        /// Reopens the file and counts all its sheets, ReadMe included; two or fewer, e.g. ReadMe
        /// plus one car, counts as last.
        /// </summary>
        public bool IsLastWorkSheet()
        {
            int count = 0;
            XLWorkbook tempwb = new XLWorkbook(ToleranceDataPath);

            foreach (var sheets in tempwb.Worksheets)
            {
                count++;
            }

            if (count <= 2)
            {
                return true;
            }
            else
            {
                return false;
            }

        }


        /// <summary>
        /// True only when DisplayName equals the empty string; a null DisplayName gives false.
        /// </summary>
        public bool IsSelectedNull()
        {
            if (SelectedCarModel.DisplayName == "")
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// x is the 1-based sheet position; only the rich text of cell A1 is read, and the file is
        /// opened again for this.
        /// </summary>
        public void ReadInReadMe(int x)
        {
            XLWorkbook wb = new XLWorkbook(ToleranceDataPath);
            IXLWorksheet ws = wb.Worksheet(x);
            IXLRow r = ws.Row(1);
            ReadMeText = r.Cell(1).RichText.ToString();
        }

        #endregion
        #region INotifyPropertyChanged Members

        protected void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Copying the handler to a local keeps it from becoming null between the check and the
            // call if a subscriber detaches meanwhile.
            System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;

            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Raises the PropertyChanged event
        /// </summary>
        /// <param name="propertyName">The property that changed</param>
        protected void OnPropertyChanged(string propertyName)
        {
            this.OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

       


        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
