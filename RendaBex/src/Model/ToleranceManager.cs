using ClosedXML.Excel;
using RendaBex.Core.Tolerance;
using System;
using System.ComponentModel;
using System.IO;

namespace RendaBex.Model
{
    /// <summary>
    /// Holds the tolerance workbook (PLS\spec.xlsx, one sheet per car model) that the tolerance
    /// tab edits, and writes it back.
    /// </summary>
    public class ToleranceManager : INotifyPropertyChanged
    {
        public string ToleranceDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + @"\CalvoMex\PLS\spec.xlsx";

        private WorkBook selectedworkbook;

        /// <summary>
        /// Before the first profile is loaded there may be no spec yet; the workbook then starts
        /// without car models.
        /// </summary>
        public ToleranceManager()
        {
            SelectedWorkbook = new WorkBook(File.Exists(ToleranceDataPath));
        }

        public WorkBook SelectedWorkbook
        {
            get { return selectedworkbook; }
            set { selectedworkbook = value; OnPropertyChanged("SelectedWorkbook"); }
        }

        public bool ReReadWorkBook()
        {
            try
            {
                SelectedWorkbook = new WorkBook(true);
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Writes every car model into its sheet of the spec; a new spec starts with the ReadMe
        /// sheet, which WorkBook skips and counts.
        /// </summary>
        public bool Save()
        {
            string path = SelectedWorkbook.ToleranceDataPath;
            try
            {
                bool existing = File.Exists(path);
                using (XLWorkbook workbook = existing ? new XLWorkbook(path) : new XLWorkbook())
                {
                    if (!existing)
                    {
                        workbook.AddWorksheet("ReadMe").Cell(1, 1).SetValue(SelectedWorkbook.ReadMeText);
                    }
                    foreach (CarModelSheet carmodel in SelectedWorkbook.CarModelList)
                    {
                        carmodel.Save(workbook);
                    }
                    workbook.SaveAs(path);
                }
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                return false;
            }
        }

        public void AddnewCarToWorkBook(bool isSpeed, string tabName, string carName)
        {
            SelectedWorkbook.AddNewCar(isSpeed, tabName, carName);
        }

        /// <summary>
        /// Gives every other door of the selected model the tolerance sets of
        /// <paramref name="location"/>.
        /// </summary>
        public void LinkAllDoorsToLoc(string location)
        {
            CarModelSheet carmodel = SelectedWorkbook.SelectedCarModel;
            foreach (string door in CarModelSheet.Doors)
            {
                if (door != location)
                {
                    carmodel.DoorSet(door).Clear();
                    carmodel.CopyToFrom(door, location);
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
