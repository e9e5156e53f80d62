/*
 * Dialog that suggests a name for a new profile and creates it from the current one through the
 * view model's CreateProfileFromCurrent. The constructor fills and selects the suggestion; Create,
 * or Return in the text box, validates the typed name first. Cancel and both create outcomes set a
 * public flag before Close, so the result stays readable afterwards.
 */
using System.Windows;
using RendaBex.Core.Profile;
using RendaBex.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RendaBex.Core.Interface.UserControls
{
    /// <summary>
    /// Interaction logic for ProfileNamerWindow.xaml
    /// </summary>
    public partial class ProfileNamerWindow : DevExpress.Xpf.Core.DXWindow
    {
        private ViewModel.ViewModel TheViewModel;
        public ProfileNamerWindow()
        {
            InitializeComponent();
            TheViewModel = DataContext as ViewModel.ViewModel;
            // Runs after InitializeComponent, which creates the txtProfileName box this call
            // fills.
            GenerateProfileName();
            txtProfileName.SelectAll();
            txtProfileName.Focus();
        }
        public string newprofilename = "";
        /// <summary>
        /// Strips one trailing digit from the current name to form a base, then appends one more
        /// than the highest last digit among available profiles that are the base plus one
        /// character, or 1 if none match.
        /// </summary>
        private void GenerateProfileName() //generate a template name based on what the current profile is
        {
            if(TheViewModel.ProfMan.CurrentLoadedProfile != null && TheViewModel.ProfMan.CurrentLoadedProfile != "")
            {
                char last = TheViewModel.ProfMan.CurrentLoadedProfile[TheViewModel.ProfMan.CurrentLoadedProfile.Length - 1];
                string newprofbaseName = TheViewModel.ProfMan.CurrentLoadedProfile;
                if (Char.IsDigit(last))
                {
                    newprofbaseName = newprofbaseName.Remove(newprofbaseName.Length - 1);
                }
                // For example, current "Line3" with "Line1" and "Line3" available gives base
                // "Line", digits 1 and 3, and the result "Line4".
                List<int> endDigits = new List<int>();
                foreach(string p in TheViewModel.ProfMan.AvailableProfiles)
                {
                    if(p.Remove(p.Length-1) == newprofbaseName)
                    {
                        endDigits.Add((int)Char.GetNumericValue(p[p.Length - 1]));
                    }
                }
                int newdigit;
                if (endDigits.Count == 0)
                    newdigit = 1; 
                else
                    newdigit = endDigits.Max() + 1;
                newprofilename = newprofbaseName + newdigit.ToString();
            }
            else
            {
                newprofilename = "Profile1";
            }
            txtProfileName.Text = newprofilename;

        }

       
        public bool SuccessfullyCreated = false;
        public bool UserCancelled = false;
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            UserCancelled = true;
            Close();
        }

       

        bool lastcharisspace = false;
       

        private void btnCreate_Click(object sender, RoutedEventArgs e)
        {
            string newname = txtProfileName.Text;

            
            //don't allow certain profile names
            if(ProfileManager.DefaultProfileNames.Select(pn => pn.ToLower()).Contains(newname.TrimEnd(' ').ToLower()))
            {
                // The check ignores case and trailing spaces; refusing returns without closing, so
                // the user can edit the name.
                DevExpress.Xpf.Core.DXMessageBox.Show(newname + " is a protected profile name");
                return;
            }

            //don't allow empty spaces on the end of a profile
            while(newname.EndsWith(" "))
            {
                // Only spaces are stripped; leading spaces stay.
                newname = newname.Substring(0, newname.Length - 1);
            }

            //create the profile
            bool profilecreated = TheViewModel.CreateProfileFromCurrent(newname);

            if (profilecreated)
            {
                SuccessfullyCreated = true;
                Close();
            }
            else
            {
                // A failed create still closes the window, leaving SuccessfullyCreated false.
                DevExpress.Xpf.Core.DXMessageBox.Show("Could Not Save The File Properly");
                SuccessfullyCreated = false;
                Close();
            }
        }

        private void txtProfileName_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if(e.Key == System.Windows.Input.Key.Return)
            {
                // Return runs the same validation and creation as the Create button.
                btnCreate_Click(this, new RoutedEventArgs());
            }
        }
    }
}
