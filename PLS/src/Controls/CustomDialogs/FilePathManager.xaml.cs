/*
 * Manages the database folder paths stored as "DatabasePath=" lines in a settings file chosen by
 * the startup parameter, and shows them as editable rows. Construction reads the file into dbPaths
 * and builds the grid. Each path gets a row with a folder-exists status and a remove button, and a
 * final entry row is used for adding. Adding by Enter, "+" or Browse appends to dbPaths. SavePaths
 * then writes any paths not yet in the file, and DisplayImportPaths rebuilds every row. Removing a
 * path rewrites the file without the matching line.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using PLS.ViewModels;

namespace PLS.Controls.CustomDialogs
{
    /// <summary>
    /// Interaction logic for FilePathManager.xaml
    /// </summary>
    public partial class FilePathManager : UserControl
    {
        /// <summary>
        /// Paths currently shown. The list is filled from the settings file and extended by the add
        /// handlers.
        /// </summary>
        List<string> dbPaths = new List<string>();
        /// <summary>
        /// Scratch lists reused by SavePaths: paths already in the file, and paths still to append.
        /// </summary>
        List<string> savedPaths = new List<string>(); 
        List<string> pathsToAdd = new List<string>();
        private PLS.ViewModels.MainViewModel ViewModel;

        /// <summary>
        /// Built when the control is created from the app's startup parameter, so each startup
        /// parameter has its own settings folder. Reads throw if this file does not exist.
        /// </summary>
        string SettingsFilePath = @"C:\Users\Public\Documents\CalvoMex\" + ((App)App.Current).StartupParam + @"\Settings\Settings.Data";
        public FilePathManager(PLS.ViewModels.MainViewModel main)
        {
            InitializeComponent();

            this.ViewModel = main;

            GetImportPaths();
            DisplayImportPaths();
        }

        public void GetImportPaths()
        {
            // Any line containing "DatabasePath" counts, and the text after the last '=' is the
            // path. For example, "DatabasePath=D:\Data" yields "D:\Data". Existing entries in
            // dbPaths are kept, so a second call adds duplicates.
            string[] readText = File.ReadAllLines(SettingsFilePath);
            foreach(var line in readText)
            {
                if (line.Contains("DatabasePath"))
                {
                    dbPaths.Add(line.Split('=').Last());
                }

            }
        }
        public void DisplayImportPaths()
        {

            // Clearing rows and children first makes each call rebuild the whole grid from dbPaths
            // instead of appending to it.
            this.gridPaths.RowDefinitions.Clear();
            this.gridPaths.Children.Clear();


            foreach (var item in dbPaths)
            {
                // Checked on every rebuild, so the status shows whether the folder exists at that
                // moment.
                bool connection_stat = TestConnection(item);
                // Create a new row in the WPF grid.

                // Add new row definition.
                RowDefinition gridRow1 = new RowDefinition();
                gridRow1.Height = new GridLength(1, GridUnitType.Auto);
                this.gridPaths.RowDefinitions.Add(gridRow1);

                StackPanel _stack = AddStackPanel(item, connection_stat);
                this.gridPaths.Children.Add(_stack);
                // Putting each panel in the row just added lists the paths top to bottom in
                // dbPaths order.
                Grid.SetRow(_stack, gridPaths.RowDefinitions.Count - 1);
            }
            // Add new row definition.
            RowDefinition gridRow2 = new RowDefinition();
            // This trailing auto-height row holds the entry panel below every path row.
            gridRow2.Height = new GridLength(1, GridUnitType.Auto);
            this.gridPaths.RowDefinitions.Add(gridRow2);

            StackPanel _newstack = AddNewStackPanel();
            this.gridPaths.Children.Add(_newstack);
            Grid.SetRow(_newstack, gridPaths.RowDefinitions.Count - 1);
        }
        /// <summary>
        /// Builds one path row: the path text, a green or red status label from the existence
        /// check, and a "-" button wired to DeleteImportPaths. That handler finds the path by
        /// reading this panel's TextBox.
        /// </summary>
        public StackPanel AddStackPanel(string item, bool hasconnection)
        {

            StackPanel pnlTextControls = new StackPanel() { Orientation = System.Windows.Controls.Orientation.Horizontal, Margin = new Thickness(5, 5, 5, 5) };
            TextBox pathTextBox = new TextBox();
            pathTextBox.Width = 400;
            pathTextBox.Height = 40;
            pathTextBox.Margin = new Thickness(5, 5, 5, 5);
            // Edits to this box are never written back. Its text is read only when the remove
            // button is clicked, so deletion uses whatever the box holds at that time.
            pathTextBox.Text = item.ToString();

            Label lbl = new Label();
            lbl.Content = "ConnectionStatus :";
            lbl.Margin = new Thickness(5, 5, 5, 5);
            Label statusLabel = new Label();

            if(hasconnection)
            {
                statusLabel.Content = "DataBase Found";
                statusLabel.Foreground = System.Windows.Media.Brushes.Green;
            }
            else
            {
                statusLabel.Content = "DataBase Not Detect";
                statusLabel.Foreground = System.Windows.Media.Brushes.Red;
            }

           
            statusLabel.Margin = new Thickness(5, 5, 5, 5);

            Button btndel = new Button();
            btndel.Content = "-";
            btndel.Click += new RoutedEventHandler(DeleteImportPaths);
            btndel.Margin = new Thickness(5, 5, 5, 5);
            btndel.Width = 90;
            btndel.ToolTip = "Removes this path from databases to import";

            pnlTextControls.Children.Add(pathTextBox);
            pnlTextControls.Children.Add(lbl);
            pnlTextControls.Children.Add(statusLabel);
            pnlTextControls.Children.Add(btndel);


            return pnlTextControls;

        }
        /// <summary>
        /// Builds the entry row. Its TextBox, Browse button and "+" button all feed dbPaths, and
        /// the add handlers find the typed path through this panel's children.
        /// </summary>
        public StackPanel AddNewStackPanel()
        {
            StackPanel pnlTextControls = new StackPanel() { Orientation = System.Windows.Controls.Orientation.Horizontal, Margin = new Thickness(5, 5, 5, 5) };
            TextBox pathTextBox = new TextBox();
            pathTextBox.Width = 400;
            pathTextBox.Height = 30;
            pathTextBox.Margin = new Thickness(5, 5, 5, 5);
            pathTextBox.KeyDown += Keydown;
            Button btnbrowse = new Button();
            btnbrowse.Content = "Browse";
            btnbrowse.Margin = new Thickness(5, 5, 5, 5);
            btnbrowse.Click += new RoutedEventHandler(btnBrowseAndAdd_Click);
            Button btnadd = new Button();
            btnadd.Content = "+";
            btnadd.Margin = new Thickness(5, 5, 5, 5);
            btnadd.Click += new RoutedEventHandler(btnAddNewDatabase_Click);
            btnbrowse.ToolTip = "Adds another database path";

            pnlTextControls.Children.Add(pathTextBox);
            pnlTextControls.Children.Add(btnbrowse);
            pnlTextControls.Children.Add(btnadd);
            return pnlTextControls;
        }

        void Keydown(object sender, KeyEventArgs e)
        {

            if (e.Key == Key.Return)
            {
                // Only Return acts. TextBoxes are searched inside the entry box's parent panel,
                // and blank text is skipped. Saving and rebuilding then replace the entry row with
                // an empty one.
                foreach (TextBox txt in FindVisualChildren<TextBox>((StackPanel)((TextBox)sender).Parent))
                {
                    string path = txt.Text;
                    if (path != null && path != "")
                    {
                        this.dbPaths.Add(path);
                    }
                }

                SavePaths();
                DisplayImportPaths();
            }
        }
        public void btnBrowseAndAdd_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog Browser = new System.Windows.Forms.FolderBrowserDialog();
            Browser.Description = "Select Databse Folder To Import";
            // A cancelled dialog or a blank selection adds nothing, but the file is still saved
            // and the grid rebuilt.
            if (Browser.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (!string.IsNullOrWhiteSpace(Browser.SelectedPath))
                {
                    this.dbPaths.Add(Browser.SelectedPath);
                }
            }
            SavePaths();
            DisplayImportPaths();
        }

        public void btnAddNewDatabase_Click(object sender, RoutedEventArgs e)
        {
            // Works like the Enter key: non-empty text in the entry row's TextBox is added, then
            // saved and redrawn.
            foreach (TextBox txt in FindVisualChildren<TextBox>((StackPanel)((Button)sender).Parent))
            {
                string path = txt.Text;
                if (path != null && path != "")
                {
                    this.dbPaths.Add(path);
                }
            }

            SavePaths();
            DisplayImportPaths();


        }

        public void DeleteImportPaths(object sender, RoutedEventArgs e)
        {
            // The clicked button's panel holds the path box. The last non-empty TextBox text is
            // used, and if every box is empty the empty string is used.
            StackPanel item = (StackPanel)((Button)sender).Parent;
            string pathchosentodelete = "";
            foreach (TextBox txt in FindVisualChildren<TextBox>(item))
            {
                string path = txt.Text;
                if (path != null && path != "")
                {
                    pathchosentodelete = path;
                }
            }
            string tempFile = System.IO.Path.GetTempFileName();
            // Only lines exactly equal to "DatabasePath=" plus the path are dropped, so
            // "DatabasePath= D:\Data" with a space stays. Blank lines are dropped as well.
            var linesToKeep = File.ReadLines(SettingsFilePath).Where(x=>x!= "DatabasePath=" + pathchosentodelete && !string.IsNullOrWhiteSpace(x));


            // File.ReadLines streams from the settings file lazily, so the kept lines go to a temp
            // file first. The original is replaced only after reading ends.
            File.WriteAllLines(tempFile, linesToKeep);

            File.Delete(SettingsFilePath);
            File.Move(tempFile, SettingsFilePath);
            RemoveEmptyLines();
            // List.Remove drops only the first matching entry.
            this.dbPaths.Remove(pathchosentodelete);
            DisplayImportPaths();

        }

       

        /// <summary>
        /// Returns true only when the path is an existing directory. Directory.Exists returns false
        /// rather than throwing for null, empty or malformed input.
        /// </summary>
        public bool TestConnection(string path)
        {
            if (Directory.Exists(path))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        public void SavePaths()
        {
            savedPaths.Clear();
            pathsToAdd.Clear();

            // Saved paths are read the same way as in GetImportPaths, so a path counts as saved if
            // any DatabasePath line has it after the last '='.
            string[] readText = File.ReadAllLines(SettingsFilePath);
            foreach(var line in readText)
            {
                if(line.Contains("DatabasePath"))
                {
                    savedPaths.Add(line.Split('=').Last());
                }
               
            }
            foreach( var path in dbPaths)
            {

                // Only paths missing from the file are appended. Each append starts with a newline
                // so it never joins an unterminated last line. RemoveEmptyLines then removes any
                // blank lines this leaves.
                if (!savedPaths.Contains(path))
                {
                    pathsToAdd.Add(path);
                }
            }
            foreach (var path in pathsToAdd)
            {
                File.AppendAllText(SettingsFilePath, Environment.NewLine + "DatabasePath=" + path);
                if (!dbPaths.Contains(path))
                {
                    dbPaths.Add(path);
                }
            }
            
                RemoveEmptyLines();
            
        }

        /// <summary>
        /// Saves before closing the hosting window, so any paths in dbPaths not yet in the file are
        /// written out.
        /// </summary>
        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            SavePaths();
            Window.GetWindow(this).Close();

        }
        /// <summary>
        /// Rewrites the settings file keeping only lines that contain non-whitespace text.
        /// </summary>
        public void RemoveEmptyLines()
        {
            var lines = from l in File.ReadAllLines(SettingsFilePath)
                        where !string.IsNullOrWhiteSpace(l)
                        select l;

            File.WriteAllLines(SettingsFilePath, lines);
        }
        /// <summary>
        /// Walks the visual tree depth-first, yielding each matching child before searching inside
        /// it. It sees only children already in the visual tree, and a null root yields nothing.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T)
                    {
                        yield return (T)child;
                    }

                    foreach (T childOfChild in FindVisualChildren<T>(child))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }
    }

}
