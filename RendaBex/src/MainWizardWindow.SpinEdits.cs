/*
 * Event handlers for the wizard window's spin editors and step buttons, pushing edits into
 * TheViewModel. The LostFocus handlers copy a control's Text into a view-model property: car model
 * radii, grid row and column counts, and the placement of the selected control or graph. Click
 * handlers step values by one, either by rewriting the speed-angle text or by routing on the
 * button's Name to view-model Change methods with +1 or -1. Each handler walks a chain such as
 * TolManager.SelectedWorkbook.SelectedCarModel, so every link must be non-null when the event
 * fires or a NullReferenceException is thrown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Core;

namespace RendaBex
{
    /// <summary>
    /// Interaction logic for MainWizardWindow.xaml
    /// </summary>
    public partial class MainWizardWindow : DXWindow
    {
        #region Wizard Pages

        #region Wizard Pages - Step Page

        /// <summary>
        /// Passes the editor's Text as is, with no parsing or range check here, so any conversion
        /// or validation happens behind the property setter; the other three radius handlers work
        /// the same way.
        /// </summary>
        public void OnRFRadiusSpin_LostFocus(object sender, RoutedEventArgs e)
        {
            TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.RFRadius = rfRadiusnew.Text;
        }

        public void OnRRRadiusSpin_LostFocus(object sender, RoutedEventArgs e)
        {
            TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.RRRadius = rrRadiusnew.Text;
        }

        public void OnTrunkRadiusSpin_LostFocus(object sender, RoutedEventArgs e)
        {
            TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.TKRadius = TKRadiusnew.Text;
        }
        public void OnHoodRadiusSpin_LostFocus(object sender, RoutedEventArgs e)
        {
            TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.HDRadius = HDRadiusnew.Text;
        }
        #endregion

        #region Wizard Pages - Camera Setup Page

        /// <summary>
        /// Handler names do not always match the controls they read: txtchartrow_LostFocus reads
        /// txtchartGridRow2, while txtgraphrow_LostFocus reads txtchartrow. Check the XAML wiring
        /// before renaming either side.
        /// </summary>
        public void gridrowspin_LostFocus(object sender, RoutedEventArgs e)
        {
            TheViewModel.IntManager.RowCount = txtGridRow2.Text;
        }
        public void gridcolspin_LostFocus(object sender, RoutedEventArgs e)
        {
            TheViewModel.IntManager.ColCount = txtGridCol2.Text;
        }
        public void txtrow_LostFocus(object sender, RoutedEventArgs e)
        {
            // Writes to whichever control is currently selected, so SelectedControl must be set
            // before any of these four boxes loses focus.
            TheViewModel.IntManager.SelectedControl.Row = txtrow.Text;
        }
        public void txtrowspan_LostFocus(object sender, RoutedEventArgs e)
        {
            TheViewModel.IntManager.SelectedControl.RowSpan = txtrowspan.Text;
        }
        public void txtcolumn_LostFocus(object sender, RoutedEventArgs e)
        {
            TheViewModel.IntManager.SelectedControl.Column = txtcolumn.Text;
        }
        public void txtcolumnspan_LostFocus(object sender, RoutedEventArgs e)
        {
            TheViewModel.IntManager.SelectedControl.ColumnSpan = txtcolumnspan.Text;
        }

        public void txtchartrow_LostFocus(object sender, RoutedEventArgs e)
        {
            TheViewModel.IntManager.GraphsRowCount = txtchartGridRow2.Text;
        }
        public void txtchartcol_LostFocus(object sender, RoutedEventArgs e)
        {
            TheViewModel.IntManager.GraphsColCount = txtchartGridCol2.Text;
        }
        public void txtgraphrow_LostFocus(object sender, RoutedEventArgs e)
        {
            // The graph handlers mirror the control handlers but target SelectedGraph, which
            // likewise must be set first.
            TheViewModel.IntManager.SelectedGraph.Row = txtchartrow.Text;
        }
        public void txtgraphcol_LostFocus(object sender, RoutedEventArgs e)
        {
            TheViewModel.IntManager.SelectedGraph.Column = txtchartcolumn.Text;
        }
        public void txtgraphrowspan_LostFocus(object sender, RoutedEventArgs e)
        {
            TheViewModel.IntManager.SelectedGraph.RowSpan = txtchartrowspan.Text;
        }
        public void txtgraphcolspan_LostFocus(object sender, RoutedEventArgs e)
        {
            TheViewModel.IntManager.SelectedGraph.ColumnSpan = txtchartcolumnspan.Text;
        }

        #endregion

        #region Wizard Pages - Settings Page

        public void btnSpeedDown_Click(object sender, RoutedEventArgs e)
        {
            // Parses with the current culture and ToString formats with the same culture, so the
            // text round-trips consistently. For example, "3.5" becomes "2.5", while empty or
            // non-numeric text resets to "0" rather than stepping.
            var parsed = double.TryParse(TheViewModel.SettingManager.Setting.SelectedSpeedAngleTxt, out double i);
            if (parsed)
                i--;
            else
                i = 0;

            TheViewModel.SettingManager.Setting.SelectedSpeedAngleTxt = i.ToString();
        }

        public void btnSpeedUp_Click(object sender, RoutedEventArgs e)
        {
            // Same as btnSpeedDown_Click in the other direction: "3.5" becomes "4.5", and
            // unparsable text resets to "0".
            var parsed = double.TryParse(TheViewModel.SettingManager.Setting.SelectedSpeedAngleTxt, out double i);
            if (parsed)
                i++;
            else
                i = 0;

            TheViewModel.SettingManager.Setting.SelectedSpeedAngleTxt = i.ToString();
        }

        #endregion


        public void btnDown_Click(object sender, RoutedEventArgs e)
        {
            // The direct cast throws InvalidCastException if this handler is attached to anything
            // other than a Button, because routing depends entirely on the button's Name.
            Button b = (Button)sender;
            string s = b.Name;
            // "Angle" and "Radius" are matched case-sensitively and tested before the lower-case
            // checks, so a name containing either word never reaches the grid and detail branches.
            if (s.Contains("Angle"))
                TheViewModel.AngleTxtChanged(-1);
            else if (s.Contains("Radius"))
            {
                // The whole Name is passed on, so the view model can tell from it which radius to
                // change.
                TheViewModel.ChangeDoorRadius(s, -1);
            }
            else
            {
                // Matching is case-insensitive by substring, for example "btnMainDetWidthDown"
                // lowers to "btnmaindetwidthdown" and calls ChangeMainDetWidth(-1). No token here
                // is contained in another, so the order of tests does not change the outcome, and
                // a name matching none of them does nothing.
                if (s.ToLower().Contains("mainrowdown"))
                    TheViewModel.ChangeMainGraphRow(-1);
                else if (s.ToLower().Contains("maincoldown"))
                    TheViewModel.ChangeMainGraphCol(-1);
                else if (s.ToLower().Contains("graphsrowdown"))
                    TheViewModel.ChangeGraphGraphRow(-1);
                else if (s.ToLower().Contains("graphscoldown"))
                    TheViewModel.ChangeGraphGraphCol(-1);
                else if (s.ToLower().Contains("maindetrowdown"))
                    TheViewModel.ChangeMainDetRow(-1);
                else if (s.ToLower().Contains("maindetheightdown"))
                    TheViewModel.ChangeMainDetHeight(-1);
                else if (s.ToLower().Contains("maindetcoldown"))
                    TheViewModel.ChangeMainDetCol(-1);
                else if (s.ToLower().Contains("maindetwidthdown"))
                    TheViewModel.ChangeMainDetWidth(-1);
                else if (s.ToLower().Contains("graphsdetrowdown"))
                    TheViewModel.ChangeGraphDetRow(-1);
                else if (s.ToLower().Contains("graphsdetcoldown"))
                    TheViewModel.ChangeGraphDetCol(-1);
                else if (s.ToLower().Contains("graphsdetwidthdown"))
                    TheViewModel.ChangeGraphDetWidth(-1);
                else if (s.ToLower().Contains("graphsdetheightdown"))
                    TheViewModel.ChangeGraphDetHeight(-1);
            }
        }
        public void btnUp_Click(object sender, RoutedEventArgs e)
        {
            // Mirror of btnDown_Click with +1. Because the lower-case tokens end in "up", a button
            // wired here must carry an "...Up" name, or the click silently does nothing unless the
            // name contains "Angle" or "Radius".
            Button b = (Button)sender;
            string s = b.Name;
            if (s.Contains("Angle"))
                TheViewModel.AngleTxtChanged(1);
            else if (s.Contains("Radius"))
            {
                TheViewModel.ChangeDoorRadius(s, 1);
            }
            else
            {
                // The detail row, column, height and width tests are ordered differently from
                // btnDown_Click, which is harmless since none of the tokens overlap.
                if (s.ToLower().Contains("mainrowup"))
                    TheViewModel.ChangeMainGraphRow(1);
                else if (s.ToLower().Contains("maincolup"))
                    TheViewModel.ChangeMainGraphCol(1);
                else if (s.ToLower().Contains("graphsrowup"))
                    TheViewModel.ChangeGraphGraphRow(1);
                else if (s.ToLower().Contains("graphscolup"))
                    TheViewModel.ChangeGraphGraphCol(1);
                else if (s.ToLower().Contains("maindetrowup"))
                    TheViewModel.ChangeMainDetRow(1);
                else if (s.ToLower().Contains("maindetcolup"))
                    TheViewModel.ChangeMainDetCol(1);
                else if (s.ToLower().Contains("maindetheightup"))
                    TheViewModel.ChangeMainDetHeight(1);
                else if (s.ToLower().Contains("maindetwidthup"))
                    TheViewModel.ChangeMainDetWidth(1);
                else if (s.ToLower().Contains("graphsdetrowup"))
                    TheViewModel.ChangeGraphDetRow(1);
                else if (s.ToLower().Contains("graphsdetcolup"))
                    TheViewModel.ChangeGraphDetCol(1);
                else if (s.ToLower().Contains("graphsdetwidthup"))
                    TheViewModel.ChangeGraphDetWidth(1);
                else if (s.ToLower().Contains("graphsdetheightup"))
                    TheViewModel.ChangeGraphDetHeight(1);
            }
        }
        #endregion
    }
}
