/*
 * Dialog that picks the point from which to import: DateTime.MinValue for everything, the latest
 * stored measurement, or a date chosen in the editor. It reads existing measurements from the
 * MainViewModel held in DataContext and leaves the choice in Result when it closes.
 */
using DevExpress.Xpf.Core;
using CalvoMex.EZAnything.Utils;
using PLS.ViewModels;
using System;
using System.Linq;

namespace PLS
{
    public partial class ImportWindow : DXWindow
    {
        public DateTime Result;

        public ImportWindow()
        {
            InitializeComponent();

            // DataContext must already be a MainViewModel right after InitializeComponent, or this
            // line throws.
            if (((MainViewModel)DataContext).PLSValues.Any())
            {
                LastDate.Text = "Last measurement time in database: " + CalvoMex.EZAnything.Utils.Converter.ConvertUnixToDateTime(((MainViewModel)DataContext).PLSValues.Max(m => m.TimeStamp));
            }
            else
            {
                LastDate.Text = "No previous measurements taken";
            }
            ImportDate.DateTime = DateTime.Today;
        }

        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Each check assigns Result independently, so if more than one option were
                // checked, the later one would win.
                if ((bool)ImportFromBeginning.IsChecked)
                {
                    Result = new DateTime(1, 1, 1, 0, 0, 0);
                }

                if ((bool)ImportFromLastMeasurement.IsChecked)
                {
                    // With no stored values, Result keeps its current value, which on a first
                    // click is default(DateTime), the same as DateTime.MinValue.
                    if (((MainViewModel)DataContext).PLSValues.Any())
                    {
                        Result = ((MainViewModel)DataContext).PLSValues.Max(m => CalvoMex.EZAnything.Utils.Converter.ConvertUnixToDateTime(m.TimeStamp));
                    }
                }

                if ((bool)ImportFromDate.IsChecked)
                {
                    Result = ImportDate.DateTime;
                }
            }
            catch { }
            // Any exception above, such as a null IsChecked failing the bool cast, is swallowed,
            // and the dialog still closes with a true result.
            DialogResult = true;
            Close();
        }

        private void ImportFromDate_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            ImportDate.IsEnabled = true;
        }

        private void ImportFromLastMeasurement_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            ImportDate.IsEnabled = false;
        }

        private void ImportFromBeginning_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                ImportDate.IsEnabled = false;
            }
            catch { }
        }
    }
}
