using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media;
using System.Windows.Media.Animation;
using DevExpress.Xpf.Core;
using RendaBex.Core.Profile;
using Application = System.Windows.Application;
using UserControl = System.Windows.Controls.UserControl;

namespace RendaBex.Views
{
    /// <summary>
    /// Interaction logic for ProfilesTab.xaml: the profiles of the ViewModel's ProfileManager
    /// (a folder and zip each under PLS\Profiles), created, loaded, deleted, imported and
    /// exported.
    /// </summary>
    public partial class ProfilesTab : UserControl
    {
        /// <summary>
        /// The characters Windows refuses in a file name, which no name given in the wizard may
        /// hold.
        /// </summary>
        public IEnumerable<string> illegalCharList = new List<string> { "\\", "/", ":", "*", "?", "<", ">", "|" };

        /// <summary>
        /// Set once the user has loaded a profile from this tab.
        /// </summary>
        public bool UserLoaded = false;

        /// <summary>
        /// Resolved when the control is built, inside the main window's InitializeComponent.
        /// </summary>
        MainWizardWindow parentWindow = Application.Current.MainWindow as MainWizardWindow;

        private ViewModel.ViewModel TheViewModel;

        public ProfilesTab()
        {
            InitializeComponent();
            TheViewModel = DataContext as ViewModel.ViewModel;
        }

        /// <summary>
        /// Saves the current files into the loaded profile. A default profile, or none, is not
        /// overwritten: the changes stay marked until a new profile takes them.
        /// </summary>
        public void SaveProfile()
        {
            string current = TheViewModel.ProfMan.CurrentLoadedProfile;
            if (ProfileManager.DefaultProfileNames.Contains(current) || !TheViewModel.ProfMan.AvailableProfiles.Contains(current))
            {
                TheViewModel.ProfileIsModified = true;
                SetPopup(parentWindow.WarningColor, "Settings saved; create a new profile to keep them in a profile");
            }
            else if (TheViewModel.OverwriteCurrentProfile())
            {
                SetPopup(parentWindow.PositiveColor, "Profile successfully saved");
            }
            parentWindow.UpdateWindowTitle();
        }

        public void SetPopup(SolidColorBrush color, string content)
        {
            lblPopUp.Content = content;
            lblPopUp.Foreground = color;
            (Resources["sbHideAnimation"] as Storyboard).Begin(lblPopUp);
            Console.WriteLine(content);
        }

        /// <summary>
        /// AvailableProfiles is a plain list: the view is refreshed after each change to it.
        /// </summary>
        private void RefreshProfiles()
        {
            lstProfiles.Items.Refresh();
            parentWindow.UpdateWindowTitle();
        }

        private void lstProfiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TheViewModel.UpdateProfile();
        }

        private void btnCreateProfile_Click(object sender, RoutedEventArgs e)
        {
            if (TheViewModel.CreateNewProfile())
            {
                RefreshProfiles();
                SetPopup(parentWindow.PositiveColor, "Profile " + TheViewModel.ProfMan.CurrentLoadedProfile + " created");
            }
        }

        private void btnLoadProfile_Click(object sender, RoutedEventArgs e)
        {
            if (TheViewModel.LoadProfile())
            {
                UserLoaded = true;
                SetPopup(parentWindow.PositiveColor, "Profile " + TheViewModel.ProfMan.CurrentLoadedProfile + " loaded");
            }
            else
            {
                SetPopup(parentWindow.ErrorColor, "Could not load profile " + TheViewModel.ProfMan.SelectedProfileName);
            }
            parentWindow.UpdateWindowTitle();
        }

        private void btnDeleteProfile_Click(object sender, RoutedEventArgs e)
        {
            string name = TheViewModel.ProfMan.SelectedProfileName;
            if (DXMessageBox.Show("Delete profile " + name + "?", "Delete", MessageBoxButton.YesNo) != MessageBoxResult.Yes)
            {
                return;
            }
            if (TheViewModel.DeleteSelectedProfile())
            {
                RefreshProfiles();
                SetPopup(parentWindow.PositiveColor, "Profile " + name + " deleted");
            }
            else
            {
                SetPopup(parentWindow.ErrorColor, "Could not delete profile " + name);
            }
        }

        /// <summary>
        /// A profile zip becomes a profile named after the file.
        /// </summary>
        private void btnImportProfile_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog { Title = "Select Profile To Import", Filter = "Profiles (*.zip)|*.zip" };
            if (dialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            if (TheViewModel.ImportProfile(dialog.FileName))
            {
                RefreshProfiles();
                SetPopup(parentWindow.PositiveColor, "Profile " + TheViewModel.ProfMan.SelectedProfileName + " imported");
            }
            else
            {
                SetPopup(parentWindow.ErrorColor, "Could not import " + dialog.FileName);
            }
        }

        /// <summary>
        /// The files chosen from a profile zip replace the current ones (FileSelector).
        /// </summary>
        private void btnImportFiles_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog { Title = "Select Profile To Import Files From", Filter = "Profiles (*.zip)|*.zip" };
            if (dialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            if (TheViewModel.ImportFilesToProfile(dialog.FileName))
            {
                SetPopup(parentWindow.PositiveColor, "Files imported from " + dialog.FileName);
            }
            parentWindow.UpdateWindowTitle();
        }

        private void btnExportProfile_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog dialog = new SaveFileDialog { Title = "Export Profile", Filter = "Profiles (*.zip)|*.zip", FileName = TheViewModel.ProfMan.SelectedProfileName + ".zip" };
            if (dialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            if (TheViewModel.ExportProfile(dialog.FileName))
            {
                SetPopup(parentWindow.PositiveColor, "Profile exported to " + dialog.FileName);
            }
            else
            {
                SetPopup(parentWindow.ErrorColor, "Could not export the profile to " + dialog.FileName);
            }
        }
    }
}
