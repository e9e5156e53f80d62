/*
 * Previews a semicolon-separated text block for the car model selected in the view model's
 * workbook, or a centred placeholder when there is none. The constructor shows the placeholder.
 * cmbModels_Changed rebuilds the whole text from the selected model and the process, inspection
 * plan and group settings each time it runs. OK only closes the window.
 */
using System;
using System.Windows;

namespace RendaBex.Core.Interface.UserControls
{
    /// <summary>
    /// Interaction logic for ExampleQDAWindow.xaml
    /// </summary>
    public partial class ExampleQDAWindow : DevExpress.Xpf.Core.DXWindow
    {
        private ViewModel.ViewModel TheViewModel;

        public ExampleQDAWindow()
        {
            InitializeComponent();


            // The cast gives null when the DataContext is not a ViewModel, and the change handler
            // then shows the placeholder.
            TheViewModel = this.DataContext as ViewModel.ViewModel;
            txtQDA.Text = "~ Select Model ~";
            txtQDA.HorizontalAlignment = HorizontalAlignment.Center;
            // Index -1 means no model is chosen, matching the placeholder text set just above.
            cmbModels.SelectedIndex = -1;
        }

        public void cmbModels_Changed(object sender, RoutedEventArgs e)
        {
            if (TheViewModel != null)
            {
                // The model is read from the view model's selected workbook, not from the combo
                // box passed as sender.
                Core.Tolerance.CarModelSheet selected = TheViewModel.TolManager.SelectedWorkbook.SelectedQDACarModel;
                if (selected!= null)
                {
                    var carmodels = new System.Collections.Generic.List<string>() { };
                    var OrderNumberString = "Order;" + selected.Custom1;
                    var PartNumberString = "Part;" + selected.Custom2;
                    var ProcessString = "Process;" + TheViewModel.SettingManager.Setting.ProcessText + " " + selected.Custom2;
                    var InspectionplanString = "InspectionPlan;" + TheViewModel.SettingManager.Setting.InspectionPlan;
                    var VinNumberString = "VIN;" + selected.VinMask;
                    var GroupString = "Group;" + TheViewModel.SettingManager.Setting.Group;
                    // The chassis value is the last five characters of VinMask. Math.Max keeps the
                    // Substring start from going negative: a 17-character mask starts at 12, and a
                    // 3-character mask starts at 0, giving the whole mask.
                    var ChassisNumberString = "Chassis;" + selected.VinMask.Substring(Math.Max(0, selected.VinMask.Length - 5));
                    // In .NET format strings, "/" here and ":" in the time format are replaced by
                    // the current culture's separators.
                    var DateString = "Date;" + DateTime.Now.ToString("dd/MM/yyyy");
                    var TimeString = "Time;" + DateTime.Now.ToString("HH:mm:ss");
                    var CharacteristicString = "Characteristic;LSL;Nom;USL;Value";
                    // The six characteristic rows are fixed and always carry NULL in every column,
                    // whatever model is selected.
                    var freString = "FRRH_Door;NULL;NULL;NULL;NULL";
                    var fleString = "FRLH_Door;NULL;NULL;NULL;NULL";
                    var rleString = "RRLH_Door;NULL;NULL;NULL;NULL";
                    var rreString = "RRRH_Door;NULL;NULL;NULL;NULL";
                    var hoodString = "Hood;NULL;NULL;NULL;NULL";
                    var trunkString = "TRUNK_LID;NULL;NULL;NULL;NULL";

                    // Multi-line content is left-aligned, while the placeholder is centred.
                    txtQDA.HorizontalAlignment = HorizontalAlignment.Left;
                    txtQDA.Text = OrderNumberString + Environment.NewLine
                                + PartNumberString + Environment.NewLine
                                + ProcessString + Environment.NewLine
                                + InspectionplanString + Environment.NewLine
                                + VinNumberString + Environment.NewLine
                                + GroupString + Environment.NewLine
                                + ChassisNumberString + Environment.NewLine
                                + DateString + Environment.NewLine
                                + TimeString + Environment.NewLine
                                + CharacteristicString + Environment.NewLine
                                + freString + Environment.NewLine
                                + fleString + Environment.NewLine
                                + rleString + Environment.NewLine
                                + rreString + Environment.NewLine
                                + hoodString + Environment.NewLine
                                + trunkString;
                }
                else
                {
                    // When no model is selected, the placeholder and its centring are restored.
                    if (txtQDA != null)
                    {
                        txtQDA.HorizontalAlignment = HorizontalAlignment.Center;
                        txtQDA.Text = "~ Select Model ~";
                    }
                }
            }
            else
            {
                if (txtQDA != null)
                {
                    txtQDA.HorizontalAlignment = HorizontalAlignment.Center;
                    txtQDA.Text = "~ Select Model ~";
                }
            }
        }
        /// <summary>
        /// Nothing is saved here.
        /// </summary>
        private void btnOK_Clicked(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
