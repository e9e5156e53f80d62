/*
 * Builds and manages the dynamic parts of the car-model wizard: per-shift tolerance rows, the
 * one-box-per-character VIN mask, the model create, rename and delete buttons, and the tolerance
 * grids. VIN edits flow from the individual text boxes under GridVinPattern into
 * SelectedCarModel.VinMask as a dash-joined string, and PopulateVinMask reverses that when a model
 * is loaded. TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel is the shared state that
 * the handlers read and write, and CarCmbBox's selected index is kept aligned with it after
 * rename, create and delete. Two generic visual-tree walkers find the controls, including the
 * ScrollViewer inside each list, whose wheel events are passed to the parent when the list cannot
 * scroll further.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Button = System.Windows.Controls.Button;
using TextBox = System.Windows.Controls.TextBox;
using RendaBex.Views;
using RendaBex.ViewModel;
using RendaBex.Core.Interface.UserControls;
using Microsoft.Win32;
using DevExpress.Xpf.Core;
using RendaBex.Model;
using System.Net.NetworkInformation;
using RendaBex.Core;

namespace RendaBex;

public partial class MainWizardWindow : DXWindow
{
    /// <summary>
    /// Builds one horizontal row for shift ShiftNo: an index label, seven labelled text boxes that
    /// all start at "0", then add and remove buttons, added in that order. Every control name
    /// carries ShiftNo so rows stay distinct; for example, ShiftNo 2 with prefix "LF" gives
    /// "LFToleranceSpreadSheet2", "txtbxLFD2" and "AddBtn2LF". The prefix goes before the number in
    /// the panel name but after it in the button names.
    /// </summary>
    private StackPanel AddStackPanel(int ShiftNo, string prefix)
    {
        StackPanel stackPanel = new StackPanel();
        stackPanel.Name = prefix + "ToleranceSpreadSheet"+ShiftNo.ToString();
        stackPanel.Orientation = Orientation.Horizontal;
        stackPanel.HorizontalAlignment = HorizontalAlignment.Stretch;
        stackPanel.VerticalAlignment = VerticalAlignment.Center;
        stackPanel.Margin = new Thickness(0,4,0,0);


        Label Label8 = new Label();
        Label8.Margin = new Thickness(10, 0, 10, 0);
        // The label is one-based for display, so shift 0 shows as 1.
        Label8.Content = ShiftNo + 1;
        Label8.HorizontalAlignment = HorizontalAlignment.Center;
        Label8.VerticalAlignment = VerticalAlignment.Center;


        StackPanel StackPanel1 = new StackPanel();
        Label Label1 = new Label();
        Label1.Margin = new Thickness(10,0,0,0);
        Label1.FontSize = 13;
        Label1.HorizontalAlignment = HorizontalAlignment.Center;
        Label1.Content = "AGE";
        TextBox txtbxAge = new TextBox();
        txtbxAge.Name = "txtbxAge"+ ShiftNo.ToString();
        txtbxAge.FontSize = 13;
        txtbxAge.VerticalContentAlignment = VerticalAlignment.Center;
        txtbxAge.HorizontalContentAlignment = HorizontalAlignment.Center;
        txtbxAge.Text = "0";
        txtbxAge.Width = 150;
        StackPanel1.Children.Add(Label1);
        StackPanel1.Children.Add(txtbxAge);



        StackPanel StackPanel2 = new StackPanel();
        Label Label2 = new Label();
        Label2.Margin = new Thickness(10,0,0,0);
        Label2.FontSize = 13;
        Label2.HorizontalAlignment = HorizontalAlignment.Center;
        Label2.Content = "Left Front";
        TextBox txtbxLFD = new TextBox();
        txtbxLFD.Name = "txtbxLFD"+ ShiftNo.ToString();
        txtbxLFD.FontSize = 13;
        txtbxLFD.HorizontalContentAlignment = HorizontalAlignment.Center;
        txtbxLFD.VerticalContentAlignment = VerticalAlignment.Center;
        txtbxLFD.Text = "0";
        txtbxLFD.Width = 150;
        StackPanel2.Children.Add(Label2);
        StackPanel2.Children.Add(txtbxLFD);

        StackPanel StackPanel3 = new StackPanel();
        Label Label3 = new Label();
        Label3.Margin = new Thickness(10,0,0,0);
        Label3.FontSize = 13;
        Label3.HorizontalAlignment = HorizontalAlignment.Center;
        Label3.Content = "Right Front";
        TextBox txtbxRFD = new TextBox();
        txtbxRFD.Name = "txtbxRFD" + ShiftNo.ToString();
        txtbxRFD.FontSize = 13;
        txtbxRFD.VerticalContentAlignment = VerticalAlignment.Center;
        txtbxRFD.HorizontalContentAlignment = HorizontalAlignment.Center;
        txtbxRFD.Text = "0";
        txtbxRFD.Width = 150;
        StackPanel3.Children.Add(Label3);
        StackPanel3.Children.Add(txtbxRFD);

        StackPanel StackPanel4 = new StackPanel();
        Label Label4 = new Label();
        Label4.Margin = new Thickness(10,0,0,0);
        Label4.FontSize = 13;
        Label4.HorizontalAlignment = HorizontalAlignment.Center;
        Label4.Content = "Left Rear";
        TextBox txtbxLRD = new TextBox();
        txtbxLRD.Name = "txtbxLRD" + ShiftNo.ToString();
        txtbxLRD.FontSize = 13;
        txtbxLRD.HorizontalContentAlignment = HorizontalAlignment.Center;
        txtbxLRD.VerticalContentAlignment = VerticalAlignment.Center;
        txtbxLRD.Text = "0";
        txtbxLRD.Width = 150;
        StackPanel4.Children.Add(Label4);
        StackPanel4.Children.Add(txtbxLRD);

        StackPanel StackPanel5 = new StackPanel();
        Label Label5 = new Label();
        Label5.Margin = new Thickness(10,0,0,0);
        Label5.FontSize = 13;
        Label5.HorizontalAlignment = HorizontalAlignment.Center;
        Label5.Content = "Right Rear";
        TextBox txtbxRRD = new TextBox();
        txtbxRRD.Name = "txtbxRRD" + ShiftNo.ToString();
        txtbxRRD.FontSize = 13;
        txtbxRRD.HorizontalContentAlignment = HorizontalAlignment.Center;
        txtbxRRD.VerticalContentAlignment = VerticalAlignment.Center;
        txtbxRRD.Text = "0";
        txtbxRRD.Width = 150;
        StackPanel5.Children.Add(Label5);
        StackPanel5.Children.Add(txtbxRRD);

        StackPanel StackPanel6 = new StackPanel();
        Label Label6 = new Label();
        Label6.Margin = new Thickness(10,0,0,0);
        Label6.FontSize = 13;
        Label6.HorizontalAlignment = HorizontalAlignment.Center;
        Label6.Content = "Trunk";
        TextBox txtbxTrunk = new TextBox();
        txtbxTrunk.Name = "txtbxTrunk" + ShiftNo.ToString();
        txtbxTrunk.FontSize = 13;
        txtbxTrunk.HorizontalContentAlignment = HorizontalAlignment.Center;
        txtbxTrunk.VerticalContentAlignment = VerticalAlignment.Center;
        txtbxTrunk.Text = "0";
        txtbxTrunk.Width = 150;
        StackPanel6.Children.Add(Label6);
        StackPanel6.Children.Add(txtbxTrunk);


        StackPanel StackPanel7 = new StackPanel();
        Label Label7 = new Label();
        Label7.Margin = new Thickness(10,0,0,0);
        Label7.FontSize = 13;
        Label7.HorizontalAlignment = HorizontalAlignment.Center;
        Label7.Content = "Hood";
        TextBox txtbxHood = new TextBox();
        txtbxHood.Name = "txtbxHood" + ShiftNo.ToString();
        txtbxHood.FontSize = 13;
        txtbxHood.HorizontalContentAlignment = HorizontalAlignment.Center;
        txtbxHood.VerticalContentAlignment = VerticalAlignment.Center;
        txtbxHood.Text = "0";
        txtbxHood.Width = 150;
        StackPanel7.Children.Add(Label7);
        StackPanel7.Children.Add(txtbxHood);

        Button btnAddShifment = new Button();
        btnAddShifment.HorizontalAlignment= HorizontalAlignment.Center;
        btnAddShifment.VerticalContentAlignment= VerticalAlignment.Center;
        btnAddShifment.Name = "AddBtn"+ShiftNo.ToString() + prefix;
        btnAddShifment.Margin = new Thickness(20, 0, 0, 0);
        btnAddShifment.Width = 25;
        btnAddShifment.Height = 25;
        btnAddShifment.Content = "+";
        btnAddShifment.FontSize = 14;
        // FindResource throws if "PlusButton" is not in scope, so the row can only be built where
        // that style resolves.
        btnAddShifment.Style = (Style)FindResource("PlusButton");
        btnAddShifment.Click += Addtable_Click;

        Button btnDelShifment = new Button();
        btnDelShifment.Name = "btnDel"+ShiftNo.ToString() + prefix;
        btnDelShifment.Margin = new Thickness(20, 0, 0, 0);
        btnDelShifment.Width = 25;
        btnDelShifment.Height = 25;
        btnDelShifment.Content = "-";
        btnDelShifment.FontSize = 14;
        btnDelShifment.Style = (Style)FindResource("DeleteButton");
        btnDelShifment.Click += DeleteShift_Click;

        // The child order here sets the on-screen column order: index, AGE, four doors, trunk,
        // hood, then the buttons.
        stackPanel.Children.Add(Label8);
        stackPanel.Children.Add(StackPanel1);
        stackPanel.Children.Add(StackPanel2);
        stackPanel.Children.Add(StackPanel3);
        stackPanel.Children.Add(StackPanel4);
        stackPanel.Children.Add(StackPanel5);
        stackPanel.Children.Add(StackPanel6);
        stackPanel.Children.Add(StackPanel7);
        stackPanel.Children.Add(btnAddShifment);
        stackPanel.Children.Add(btnDelShifment);

        return stackPanel;
    }

    /// <summary>
    /// Lazily walks the visual tree depth first. It yields each matching child before descending
    /// into it, so nested matches come after their ancestors. A null root yields nothing, and only
    /// elements already in the realized visual tree are reached.
    /// </summary>
    public static IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
    {
        if (depObj != null)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                // Matching does not stop the descent, so a T found inside another T is also
                // returned.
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
    /// <summary>
    /// The combo index is captured before the dialog so the same model stays selected after the
    /// rename updates the workbook. A cancelled dialog returns before anything changes.
    /// </summary>
    private void btnRenameModel_Click(object sender, RoutedEventArgs e)
    {
        int SelectedIndex = CarCmbBox.SelectedIndex;


        RenameSheetWindow SheetWindow = new RenameSheetWindow(TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.TabName);
        SheetWindow.ShowDialog();

        if (!SheetWindow.RenameAccepted()) return;

        TheViewModel?.TolManager?.SelectedWorkbook?.RenameSelectedCarModel(SheetWindow.NewName);
        CarCmbBox.SelectedIndex = SelectedIndex;
    }


    private void btnNewToleranceModel(object sender, RoutedEventArgs e)
    {
        NewCarModelWindow Window = new NewCarModelWindow();
        Window.ShowDialog();

        // The last index is read after the dialog closes, so it points at the newest combo entry
        // if the dialog added one.
        var lastIndex = CarCmbBox.Items.Count - 1;

        // The steps run in this order: seed a default VIN pattern, switch the tolerance view to
        // the last model, show the first tab, fill default tolerances, then settle focus.
        AddDefaultVinPattern();

        CycleCarTols(lastIndex, 0);

        ToleranceTabs.SelectedItem = ToleranceTabs.Items[0];

        AddDefaultTols();

        FocusVinPattern();

        // Resolve Door Mode For New Cars
        if (TheViewModel.SettingManager.DeviceIsSpeedPod)
            TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.SetDoorMode(false, true); // Also Set Hood To True
        else
            TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.SetDoorMode(TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.IsSpeedMode, false);
    }
    /// <summary>
    /// Moves focus through all 17 VIN boxes in turn and finally onto txtCarName, which is where
    /// focus rests when the method returns.
    /// </summary>
    public void FocusVinPattern()
    {
        txtbx1.Focus();
        txtbx2.Focus();
        txtbx3.Focus();
        txtbx4.Focus();
        txtbx5.Focus();
        txtbx6.Focus();
        txtbx7.Focus();
        txtbx8.Focus();
        txtbx9.Focus();
        txtbx10.Focus();
        txtbx11.Focus();
        txtbx12.Focus();
        txtbx13.Focus();
        txtbx14.Focus();
        txtbx15.Focus();
        txtbx16.Focus();
        txtbx17.Focus();

        txtCarName.Focus();
    }
    /// <summary>
    /// Seeds each door, hood and trunk radius from the selected radius setting unless that radius
    /// is already flagged as set. It returns early when there is no view model or no selected car
    /// model.
    /// </summary>
    private void doorradiusspinedit_load(object sender, RoutedEventArgs e)
    {
        if (TheViewModel is null) return;
        if (TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel is null) return;

        // float.Parse uses the current culture and throws on non-numeric text. The ".0#" format
        // always keeps one decimal and rounds to two, so 3 becomes "3.0" and 2.345 becomes "2.35".
        if (!TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.lfradiusset) TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.LFRadius = (float.Parse(TheViewModel.SettingManager.Setting.SelectedRadiusTxt)).ToString(".0#");
        if (!TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.lrradiusset) TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.LRRadius = (float.Parse(TheViewModel.SettingManager.Setting.SelectedRadiusTxt)).ToString();
        if (!TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.rfradiusset) TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.RFRadius = (float.Parse(TheViewModel.SettingManager.Setting.SelectedRadiusTxt)).ToString(); ;
        if (!TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.rrradiusset) TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.RRRadius = (float.Parse(TheViewModel.SettingManager.Setting.SelectedRadiusTxt)).ToString();
        if (!TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.hoodradiusset) TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.HDRadius = (float.Parse(TheViewModel.SettingManager.Setting.SelectedRadiusTxt)).ToString();
        if (!TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.trunkradiusset) TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.TKRadius = (float.Parse(TheViewModel.SettingManager.Setting.SelectedRadiusTxt)).ToString();
    }
    private void btnDeleteToleranceModel(object sender, RoutedEventArgs e)
    {
        // The model is deleted only on Yes. Afterwards, the combo is refreshed and reset to the
        // first entry, and CycleTols(0) reloads that model's tolerances.
        var result = DXMessageBox.Show("Delete selected model?", "Confirmation", MessageBoxButton.YesNo);

        if (result == MessageBoxResult.Yes)
        {
            TheViewModel.DeleteSelectedCar();
            CarCmbBox.Items.Refresh();
            CarCmbBox.SelectedIndex = 0;
            CycleTols(0);
        }

    }
    private void btnSaveToleranceModel(object sender, RoutedEventArgs e)
    {
    }
    /// <summary>
    /// A user-set box shows its VIN character in white. Otherwise the box shows its own position
    /// number in gray, taken from the digits in its name, so "txtbx12" shows "12".
    /// </summary>
    private void SetTextBox(TextBox txtbx, string vin, bool IsUserSet)
    {
        if (IsUserSet)
        {
            txtbx.Text = vin;
            txtbx.Foreground = Brushes.White;
        }
        else
        {
            var TName = txtbx.Name;
            string NumFromTxtBx = new string(TName.Where(char.IsDigit).ToArray());
            txtbx.Text = NumFromTxtBx;
            txtbx.Foreground = Brushes.Gray;
        }



    }

    //VIN mask set by user because it's typed in 
    private void vintxtentered(object sender, RoutedEventArgs e)
    {
        // Clearing the "?" or blank placeholder on entry lets the user type a character without
        // first deleting the marker.
        var txtbx = (TextBox)sender;

        if (txtbx.Text == "?" || txtbx.Text == " ")
            txtbx.Text = "";

    }
    /// <summary>
    /// On leaving a box, empty or whitespace text becomes "?", and the whole mask is then rebuilt
    /// from every box.
    /// </summary>
    private void vintxtleave(object sender, RoutedEventArgs e)
    {
        var txtbx = (TextBox)sender;
        var TName = txtbx.Name;
        // The box's position is the digits in its name, for example "txtbx7" gives "7".
        string NumberName = new string(TName.Where(char.IsDigit).ToArray());

        if (string.IsNullOrWhiteSpace(txtbx.Text))
        {
            txtbx.Text = "?";
        }

        SetUserNumber(txtbx.Text, NumberName);

    }
    private void vinkeydown(object sender, KeyEventArgs e)
    {
        // Only the Return key commits the box; other keys fall through to normal text entry.
        if (e.Key == Key.Return)
        {
            var txtbx = (TextBox)sender;
            var TName = txtbx.Name;
            string numberTextBox = new string(TName.Where(char.IsDigit).ToArray());

            if (numberTextBox != "?" && numberTextBox != "?")
            {
                SetUserNumber(txtbx.Text, numberTextBox);
            }
        }

    }
    /// <summary>
    /// Loads the selected model's VinMask into the VIN grid. An empty mask leaves the grid as it
    /// is. A dashed mask sets the character count and hands off to RecallVinChars. An undashed mask
    /// is first converted to the dashed form and the grid is rebuilt.
    /// </summary>
    private void PopulateVinMask()
    {
        var VinMask = TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.VinMask;

        if (VinMask != "")
        {
            if (VinMask.Contains('-'))
            {

                var VinArr = VinMask.Split('-').ToList();
                // A stored mask always ends with "-", so the split yields one trailing empty part.
                // For "1-?-A-", the four parts give a count of 3.
                var VinNumbers = VinArr.Count() - 1;

                txtNumberVinChars.Text = VinNumbers.ToString();
                RecallVinChars();
            }
            else
            {
                var NewVin = "";

                // Each character gets its own trailing dash, so "AB?" becomes "A-B-?-", which
                // matches the form that SetUserNumber writes.
                for (int i = 0; i < VinMask.Length; i++)
                {
                    NewVin = NewVin + VinMask[i].ToString() + "-";

                }
                ClearGridVinPattern();
                CreateExistingVinPattern(VinMask.Length, NewVin);
            }
        }
    }
    /// <summary>
    /// Rebuilds the whole mask from the screen instead of patching one position. It reads every
    /// TextBox in each StackPanel under GridVinPattern in visual-tree order. Each box's text is
    /// followed by "-", so the boxes "1", "?" and "A" give "1-?-A-".
    /// </summary>
    private void SetUserNumber(string text, string number)
    {
        string NumberPlace = "";
        foreach (var item in FindVisualChildren<StackPanel>(GridVinPattern))

        {
            foreach (var txtbx in FindVisualChildren<TextBox>(item))
            {
                NumberPlace = NumberPlace + txtbx.Text + "-";
            }

        }
        // The rebuilt string replaces the model's mask outright, so the box order in the grid
        // decides the character order.
        TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.VinMask = NumberPlace;
    }


    /// <summary>
    /// IsOnSpinEdit records whether the pointer is over a spin edit; it is set on enter and cleared
    /// on leave.
    /// </summary>
    private void MouseOnSpinEdit_Mouse(object sender, MouseEventArgs e)
    {
        IsOnSpinEdit = true;
    }

    private void MouseLeaveSpinEdit_Mouse(object sender, MouseEventArgs e)
    {
        IsOnSpinEdit = false;
    }
    private void MainDetailsSendToParentIfNoScoll_MouseWheel(object sender, MouseWheelEventArgs e) { }
    private void LSBAvailableSendToParentIfNoScoll_MouseWheel(object sender, MouseWheelEventArgs e)
    {


        // ContentVerticalOffset is in logical rows when the list scrolls by item. The wheel event
        // is passed to the parent only at the top while scrolling up, or at the bottom while
        // scrolling down, so the outer view scrolls when the list cannot.
        var sv = GetDescendantByType(LSBAvailable, typeof(ScrollViewer)) as ScrollViewer;
        // A negative Delta scrolls down. For example, with Delta -120 and the offset equal to
        // ScrollableHeight, the list is at its bottom and the wheel goes to the parent.
        var offset = sv.ContentVerticalOffset;

        if (offset >= sv.ScrollableHeight && e.Delta < 0 || offset == 0 && e.Delta > 0)
        {
            e.Handled = true;
            // A new event is raised because the original is marked handled. Its source is the
            // list, and it is raised on the list's logical parent so that ancestor scroll viewers
            // receive it.
            var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);

            eventArg.RoutedEvent = MouseWheelEvent;
            eventArg.Source = sender;
            var parent = ((Control)sender).Parent as UIElement;
            parent.RaiseEvent(eventArg);

        }

    }
    /// <summary>
    /// Applies the same top and bottom test as the list handler above, but to the chart list's own
    /// ScrollViewer.
    /// </summary>
    private void LSBavailablechartSendToParentIfNoScroll_MouseWheel(object sender, MouseWheelEventArgs e)
    {


        var sv = GetDescendantByType(LSBAvailablechart, typeof(ScrollViewer)) as ScrollViewer;
        var offset = sv.ContentVerticalOffset;

        if (offset >= sv.ScrollableHeight && e.Delta < 0 || offset == 0 && e.Delta > 0)
        {
            e.Handled = true;
            var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
            eventArg.RoutedEvent = MouseWheelEvent;
            eventArg.Source = sender;
            var parent = ((Control)sender).Parent as UIElement;
            parent.RaiseEvent(eventArg);

        }

    }
    /// <summary>
    /// Passes every wheel event that nothing has handled yet straight to the logical parent,
    /// whatever the scroll position, so this control never scrolls itself with the wheel.
    /// </summary>
    private void SendToParent_MouseWheel(object sender, MouseWheelEventArgs e)
    {
        if (e.Handled == false)
        {
            e.Handled = true;
            var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
            eventArg.RoutedEvent = MouseWheelEvent;
            eventArg.Source = sender;
            var parent = ((Control)sender).Parent as UIElement;
            parent.RaiseEvent(eventArg);
        }
    }
    /// <summary>
    /// Returns the first element, depth first, whose runtime type equals the given type exactly, so
    /// subclasses do not match. It returns null if there is none or the element is null.
    /// </summary>
    public static Visual GetDescendantByType(Visual element, Type type)
    {
        if (element == null)
        {
            return null;
        }
        if (element.GetType() == type)
        {
            return element;
        }
        Visual foundElement = null;
        if (element is FrameworkElement)
        {
            (element as FrameworkElement).ApplyTemplate();
        }
        for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
        {
            Visual visual = VisualTreeHelper.GetChild(element, i) as Visual;
            foundElement = GetDescendantByType(visual, type);
            // The search stops at the first match, so later siblings are not searched.
            if (foundElement != null)
            {
                break;
            }
        }
        return foundElement;
    }
    /// <summary>
    /// Empties all 24 tolerance grids, four each for the four doors, the hood and the trunk.
    /// </summary>
    private void ClearAllTols()
        {
            GridLFUT.Children.Clear();
            // Row definitions are cleared along with the children, so rows added later start again
            // at row 0 instead of being placed after stale empty rows.
            GridLFUT.RowDefinitions.Clear();

            GridLFLT.Children.Clear();
            GridLFLT.RowDefinitions.Clear();

            GridLFUW.Children.Clear();
            GridLFUW.RowDefinitions.Clear();

            GridLFLW.Children.Clear();
            GridLFLW.RowDefinitions.Clear();

            GridRFUT.Children.Clear();
            GridRFUT.RowDefinitions.Clear();

            GridRFLT.Children.Clear();
            GridRFLT.RowDefinitions.Clear();

            GridRFUW.Children.Clear();
            GridRFUW.RowDefinitions.Clear();

            GridRFLW.Children.Clear();
            GridRFLW.RowDefinitions.Clear();

            GridLRUT.Children.Clear();
            GridLRUT.RowDefinitions.Clear();

            GridLRLW.Children.Clear();
            GridLRLW.RowDefinitions.Clear();

            GridLRUW.Children.Clear();
            GridLRUW.RowDefinitions.Clear();

            GridLRLT.Children.Clear();
            GridLRLT.RowDefinitions.Clear();


            GridRRLT.Children.Clear();
            GridRRLT.RowDefinitions.Clear();

            GridRRLW.Children.Clear();
            GridRRLW.RowDefinitions.Clear();

            GridRRUT.Children.Clear();
            GridRRUT.RowDefinitions.Clear();

            GridRRUW.Children.Clear();
            GridRRUW.RowDefinitions.Clear();

            GridHDLT.Children.Clear();
            GridHDLT.RowDefinitions.Clear();

            GridHDLW.Children.Clear();
            GridHDLW.RowDefinitions.Clear();

            GridHDUT.Children.Clear();
            GridHDUT.RowDefinitions.Clear();

            GridHDUW.Children.Clear();
            GridHDUW.RowDefinitions.Clear();

            GridTKLT.Children.Clear();
            GridTKLT.RowDefinitions.Clear();

            GridTKLW.Children.Clear();
            GridTKLW.RowDefinitions.Clear();

            GridTKUT.Children.Clear();
            GridTKUT.RowDefinitions.Clear();

            GridTKUW.Children.Clear();
            GridTKUW.RowDefinitions.Clear();
        }
}
