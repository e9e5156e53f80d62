/*
 * Builds the main wizard window's control tree in code and hooks each control's events to handlers
 * defined elsewhere in the partial class. BuildLayout creates the tabs and their contents section
 * by section: profiles and settings, tolerance models, VIN pattern, doors, window and graph
 * layout, graph settings, shifts, database, admin and the main buttons. It assigns most results to
 * shared fields and keeps a few in locals. The New... helpers below pair a control's construction
 * with a fixed set of event subscriptions, so every control made by one helper gets identical
 * handlers and each handler must tell controls apart by the sender. Nothing shown here adds a
 * control to a parent or sets any property; it only creates controls and subscribes to their
 * events.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Core;
using System.Windows.Controls.Primitives;
using SpinEdit = DevExpress.Xpf.Editors.SpinEdit;
using DateEdit = DevExpress.Xpf.Editors.DateEdit;

namespace RendaBex
{
    /// <summary>
    /// Interaction logic for the main window
    /// </summary>
    public partial class MainWizardWindow : DXWindow
    {
        #region Layout
        /// <summary>
        /// Creates the window's controls and attaches their handlers
        /// </summary>
        private void BuildLayout()
        {
            // Stores the window in MainWizWindow before any handler is attached, so every handler
            // that runs later finds it already set.
            MainWizWindow = this;
            // Loaded is raised before ContentRendered, so DXWindow_Loaded runs before
            // DXWindow_Rendered; Window_Closing receives the closing event arguments, which allow
            // the close to be cancelled.
            Loaded += DXWindow_Loaded;
            ContentRendered += DXWindow_Rendered;
            Closing += Window_Closing;

            MainGrid = new Grid();
            // KeyDown is a bubbling routed event, so this grid-level handler also sees keys
            // pressed in nested controls, unless a control marks the key handled first.
            MainGrid.KeyDown += CheckForAdmin_KeyDown;
            MainTabControl = new TabControl();

            // profiles, settings and integration
            ProfTab = new TabItem();
            profilesTab = new Views.ProfilesTab();
            SettingTab = new TabItem();
            // The handler runs each time the tab item gets keyboard focus, which can happen many
            // times, not just on the first visit.
            SettingTab.GotFocus += SettingsLoaded;
            settingsTab = new Views.SettingsTab();
            IntegrationTab = new TabItem();
            integrationTab = new Views.IntegrationTab();

            // tolerance models
            TabTol = new TabItem();
            TabTol.GotFocus += TabTol_GotFocus;
            GridSplash = new Grid();
            gridModels = new Grid();
            CarCmbBox = new ComboBox();
            // Opening the drop-down happens before the user picks an entry, so
            // DropDownOpen_SaveCurrent gets a chance to act on the current model before
            // TolderanceModel_Changed reacts to the new selection.
            CarCmbBox.DropDownOpened += DropDownOpen_SaveCurrent;
            CarCmbBox.SelectionChanged += TolderanceModel_Changed;
            // Kept only in a local, so after this method the rename button is reachable only as
            // the sender of its Click handler.
            Button btnRenameModel = NewButton(btnRenameModel_Click);
            btnNewTolModel = NewButton(btnNewToleranceModel);
            btnDeleteTolModel = NewButton(btnDeleteToleranceModel);
            lbldisplaynametol = new Label();
            txtCarName = new TextBox();

            // vin pattern
            lblVinPattern = new Label();
            // From here, seventeen stack panel, number label and text box triples are created, one
            // per pattern position; every box gets the same three handlers from NewVinTextBox.
            patternStack = new StackPanel();
            txtNumberVinChars = new TextBox();
            btnSetVin = NewButton(btnSetVinChars);
            btnResetVin = NewButton(btnClearVinChars);
            gridvinpatternscroller = new ScrollViewer();
            GridVinPattern = new Grid();
            txtbxstack1 = new StackPanel();
            txtbxnum1 = new Label();
            txtbx1 = NewVinTextBox();
            txtbxstack2 = new StackPanel();
            txtbxnum2 = new Label();
            txtbx2 = NewVinTextBox();
            txtbxstack3 = new StackPanel();
            txtbxnum3 = new Label();
            txtbx3 = NewVinTextBox();
            txtbxstack4 = new StackPanel();
            txtbxnum4 = new Label();
            txtbx4 = NewVinTextBox();
            txtbxstack5 = new StackPanel();
            txtbxnum5 = new Label();
            txtbx5 = NewVinTextBox();
            txtbxstack6 = new StackPanel();
            txtbxnum6 = new Label();
            txtbx6 = NewVinTextBox();
            txtbxstack7 = new StackPanel();
            txtbxnum7 = new Label();
            txtbx7 = NewVinTextBox();
            txtbxstack8 = new StackPanel();
            txtbxnum8 = new Label();
            txtbx8 = NewVinTextBox();
            txtbxstack9 = new StackPanel();
            txtbxnum9 = new Label();
            txtbx9 = NewVinTextBox();
            txtbxstack10 = new StackPanel();
            txtbxnum10 = new Label();
            txtbx10 = NewVinTextBox();
            txtbxstack11 = new StackPanel();
            txtbxnum11 = new Label();
            txtbx11 = NewVinTextBox();
            txtbxstack12 = new StackPanel();
            txtbxnum12 = new Label();
            txtbx12 = NewVinTextBox();
            txtbxstack13 = new StackPanel();
            txtbxnum13 = new Label();
            txtbx13 = NewVinTextBox();
            txtbxstack14 = new StackPanel();
            txtbxnum14 = new Label();
            txtbx14 = NewVinTextBox();
            txtbxstack15 = new StackPanel();
            txtbxnum15 = new Label();
            txtbx15 = NewVinTextBox();
            txtbxstack16 = new StackPanel();
            txtbxnum16 = new Label();
            txtbx16 = NewVinTextBox();
            txtbxstack17 = new StackPanel();
            txtbxnum17 = new Label();
            txtbx17 = NewVinTextBox();

            // vehicle image and age
            lblVehicleImages = new Label();
            gridvehimage = new Grid();
            txtcarimagepath = new TextBox();
            btnBrowseCarImage = NewButton(btnCarImageBrowse_Click);
            btnDefaultCarImage = NewButton(btnDefaultImage_Click);
            lblUniAge = new Label();
            txtUniAge = new TextBox();
            btnSetAge = NewButton(btnSetCarAge);

            // enabled doors
            DoorsEnabledGrid = new Grid();
            lblEnabledDoors = new Label();
            // Each location check box reacts only to being unchecked; checking one raises no
            // handler attached here.
            LFCheckbox = NewLocationCheckBox();
            lblLFC = new Label();
            LRCheckbox = NewLocationCheckBox();
            lblLRC = new Label();
            RFCheckbox = NewLocationCheckBox();
            lblRFC = new Label();
            RRCheckbox = NewLocationCheckBox();
            lblRRC = new Label();
            HDCheckbox = NewLocationCheckBox();
            lblHDC = new Label();
            TKCheckbox = NewLocationCheckBox();
            lblTKC = new Label();
            lblLRW = new Label();
            lblRFW = new Label();
            lblRRW = new Label();
            lblHoodW = new Label();
            lblTrunkW = new Label();

            // door names
            DoorsNameGrid = new Grid();
            txtLFDoorName = new TextBox();
            txtRFDoorName = new TextBox();
            txtHDDoorName = new TextBox();
            txtLRDoorName = new TextBox();
            txtRRDoorName = new TextBox();
            txtTKDoorName = new TextBox();
            // Both spin editors are created directly rather than through NewSpinEdit, so no
            // LostFocus handler is attached to them.
            FrontDif = new SpinEdit();
            RearDif = new SpinEdit();

            ToleranceTabs = new DXTabControl();
            NoDoorTab = new DXTabItem();
            // The subscription goes through a UIElement reference, so it binds to UIElement's
            // IsVisibleChanged event; it fires on both show and hide, and the handler must check
            // the new value.
            UIElement noDoorElement = NoDoorTab;
            noDoorElement.IsVisibleChanged += NoDoorTab_IsVisibleChanged;

            // left front door
            LFDoorTab = new DXTabItem();
            lfdoorgrid = new Grid();
            lblLFDoorImage = new Label();
            // The door and window image buttons of all six sections share btnSetDoorImage,
            // btnSetDoorImageDefault, btnSetWindowImage and btnSetWindowImageDefault, so each
            // handler works out the section from the sender.
            LFImage = NewButton(btnSetDoorImage);
            LFDefault = NewButton(btnSetDoorImageDefault);
            lblLFWindowImage = new Label();
            LFWImage = NewButton(btnSetWindowImage);
            LFWDefault = NewButton(btnSetWindowImageDefault);
            lblCopyFromLF = new Label();
            // Every copy-from combo box is built by NewCopyFromComboBox and shares one
            // SelectionChanged handler.
            cmbCopyFromLF = NewCopyFromComboBox();
            lblRadiusLF = new Label();
            lfradiusnew = NewSpinEdit(OnLFRadiusSpin_LostFocus);
            // Of the six door radius editors made in this method, only the left front one gets a
            // Loaded handler.
            FrameworkElement lfRadiusElement = lfradiusnew;
            lfRadiusElement.Loaded += doorradiusspinedit_load;
            // Every down and up button in the window, in door sections, grid sizes and module
            // details alike, shares btnDown_Click or btnUp_Click, so the handler has to map the
            // sender to the value it adjusts.
            btnRadiusLFDown = NewButton(btnDown_Click);
            btnRadiusLFUp = NewButton(btnUp_Click);
            lblModeLF = new Label();
            LFCBox = new ComboBox();
            lblOrderLF = new Label();
            txtOrderLF = new TextBox();
            lblPartLF = new Label();
            txtPartLF = new TextBox();
            lblAISF = new Label();
            LFAisFail = new TextBox();
            lblAisP = new Label();
            LFAisPass = new TextBox();
            // The left front tolerance list view is kept in a field, while the left rear one
            // further down is a local.
            lfutlv = NewScrollForwardingListView();
            // Only the left front section wraps its four tolerance groups in Expander controls;
            // the other door sections create no expanders here.
            lbllfutlv = new Expander();
            GridLFUT = new Grid();
            stacklfut0 = new StackPanel();
            txtLFUTAge0 = new TextBox();
            // This is the only age box in the method with a GotFocus handler.
            txtLFUTAge0.GotFocus += txtFocused;
            txtLFUTTol0 = new TextBox();
            lbllfuw = new Expander();
            GridLFUW = new Grid();
            stackLFUW = new StackPanel();
            txtLFUWAge0 = new TextBox();
            txtLFUWTol0 = new TextBox();
            lbllflw = new Expander();
            GridLFLW = new Grid();
            stackLFLW = new StackPanel();
            txtLFLWAge0 = new TextBox();
            txtLFLWTol0 = new TextBox();
            lbllflt = new Expander();
            GridLFLT = new Grid();
            stackLFLT = new StackPanel();
            txtLFLTAge0 = new TextBox();
            // Unlike the other five door sections, the left front section creates no add-tolerance
            // buttons here.
            txtLFLTTol0 = new TextBox();

            // left rear door
            LRDoorTab = new DXTabItem();
            lrdoorgrid = new Grid();
            lblLRDoorImage = new Label();
            LRImage = NewButton(btnSetDoorImage);
            LRDefault = NewButton(btnSetDoorImageDefault);
            // The window image buttons of this and the following door sections are locals, so they
            // are reached afterward only through their Click handler's sender.
            Button btnLRWindowImage = NewButton(btnSetWindowImage);
            Button btnLRWindowDefault = NewButton(btnSetWindowImageDefault);
            lblCopyFromLR = new Label();
            cmbCopyFromLR = NewCopyFromComboBox();
            lblRadiusLR = new Label();
            lrRadiusnew = NewSpinEdit(OnLRRadiusSpin_LostFocus);
            btnRadiusLRDown = NewButton(btnDown_Click);
            btnRadiusLRUp = NewButton(btnUp_Click);
            lblModeLR = new Label();
            LRCBox = new ComboBox();
            lblOrderLR = new Label();
            txtOrderLR = new TextBox();
            lblPartLR = new Label();
            txtPartLR = new TextBox();
            lbllrAIS = new Label();
            LRAisFail = new TextBox();
            lbllrAisP = new Label();
            LRAisPass = new TextBox();
            // Held only in a local, so this list view is reachable after this method only through
            // the sender of its mouse wheel handler.
            ListView lrutlv = NewScrollForwardingListView();
            GridLRUT = new Grid();
            stacklrut0 = new StackPanel();
            txtLRUTAge0 = new TextBox();
            txtLRUTTol0 = new TextBox();
            // All twenty add-tolerance buttons (four groups in each of five sections) share
            // BtnAddToleranceStack_Click, so the handler must use the sender to find the group
            // whose stack it extends.
            BtnAddTolLRUT0 = NewButton(BtnAddToleranceStack_Click);
            GridLRUW = new Grid();
            stackLRUW = new StackPanel();
            txtLRUWAge0 = new TextBox();
            txtLRUWTol0 = new TextBox();
            BtnAddTolLRUW0 = NewButton(BtnAddToleranceStack_Click);
            GridLRLW = new Grid();
            stackLRLW = new StackPanel();
            txtLRLWAge0 = new TextBox();
            txtLRLWTol0 = new TextBox();
            BtnAddTolLRLW0 = NewButton(BtnAddToleranceStack_Click);
            GridLRLT = new Grid();
            stackLRLT = new StackPanel();
            txtLRLTAge0 = new TextBox();
            txtLRLTTol0 = new TextBox();
            BtnAddTolLRLT0 = NewButton(BtnAddToleranceStack_Click);

            // right front door
            RFDoorTab = new DXTabItem();
            rfdoorgrid = new Grid();
            lblRFDoorImage = new Label();
            RFImage = NewButton(btnSetDoorImage);
            RFDefault = NewButton(btnSetDoorImageDefault);
            Button btnRFWindowImage = NewButton(btnSetWindowImage);
            Button btnRFWindowDefault = NewButton(btnSetWindowImageDefault);
            lblCopyFromRF = new Label();
            cmbCopyFromRF = NewCopyFromComboBox();
            lblRadiusRF = new Label();
            rfRadiusnew = NewSpinEdit(OnRFRadiusSpin_LostFocus);
            btnRadiusRFDown = NewButton(btnDown_Click);
            btnRadiusRFUp = NewButton(btnUp_Click);
            lblModeRF = new Label();
            // This section's mode combo box is stored as RFCMode, while the other sections use
            // LFCBox, LRCBox, RRCBox, HoodBox and TrunkBox; none of them gets a handler here.
            RFCMode = new ComboBox();
            lblOrderRF = new Label();
            txtOrderRF = new TextBox();
            lblPartRF = new Label();
            txtPartRF = new TextBox();
            lblrfAIS = new Label();
            RFAisFail = new TextBox();
            lblrfAisP = new Label();
            RFAisPass = new TextBox();
            RFLV = NewScrollForwardingListView();
            GridRFUT = new Grid();
            stackrfut0 = new StackPanel();
            txtRFUTAge0 = new TextBox();
            txtRFUTTol0 = new TextBox();
            BtnAddTolRFUT0 = NewButton(BtnAddToleranceStack_Click);
            GridRFUW = new Grid();
            stackRFUW = new StackPanel();
            txtRFUWAge0 = new TextBox();
            txtRFUWTol0 = new TextBox();
            BtnAddTolRFUW0 = NewButton(BtnAddToleranceStack_Click);
            GridRFLW = new Grid();
            stackRFLW = new StackPanel();
            txtRFLWAge0 = new TextBox();
            txtRFLWTol0 = new TextBox();
            BtnAddTolRFLW0 = NewButton(BtnAddToleranceStack_Click);
            GridRFLT = new Grid();
            stackRFLT = new StackPanel();
            txtRFLTAge0 = new TextBox();
            txtRFLTTol0 = new TextBox();
            BtnAddTolRFLT0 = NewButton(BtnAddToleranceStack_Click);

            // right rear door
            RRDoorTab = new DXTabItem();
            rrdoorgrid = new Grid();
            lblRRDoorImage = new Label();
            RRImage = NewButton(btnSetDoorImage);
            RRDefault = NewButton(btnSetDoorImageDefault);
            Button btnRRWindowImage = NewButton(btnSetWindowImage);
            Button btnRRWindowDefault = NewButton(btnSetWindowImageDefault);
            lblCopyFromRR = new Label();
            cmbCopyFromRR = NewCopyFromComboBox();
            lblRadiusRR = new Label();
            rrRadiusnew = NewSpinEdit(OnRRRadiusSpin_LostFocus);
            btnRadiusRRDown = NewButton(btnDown_Click);
            btnRadiusRRUp = NewButton(btnUp_Click);
            lblModeRR = new Label();
            RRCBox = new ComboBox();
            lblOrderRR = new Label();
            txtOrderRR = new TextBox();
            lblPartRR = new Label();
            txtPartRR = new TextBox();
            lblrrAIS = new Label();
            RRAisFail = new TextBox();
            lblrrAisP = new Label();
            RRAisPass = new TextBox();
            rrlv = NewScrollForwardingListView();
            GridRRUT = new Grid();
            stackrrut0 = new StackPanel();
            txtRRUTAge0 = new TextBox();
            txtRRUTTol0 = new TextBox();
            BtnAddTolRRUT0 = NewButton(BtnAddToleranceStack_Click);
            GridRRUW = new Grid();
            stackRRUW = new StackPanel();
            txtRRUWAge0 = new TextBox();
            txtRRUWTol0 = new TextBox();
            BtnAddTolRRUW0 = NewButton(BtnAddToleranceStack_Click);
            GridRRLW = new Grid();
            stackRRLW = new StackPanel();
            txtRRLWAge0 = new TextBox();
            txtRRLWTol0 = new TextBox();
            BtnAddTolRRLW0 = NewButton(BtnAddToleranceStack_Click);
            GridRRLT = new Grid();
            stackRRLT = new StackPanel();
            txtRRLTAge0 = new TextBox();
            txtRRLTTol0 = new TextBox();
            BtnAddTolRRLT0 = NewButton(BtnAddToleranceStack_Click);

            // hood
            HDDoorTab = new DXTabItem();
            hooddoorgrid = new Grid();
            lblHDDoorImage = new Label();
            HDImage = NewButton(btnSetDoorImage);
            HDDefault = NewButton(btnSetDoorImageDefault);
            Button btnHDWindowImage = NewButton(btnSetWindowImage);
            Button btnHDWindowDefault = NewButton(btnSetWindowImageDefault);
            lblCopyFromHD = new Label();
            cmbCopyFromHD = NewCopyFromComboBox();
            lblRadiusHD = new Label();
            HDRadiusnew = NewSpinEdit(OnHoodRadiusSpin_LostFocus);
            btnRadiusHDDown = NewButton(btnDown_Click);
            btnRadiusHDUp = NewButton(btnUp_Click);
            lblModeHood = new Label();
            HoodBox = new ComboBox();
            lblOrderHD = new Label();
            txtOrderHD = new TextBox();
            lblPartHD = new Label();
            txtPartHD = new TextBox();
            lblhdAIS = new Label();
            HDAisFail = new TextBox();
            lblhdAisP = new Label();
            HDAisPass = new TextBox();
            hdlv = NewScrollForwardingListView();
            GridHDUT = new Grid();
            stackHDut0 = new StackPanel();
            txtHDUTAge0 = new TextBox();
            txtHDUTTol0 = new TextBox();
            BtnAddTolHDUT0 = NewButton(BtnAddToleranceStack_Click);
            GridHDUW = new Grid();
            stackHDUW = new StackPanel();
            txtHDUWAge0 = new TextBox();
            txtHDUWTol0 = new TextBox();
            BtnAddTolHDUW0 = NewButton(BtnAddToleranceStack_Click);
            GridHDLW = new Grid();
            stackHDLW = new StackPanel();
            txtHDLWAge0 = new TextBox();
            txtHDLWTol0 = new TextBox();
            BtnAddTolHDLW0 = NewButton(BtnAddToleranceStack_Click);
            GridHDLT = new Grid();
            stackHDLT = new StackPanel();
            txtHDLTAge0 = new TextBox();
            txtHDLTTol0 = new TextBox();
            BtnAddTolHDLT0 = NewButton(BtnAddToleranceStack_Click);

            // trunk
            TKDoorTab = new DXTabItem();
            tKgrid = new Grid();
            lblTKDoorImage = new Label();
            TKImage = NewButton(btnSetDoorImage);
            TKDefault = NewButton(btnSetDoorImageDefault);
            Button btnTKWindowImage = NewButton(btnSetWindowImage);
            Button btnTKWindowDefault = NewButton(btnSetWindowImageDefault);
            lblCopyFromTK = new Label();
            cmbCopyFromTK = NewCopyFromComboBox();
            lblRadiusTrunk = new Label();
            TKRadiusnew = NewSpinEdit(OnTrunkRadiusSpin_LostFocus);
            btnRadiusTKDown = NewButton(btnDown_Click);
            btnRadiusTKUp = NewButton(btnUp_Click);
            lblModetrunk = new Label();
            TrunkBox = new ComboBox();
            lblOrderTK = new Label();
            txtOrderTK = new TextBox();
            lblPartTK = new Label();
            txtPartTK = new TextBox();
            lbltkaisf = new Label();
            TKAisFail = new TextBox();
            lbltkAisP = new Label();
            TKAisPass = new TextBox();
            tklv = NewScrollForwardingListView();
            GridTKUT = new Grid();
            stacktkut0 = new StackPanel();
            txtTKUTAge0 = new TextBox();
            txtTKUTTol0 = new TextBox();
            BtnAddTolTKUT0 = NewButton(BtnAddToleranceStack_Click);
            GridTKUW = new Grid();
            stackTKUW = new StackPanel();
            txtTKUWAge0 = new TextBox();
            txtTKUWTol0 = new TextBox();
            BtnAddTolTKUW0 = NewButton(BtnAddToleranceStack_Click);
            GridTKLW = new Grid();
            stackTKLW = new StackPanel();
            txtTKLWAge0 = new TextBox();
            txtTKLWTol0 = new TextBox();
            BtnAddTolTKLW0 = NewButton(BtnAddToleranceStack_Click);
            GridTKLT = new Grid();
            stackTKLT = new StackPanel();
            txtTKLTAge0 = new TextBox();
            txtTKLTTol0 = new TextBox();
            BtnAddTolTKLT0 = NewButton(BtnAddToleranceStack_Click);

            // Local only, so this button is reachable after this method only as the sender of
            // BtnClearAllTolerance_Click.
            Button btnClearAllTolerance = NewButton(BtnClearAllTolerance_Click);

            // window settings
            WinSettingsTab = new TabItem();
            WindowSettingsBackingGrid = new Grid();
            lblrowsandcolumns = new Label();
            lblGridRow2 = new Label();
            // The grid size editors use NewSpinEdit, which attaches LostFocus only, unlike the
            // module detail editors below, which also track mouse enter and leave.
            txtGridRow2 = NewSpinEdit(gridrowspin_LostFocus);
            btnMainRowDown = NewButton(btnDown_Click);
            btnMainRowUp = NewButton(btnUp_Click);
            lblGridCol2 = new Label();
            txtGridCol2 = NewSpinEdit(gridcolspin_LostFocus);
            btnMainColDown = NewButton(btnDown_Click);
            btnMainColUp = NewButton(btnUp_Click);
            lblshowgrid = new Label();
            Chkgrid2 = new CheckBox();
            lblwindowborder = new Label();
            ChkBorderless2 = new CheckBox();
            lblwindowToolbar = new Label();
            ChkHideToolBar2 = new CheckBox();
            lblwindowinterface = new Label();
            ChkDisableWin2 = new CheckBox();
            lblmaximize = new Label();
            ChkMax2 = new CheckBox();
            lblTest = new Label();
            ChkTest = new CheckBox();
            lblAuto = new Label();
            ChkAuto = new CheckBox();
            lblGraphsGridWindow = new Label();
            lblgraphswindowrowscols = new Label();
            lblchartGridRow2 = new Label();
            txtchartGridRow2 = NewSpinEdit(txtchartrow_LostFocus);
            btnGraphsRowDown = NewButton(btnDown_Click);
            btnGraphsRowUp = NewButton(btnUp_Click);
            lblchartGridCol2 = new Label();
            txtchartGridCol2 = NewSpinEdit(txtchartcol_LostFocus);
            btnGraphsColDown = NewButton(btnDown_Click);
            btnGraphsColUp = NewButton(btnUp_Click);
            lblShowChartGridStatus = new Label();
            Chkchartgrid2 = new CheckBox();

            // main window modules
            MainWinTab = new TabItem();
            BackingGrid = new Grid();
            lblModules = new Label();
            LSBAvailable = new ListBox();
            lblPreview = new Label();
            MainDetailsScroller = new ScrollViewer();
            // PreviewMouseWheel tunnels from the window down to the target, so this handler sees
            // each wheel turn before the scroll viewer scrolls and marks it handled.
            MainDetailsScroller.PreviewMouseWheel += MainDetailsSendToParentIfNoScoll_MouseWheel;
            detailgrid = new Grid();
            imagecontrol = new Image();
            txtDescription = new TextBox();
            lblrow = new Label();
            // NewTrackedSpinEdit gives each placement editor its own LostFocus handler plus the
            // shared mouse enter and leave handlers.
            txtrow = NewTrackedSpinEdit(txtrow_LostFocus);
            btnMainDetRowDown = NewButton(btnDown_Click);
            btnMainDetRowUp = NewButton(btnUp_Click);
            lblrowspan = new Label();
            txtrowspan = NewTrackedSpinEdit(txtrowspan_LostFocus);
            btnMainDetHeightDown = NewButton(btnDown_Click);
            btnMainDetHeightUp = NewButton(btnUp_Click);
            lblcolumn = new Label();
            txtcolumn = NewTrackedSpinEdit(txtcolumn_LostFocus);
            btnMainDetColDown = NewButton(btnDown_Click);
            btnMainDetColUp = NewButton(btnUp_Click);
            lblcolumnspan = new Label();
            txtcolumnspan = NewTrackedSpinEdit(txtcolumnspan_LostFocus);
            btnMainDetWidthDown = NewButton(btnDown_Click);
            btnMainDetWidthUp = NewButton(btnUp_Click);
            lbladd1 = new Label();
            // Both additional text boxes in this tab and in the graph tab share the same focus
            // handlers through NewAdditionalTextBox.
            txtadd1 = NewAdditionalTextBox();
            lbladd2 = new Label();
            txtadd2 = NewAdditionalTextBox();

            // graph window modules
            GraphWinTab = new TabItem();
            popupcahrtsgrid = new Grid();
            lblchartwModules = new Label();
            LSBAvailablechart = new ListBox();
            lblchartPreview = new Label();
            Popupdetailgrid = new Grid();
            imagechartcontrol = new Image();
            txtchartDescription = new TextBox();
            lblchartroperties = new Label();
            lblchartrow = new Label();
            txtchartrow = NewTrackedSpinEdit(txtgraphrow_LostFocus);
            btngraphsdetrowDown = NewButton(btnDown_Click);
            btngraphsdetrowUp = NewButton(btnUp_Click);
            lblchartrowspan = new Label();
            txtchartrowspan = NewTrackedSpinEdit(txtgraphrowspan_LostFocus);
            btngraphsdetheightDown = NewButton(btnDown_Click);
            btngraphsdetheightUp = NewButton(btnUp_Click);
            lblchartcolumn = new Label();
            txtchartcolumn = NewTrackedSpinEdit(txtgraphcol_LostFocus);
            btngraphsdetcolDown = NewButton(btnDown_Click);
            btngraphsdetcolUp = NewButton(btnUp_Click);
            lblchartcolumnspan = new Label();
            txtchartcolumnspan = NewTrackedSpinEdit(txtgraphcolspan_LostFocus);
            btngraphsdetwidthDown = NewButton(btnDown_Click);
            btngraphsdetwidthUp = NewButton(btnUp_Click);
            lblgraphadd1 = new Label();
            txtgraphadd1 = NewAdditionalTextBox();
            lblgraphadd2 = new Label();
            txtgraphadd2 = NewAdditionalTextBox();

            // graph settings
            GraphSettingsTab = new TabItem();
            gridGraphChoicesscroller = new ScrollViewer();
            gridGraphChoices = new Grid();
            lblGraphs = new Label();
            lblHisto = new Label();
            lblSamples1 = new Label();
            // The graph settings boxes fall into three groups by the check they run on losing
            // focus: three use HistoCheck, four use GlobalCheck and eight use TrendCheck; the
            // checks run when focus leaves a box, not on each keystroke.
            txtsamples1 = NewCheckedTextBox(HistoCheck);
            lblbars = new Label();
            txtbars = NewCheckedTextBox(HistoCheck);
            lblinterval = new Label();
            txtinterval = NewCheckedTextBox(HistoCheck);
            lblGlobal = new Label();
            lblSamples2 = new Label();
            txtsamples2 = NewCheckedTextBox(GlobalCheck);
            lblReadInSamples = new Label();
            txtReadInSamples = NewCheckedTextBox(GlobalCheck);
            lblGlobalWindow = new Label();
            // The two global window boxes and the four trend boxes below are locals, reachable
            // later only as the sender of their LostFocus handler.
            TextBox txtGlobalWindow1 = NewCheckedTextBox(GlobalCheck);
            TextBox txtGlobalWindow2 = NewCheckedTextBox(GlobalCheck);
            lblTrendln = new Label();
            lblMaxSamples = new Label();
            txtmaxsamples = NewCheckedTextBox(TrendCheck);
            lblSamples3 = new Label();
            txtsamples3 = NewCheckedTextBox(TrendCheck);
            lblscope3 = new Label();
            txtscope3 = NewCheckedTextBox(TrendCheck);
            lbldownsam = new Label();
            txtdownsam = NewCheckedTextBox(TrendCheck);
            TextBox txtTrend1 = NewCheckedTextBox(TrendCheck);
            TextBox txtTrend2 = NewCheckedTextBox(TrendCheck);
            TextBox txtTrend3 = NewCheckedTextBox(TrendCheck);
            TextBox txtTrend4 = NewCheckedTextBox(TrendCheck);

            // shift chart
            lblShiftChart = new Label();
            RadioButton rbNumOfDays = new RadioButton();
            // Only Checked is handled, so each handler runs when its own option becomes selected;
            // the Unchecked event of the other option has no subscriber here.
            rbNumOfDays.Checked += RBNumOfDays_Checked;
            RadioButton rbDateRange = new RadioButton();
            rbDateRange.Checked += RBDateRange_Checked;
            shiftstack = new StackPanel();
            lblNumberOfDays = new Label();
            // Both date editors are created with no handlers attached in this method.
            startDateTime = new DateEdit();
            lblstartdate = new Label();
            endDateTime = new DateEdit();
            daystack = new StackPanel();
            txtNumOfShift = new TextBox();
            ShiftDataGrid = new Grid();
            Shift0SP = new StackPanel();
            Shift0NameTB = new TextBox();
            Shift0FromTB = new ComboBox();
            // Both shift time combo boxes share ShiftTimeCB_Loaded; Loaded can fire more than once
            // if an element leaves and re-enters the visual tree.
            Shift0FromTB.Loaded += ShiftTimeCB_Loaded;
            Shift0ToTB = new ComboBox();
            Shift0ToTB.Loaded += ShiftTimeCB_Loaded;
            // Each button made by NewButton is a new instance, and one handler delegate such as
            // AddShift_Click can be attached to any number of them.
            Shift0AddBtn = NewButton(AddShift_Click);

            // database
            DatabaseTab = new TabItem();
            gridback = new Grid();
            GridDBSplash = new Grid();
            gridimportdb = new Grid();
            bordermessage = new Border();
            lblConvert = new Label();
            lblupload = new Label();
            stackDataPath = new StackPanel();
            lblPath = new Label();
            txtDBPath = new TextBox();
            btnBrowseDB = NewButton(btnBrowseInitDB_Click);
            btnLoadDB = NewButton(btnLoadDB_Click);
            btnConvert = NewButton(btnConvertDB_Click);
            lblWarning = new Label();
            convertedStack = new StackPanel();
            lbldisplayDB = new Label();
            txtDisplayDB = new TextBlock();
            lblnumofpoints = new Label();
            stacknum = new StackPanel();
            txtnumofpoints = new TextBox();

            // admin
            AdminTab = new TabItem();
            // testgrid holds a Frame, not a Grid.
            testgrid = new Frame();

            // main buttons
            MainButtonGrid = new Grid();
            // The four main buttons are stored in fields, each bound to its own click handler.
            btnLaunchPls = NewButton(btnLaunchPLS_Click);
            btnUpdatePlsUi = NewButton(btnUpdatePLSUI_Click);
            btnSaveAll = NewButton(btnSaveAll_Click);
            btnExitAll = NewButton(btnExitWizard_Click);
        }

        /// <summary>
        /// Creates a fresh button with the given handler on Click and returns it.
        /// </summary>
        private Button NewButton(RoutedEventHandler click)
        {
            Button button = new Button();
            // Nothing here checks the handler; each call adds it to the new button's Click event.
            button.Click += click;
            return button;
        }

        /// <summary>
        /// Creates a VIN pattern text box with the three handlers all seventeen boxes share, so
        /// they react the same and differ only by sender.
        /// </summary>
        private TextBox NewVinTextBox()
        {
            TextBox box = new TextBox();
            // A KeyDown handler added with += is skipped for keys the TextBox itself marks
            // handled, such as some editing and navigation keys.
            box.KeyDown += vinkeydown;
            box.LostFocus += vintxtleave;
            box.GotFocus += vintxtentered;
            return box;
        }

        /// <summary>
        /// Creates a text box whose only handler is the given validation check, run each time the
        /// box loses focus.
        /// </summary>
        private TextBox NewCheckedTextBox(RoutedEventHandler lostFocus)
        {
            TextBox box = new TextBox();
            box.LostFocus += lostFocus;
            return box;
        }

        /// <summary>
        /// Creates a text box with a matched pair of focus handlers, so the focus gained and focus
        /// lost handlers both see every edit session.
        /// </summary>
        private TextBox NewAdditionalTextBox()
        {
            TextBox box = new TextBox();
            box.GotFocus += checkadditional_HasFocus;
            box.LostFocus += checkadditional_LostFocus;
            return box;
        }

        /// <summary>
        /// Creates a check box whose only handler responds to it being unchecked.
        /// </summary>
        private CheckBox NewLocationCheckBox()
        {
            CheckBox box = new CheckBox();
            box.Unchecked += location_Unchecked;
            return box;
        }

        /// <summary>
        /// Creates a combo box sharing CopyFrom_SelectionChanged; SelectionChanged also fires when
        /// code sets the selection, not only when the user picks an entry.
        /// </summary>
        private ComboBox NewCopyFromComboBox()
        {
            ComboBox box = new ComboBox();
            box.SelectionChanged += CopyFrom_SelectionChanged;
            return box;
        }

        /// <summary>
        /// Creates a list view whose mouse wheel is first seen by SendToParent_MouseWheel, since
        /// the tunnelling preview event arrives before the list's own scroll viewer handles the
        /// wheel.
        /// </summary>
        private ListView NewScrollForwardingListView()
        {
            ListView list = new ListView();
            list.PreviewMouseWheel += SendToParent_MouseWheel;
            return list;
        }

        /// <summary>
        /// Creates a DevExpress spin editor and attaches the given handler to its LostFocus event.
        /// </summary>
        private SpinEdit NewSpinEdit(RoutedEventHandler lostFocus)
        {
            SpinEdit spin = new SpinEdit();
            // The subscription goes through a UIElement reference so that it binds to UIElement's
            // routed LostFocus event; being a bubbling event, it also reaches the handler when a
            // focusable element inside the editor loses focus.
            UIElement element = spin;
            element.LostFocus += lostFocus;
            return spin;
        }

        /// <summary>
        /// Builds on NewSpinEdit, so a tracked editor carries its LostFocus handler plus the shared
        /// mouse enter and leave handlers.
        /// </summary>
        private SpinEdit NewTrackedSpinEdit(RoutedEventHandler lostFocus)
        {
            SpinEdit spin = NewSpinEdit(lostFocus);
            UIElement element = spin;
            // MouseEnter and MouseLeave are direct events, raised only for the editor itself as
            // the pointer crosses its bounds, not bubbled from its inner parts.
            element.MouseLeave += MouseLeaveSpinEdit_Mouse;
            element.MouseEnter += MouseOnSpinEdit_Mouse;
            return spin;
        }
        #endregion-end layout
    }
}
