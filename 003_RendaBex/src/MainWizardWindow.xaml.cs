using System.Windows.Controls;

namespace RendaBex
{
    /// <summary>
    /// Interaction logic for MainWizardWindow.xaml
    /// </summary>
    public partial class MainWizardWindow : DevExpress.Xpf.Core.DXWindow
    {
        /// <summary>
        /// The view model is held privately, so other windows reach wizard state only through
        /// members this class exposes.
        /// </summary>
        private RendaBex.ViewModel.ViewModel TheViewModel;

        private bool resetting;

        private TextBox lostfocustxtbox;

        /// <summary>
        /// The internal fields below are named elements of the window's markup; renaming one means
        /// renaming the matching x:Name in the markup as well.
        /// </summary>
        internal MainWizardWindow MainWizWindow;
        internal Grid MainGrid;
        internal TabControl MainTabControl;
        internal TabItem ProfTab;
        internal RendaBex.Views.ProfilesTab profilesTab;
        internal TabItem SettingTab;
        internal RendaBex.Views.SettingsTab settingsTab;
        internal TabItem IntegrationTab;
        internal RendaBex.Views.IntegrationTab integrationTab;
        internal TabItem TabTol;
        internal Grid GridSplash;
        internal Grid gridModels;
        internal ComboBox CarCmbBox;
        internal Button btnNewTolModel;
        internal Button btnDeleteTolModel;
        internal Label lbldisplaynametol;
        internal TextBox txtCarName;
        internal Label lblVinPattern;
        internal StackPanel patternStack;
        internal TextBox txtNumberVinChars;
        internal Button btnSetVin;
        internal Button btnResetVin;
        internal ScrollViewer gridvinpatternscroller;
        /// <summary>
        /// The VIN pattern grid holds one numbered label and text box per character position, 1
        /// through 17, which matches the 17 characters of a standard VIN.
        /// </summary>
        internal Grid GridVinPattern;
        internal StackPanel txtbxstack1;
        internal Label txtbxnum1;
        internal TextBox txtbx1;
        internal StackPanel txtbxstack2;
        internal Label txtbxnum2;
        internal TextBox txtbx2;
        internal StackPanel txtbxstack3;
        internal Label txtbxnum3;
        internal TextBox txtbx3;
        internal StackPanel txtbxstack4;
        internal Label txtbxnum4;
        internal TextBox txtbx4;
        internal StackPanel txtbxstack5;
        internal Label txtbxnum5;
        internal TextBox txtbx5;
        internal StackPanel txtbxstack6;
        internal Label txtbxnum6;
        internal TextBox txtbx6;
        internal StackPanel txtbxstack7;
        internal Label txtbxnum7;
        internal TextBox txtbx7;
        internal StackPanel txtbxstack8;
        internal Label txtbxnum8;
        internal TextBox txtbx8;
        internal StackPanel txtbxstack9;
        internal Label txtbxnum9;
        internal TextBox txtbx9;
        internal StackPanel txtbxstack10;
        internal Label txtbxnum10;
        internal TextBox txtbx10;
        internal StackPanel txtbxstack11;
        internal Label txtbxnum11;
        internal TextBox txtbx11;
        internal StackPanel txtbxstack12;
        internal Label txtbxnum12;
        internal TextBox txtbx12;
        internal StackPanel txtbxstack13;
        internal Label txtbxnum13;
        internal TextBox txtbx13;
        internal StackPanel txtbxstack14;
        internal Label txtbxnum14;
        internal TextBox txtbx14;
        internal StackPanel txtbxstack15;
        internal Label txtbxnum15;
        internal TextBox txtbx15;
        internal StackPanel txtbxstack16;
        internal Label txtbxnum16;
        internal TextBox txtbx16;
        internal StackPanel txtbxstack17;
        internal Label txtbxnum17;
        /// <summary>
        /// Position 17 is the last slot. Adding or removing slots changes how many VIN characters
        /// the pattern can describe.
        /// </summary>
        internal TextBox txtbx17;
        internal Label lblVehicleImages;
        internal Grid gridvehimage;
        internal TextBox txtcarimagepath;
        internal Button btnBrowseCarImage;
        internal Button btnDefaultCarImage;
        internal Label lblUniAge;
        internal TextBox txtUniAge;
        internal Button btnSetAge;
        /// <summary>
        /// There are six enable checkboxes, one each for the left front, left rear, right front and
        /// right rear doors, the hood and the trunk. Each one has a matching tolerance tab and
        /// door-name text box further down.
        /// </summary>
        internal Grid DoorsEnabledGrid;
        internal Label lblEnabledDoors;
        internal CheckBox LFCheckbox;
        internal Label lblLFC;
        internal CheckBox LRCheckbox;
        internal Label lblLRC;
        internal CheckBox RFCheckbox;
        internal Label lblRFC;
        internal CheckBox RRCheckbox;
        internal Label lblRRC;
        internal CheckBox HDCheckbox;
        internal Label lblHDC;
        internal CheckBox TKCheckbox;
        internal Label lblTKC;
        /// <summary>
        /// Window-image labels exist for every panel except the left front one, which has its own
        /// window-image buttons on its tab instead.
        /// </summary>
        internal Label lblLRW;
        internal Label lblRFW;
        internal Label lblRRW;
        internal Label lblHoodW;
        internal Label lblTrunkW;
        internal Grid DoorsNameGrid;
        internal TextBox txtLFDoorName;
        internal TextBox txtRFDoorName;
        internal TextBox txtHDDoorName;
        internal TextBox txtLRDoorName;
        internal TextBox txtRRDoorName;
        internal TextBox txtTKDoorName;
        /// <summary>
        /// These two spin editors are separate front and rear values at model level, not per door.
        /// </summary>
        internal DevExpress.Xpf.Editors.SpinEdit FrontDif;
        internal DevExpress.Xpf.Editors.SpinEdit RearDif;
        internal DevExpress.Xpf.Core.DXTabControl ToleranceTabs;
        /// <summary>
        /// The tab with no door is kept apart from the six door tabs.
        /// </summary>
        internal DevExpress.Xpf.Core.DXTabItem NoDoorTab;
        internal DevExpress.Xpf.Core.DXTabItem LFDoorTab;
        internal Grid lfdoorgrid;
        internal Label lblLFDoorImage;
        internal Button LFImage;
        internal Button LFDefault;
        internal Label lblLFWindowImage;
        internal Button LFWImage;
        internal Button LFWDefault;
        internal Label lblCopyFromLF;
        internal ComboBox cmbCopyFromLF;
        internal Label lblRadiusLF;
        internal DevExpress.Xpf.Editors.SpinEdit lfradiusnew;
        internal Button btnRadiusLFDown;
        internal Button btnRadiusLFUp;
        internal Label lblModeLF;
        internal ComboBox LFCBox;
        internal Label lblOrderLF;
        internal TextBox txtOrderLF;
        internal Label lblPartLF;
        internal TextBox txtPartLF;
        internal Label lblAISF;
        internal TextBox LFAisFail;
        internal Label lblAisP;
        internal TextBox LFAisPass;
        internal ListView lfutlv;
        internal Expander lbllfutlv;
        /// <summary>
        /// Each door tab has four tolerance grids with the suffixes UT, UW, LW and LT. In every
        /// grid, the text boxes ending in 0 are the first age and tolerance pair of that grid.
        /// </summary>
        internal Grid GridLFUT;
        /// <summary>
        /// On the left front tab the tolerance grids sit inside expanders and have no add buttons,
        /// while the other door tabs declare an add button for each grid.
        /// </summary>
        internal StackPanel stacklfut0;
        internal TextBox txtLFUTAge0;
        internal TextBox txtLFUTTol0;
        internal Expander lbllfuw;
        internal Grid GridLFUW;
        internal StackPanel stackLFUW;
        internal TextBox txtLFUWAge0;
        internal TextBox txtLFUWTol0;
        internal Expander lbllflw;
        internal Grid GridLFLW;
        internal StackPanel stackLFLW;
        internal TextBox txtLFLWAge0;
        internal TextBox txtLFLWTol0;
        internal Expander lbllflt;
        internal Grid GridLFLT;
        internal StackPanel stackLFLT;
        internal TextBox txtLFLTAge0;
        internal TextBox txtLFLTTol0;
        internal DevExpress.Xpf.Core.DXTabItem LRDoorTab;
        internal Grid lrdoorgrid;
        internal Label lblLRDoorImage;
        internal Button LRImage;
        internal Button LRDefault;
        internal Label lblCopyFromLR;
        internal ComboBox cmbCopyFromLR;
        internal Label lblRadiusLR;
        internal DevExpress.Xpf.Editors.SpinEdit lrRadiusnew;
        internal Button btnRadiusLRDown;
        internal Button btnRadiusLRUp;
        internal Label lblModeLR;
        internal ComboBox LRCBox;
        internal Label lblOrderLR;
        internal TextBox txtOrderLR;
        internal Label lblPartLR;
        internal TextBox txtPartLR;
        internal Label lbllrAIS;
        internal TextBox LRAisFail;
        internal Label lbllrAisP;
        internal TextBox LRAisPass;
        internal Grid GridLRUT;
        internal StackPanel stacklrut0;
        internal TextBox txtLRUTAge0;
        internal TextBox txtLRUTTol0;
        /// <summary>
        /// Add-button names carry the index of the row they start from. Any code that builds more
        /// rows has to keep this naming pattern if it looks rows up by name.
        /// </summary>
        internal Button BtnAddTolLRUT0;
        internal Grid GridLRUW;
        internal StackPanel stackLRUW;
        internal TextBox txtLRUWAge0;
        internal TextBox txtLRUWTol0;
        internal Button BtnAddTolLRUW0;
        internal Grid GridLRLW;
        internal StackPanel stackLRLW;
        internal TextBox txtLRLWAge0;
        internal TextBox txtLRLWTol0;
        internal Button BtnAddTolLRLW0;
        internal Grid GridLRLT;
        internal StackPanel stackLRLT;
        internal TextBox txtLRLTAge0;
        internal TextBox txtLRLTTol0;
        internal Button BtnAddTolLRLT0;
        internal DevExpress.Xpf.Core.DXTabItem RFDoorTab;
        internal Grid rfdoorgrid;
        internal Label lblRFDoorImage;
        internal Button RFImage;
        internal Button RFDefault;
        internal Label lblCopyFromRF;
        internal ComboBox cmbCopyFromRF;
        internal Label lblRadiusRF;
        internal DevExpress.Xpf.Editors.SpinEdit rfRadiusnew;
        internal Button btnRadiusRFDown;
        internal Button btnRadiusRFUp;
        internal Label lblModeRF;
        internal ComboBox RFCMode;
        internal Label lblOrderRF;
        internal TextBox txtOrderRF;
        internal Label lblPartRF;
        internal TextBox txtPartRF;
        internal Label lblrfAIS;
        internal TextBox RFAisFail;
        internal Label lblrfAisP;
        internal TextBox RFAisPass;
        internal ListView RFLV;
        internal Grid GridRFUT;
        internal StackPanel stackrfut0;
        internal TextBox txtRFUTAge0;
        internal TextBox txtRFUTTol0;
        internal Button BtnAddTolRFUT0;
        internal Grid GridRFUW;
        internal StackPanel stackRFUW;
        internal TextBox txtRFUWAge0;
        internal TextBox txtRFUWTol0;
        internal Button BtnAddTolRFUW0;
        internal Grid GridRFLW;
        internal StackPanel stackRFLW;
        internal TextBox txtRFLWAge0;
        internal TextBox txtRFLWTol0;
        internal Button BtnAddTolRFLW0;
        internal Grid GridRFLT;
        internal StackPanel stackRFLT;
        internal TextBox txtRFLTAge0;
        internal TextBox txtRFLTTol0;
        internal Button BtnAddTolRFLT0;
        internal DevExpress.Xpf.Core.DXTabItem RRDoorTab;
        internal Grid rrdoorgrid;
        internal Label lblRRDoorImage;
        internal Button RRImage;
        internal Button RRDefault;
        internal Label lblCopyFromRR;
        internal ComboBox cmbCopyFromRR;
        internal Label lblRadiusRR;
        internal DevExpress.Xpf.Editors.SpinEdit rrRadiusnew;
        internal Button btnRadiusRRDown;
        internal Button btnRadiusRRUp;
        internal Label lblModeRR;
        internal ComboBox RRCBox;
        internal Label lblOrderRR;
        internal TextBox txtOrderRR;
        internal Label lblPartRR;
        internal TextBox txtPartRR;
        internal Label lblrrAIS;
        internal TextBox RRAisFail;
        internal Label lblrrAisP;
        internal TextBox RRAisPass;
        internal ListView rrlv;
        internal Grid GridRRUT;
        internal StackPanel stackrrut0;
        internal TextBox txtRRUTAge0;
        internal TextBox txtRRUTTol0;
        internal Button BtnAddTolRRUT0;
        internal Grid GridRRUW;
        internal StackPanel stackRRUW;
        internal TextBox txtRRUWAge0;
        internal TextBox txtRRUWTol0;
        internal Button BtnAddTolRRUW0;
        internal Grid GridRRLW;
        internal StackPanel stackRRLW;
        internal TextBox txtRRLWAge0;
        internal TextBox txtRRLWTol0;
        internal Button BtnAddTolRRLW0;
        internal Grid GridRRLT;
        internal StackPanel stackRRLT;
        internal TextBox txtRRLTAge0;
        internal TextBox txtRRLTTol0;
        internal Button BtnAddTolRRLT0;
        internal DevExpress.Xpf.Core.DXTabItem HDDoorTab;
        internal Grid hooddoorgrid;
        internal Label lblHDDoorImage;
        internal Button HDImage;
        internal Button HDDefault;
        internal Label lblCopyFromHD;
        internal ComboBox cmbCopyFromHD;
        internal Label lblRadiusHD;
        /// <summary>
        /// Hood controls follow the same layout as the doors. Their combo box is named HoodBox, not
        /// after the HD prefix.
        /// </summary>
        internal DevExpress.Xpf.Editors.SpinEdit HDRadiusnew;
        internal Button btnRadiusHDDown;
        internal Button btnRadiusHDUp;
        internal Label lblModeHood;
        internal ComboBox HoodBox;
        internal Label lblOrderHD;
        internal TextBox txtOrderHD;
        internal Label lblPartHD;
        internal TextBox txtPartHD;
        internal Label lblhdAIS;
        internal TextBox HDAisFail;
        internal Label lblhdAisP;
        internal TextBox HDAisPass;
        internal ListView hdlv;
        internal Grid GridHDUT;
        internal StackPanel stackHDut0;
        internal TextBox txtHDUTAge0;
        internal TextBox txtHDUTTol0;
        internal Button BtnAddTolHDUT0;
        internal Grid GridHDUW;
        internal StackPanel stackHDUW;
        internal TextBox txtHDUWAge0;
        internal TextBox txtHDUWTol0;
        internal Button BtnAddTolHDUW0;
        internal Grid GridHDLW;
        internal StackPanel stackHDLW;
        internal TextBox txtHDLWAge0;
        internal TextBox txtHDLWTol0;
        internal Button BtnAddTolHDLW0;
        internal Grid GridHDLT;
        internal StackPanel stackHDLT;
        internal TextBox txtHDLTAge0;
        internal TextBox txtHDLTTol0;
        internal Button BtnAddTolHDLT0;
        internal DevExpress.Xpf.Core.DXTabItem TKDoorTab;
        internal Grid tKgrid;
        internal Label lblTKDoorImage;
        internal Button TKImage;
        internal Button TKDefault;
        internal Label lblCopyFromTK;
        internal ComboBox cmbCopyFromTK;
        internal Label lblRadiusTrunk;
        internal DevExpress.Xpf.Editors.SpinEdit TKRadiusnew;
        internal Button btnRadiusTKDown;
        internal Button btnRadiusTKUp;
        internal Label lblModetrunk;
        /// <summary>
        /// Trunk controls use the TK prefix, but the combo box is named TrunkBox.
        /// </summary>
        internal ComboBox TrunkBox;
        internal Label lblOrderTK;
        internal TextBox txtOrderTK;
        internal Label lblPartTK;
        internal TextBox txtPartTK;
        internal Label lbltkaisf;
        internal TextBox TKAisFail;
        internal Label lbltkAisP;
        internal TextBox TKAisPass;
        internal ListView tklv;
        internal Grid GridTKUT;
        internal StackPanel stacktkut0;
        internal TextBox txtTKUTAge0;
        internal TextBox txtTKUTTol0;
        internal Button BtnAddTolTKUT0;
        internal Grid GridTKUW;
        internal StackPanel stackTKUW;
        internal TextBox txtTKUWAge0;
        internal TextBox txtTKUWTol0;
        internal Button BtnAddTolTKUW0;
        internal Grid GridTKLW;
        internal StackPanel stackTKLW;
        internal TextBox txtTKLWAge0;
        internal TextBox txtTKLWTol0;
        internal Button BtnAddTolTKLW0;
        internal Grid GridTKLT;
        internal StackPanel stackTKLT;
        internal TextBox txtTKLTAge0;
        internal TextBox txtTKLTTol0;
        internal Button BtnAddTolTKLT0;
        internal TabItem WinSettingsTab;
        internal Grid WindowSettingsBackingGrid;
        internal Label lblrowsandcolumns;
        internal Label lblGridRow2;
        /// <summary>
        /// Main window grid rows and columns use spin editors with separate up and down buttons.
        /// The window-setting checkboxes carry a 2 suffix, which has to stay in step with the
        /// markup.
        /// </summary>
        internal DevExpress.Xpf.Editors.SpinEdit txtGridRow2;
        internal Button btnMainRowDown;
        internal Button btnMainRowUp;
        internal Label lblGridCol2;
        internal DevExpress.Xpf.Editors.SpinEdit txtGridCol2;
        internal Button btnMainColDown;
        internal Button btnMainColUp;
        internal Label lblshowgrid;
        internal CheckBox Chkgrid2;
        internal Label lblwindowborder;
        internal CheckBox ChkBorderless2;
        internal Label lblwindowToolbar;
        internal CheckBox ChkHideToolBar2;
        internal Label lblwindowinterface;
        internal CheckBox ChkDisableWin2;
        internal Label lblmaximize;
        internal CheckBox ChkMax2;
        internal Label lblTest;
        internal CheckBox ChkTest;
        internal Label lblAuto;
        internal CheckBox ChkAuto;
        internal Label lblGraphsGridWindow;
        internal Label lblgraphswindowrowscols;
        internal Label lblchartGridRow2;
        /// <summary>
        /// The chart window has its own row and column count and grid toggle, independent of the
        /// main window grid.
        /// </summary>
        internal DevExpress.Xpf.Editors.SpinEdit txtchartGridRow2;
        internal Button btnGraphsRowDown;
        internal Button btnGraphsRowUp;
        internal Label lblchartGridCol2;
        internal DevExpress.Xpf.Editors.SpinEdit txtchartGridCol2;
        internal Button btnGraphsColDown;
        internal Button btnGraphsColUp;
        internal Label lblShowChartGridStatus;
        internal CheckBox Chkchartgrid2;
        internal TabItem MainWinTab;
        internal Grid BackingGrid;
        internal Label lblModules;
        internal ListBox LSBAvailable;
        internal Label lblPreview;
        internal ScrollViewer MainDetailsScroller;
        internal Grid detailgrid;
        internal Image imagecontrol;
        internal TextBox txtDescription;
        internal Label lblrow;
        /// <summary>
        /// Each module placed on the main window takes a row, row span, column and column span.
        /// Together these must fit inside the row and column counts set on the window settings tab.
        /// </summary>
        internal DevExpress.Xpf.Editors.SpinEdit txtrow;
        internal Button btnMainDetRowDown;
        internal Button btnMainDetRowUp;
        internal Label lblrowspan;
        internal DevExpress.Xpf.Editors.SpinEdit txtrowspan;
        internal Button btnMainDetHeightDown;
        internal Button btnMainDetHeightUp;
        internal Label lblcolumn;
        internal DevExpress.Xpf.Editors.SpinEdit txtcolumn;
        internal Button btnMainDetColDown;
        internal Button btnMainDetColUp;
        internal Label lblcolumnspan;
        internal DevExpress.Xpf.Editors.SpinEdit txtcolumnspan;
        internal Button btnMainDetWidthDown;
        internal Button btnMainDetWidthUp;
        internal Label lbladd1;
        internal TextBox txtadd1;
        internal Label lbladd2;
        internal TextBox txtadd2;
        internal TabItem GraphWinTab;
        internal Grid popupcahrtsgrid;
        internal Label lblchartwModules;
        internal ListBox LSBAvailablechart;
        internal Label lblchartPreview;
        internal Grid Popupdetailgrid;
        internal Image imagechartcontrol;
        internal TextBox txtchartDescription;
        internal Label lblchartroperties;
        internal Label lblchartrow;
        /// <summary>
        /// The chart window detail editors mirror the main window ones, so a module placed here is
        /// limited by the chart grid counts instead.
        /// </summary>
        internal DevExpress.Xpf.Editors.SpinEdit txtchartrow;
        internal Button btngraphsdetrowDown;
        internal Button btngraphsdetrowUp;
        internal Label lblchartrowspan;
        internal DevExpress.Xpf.Editors.SpinEdit txtchartrowspan;
        internal Button btngraphsdetheightDown;
        internal Button btngraphsdetheightUp;
        internal Label lblchartcolumn;
        internal DevExpress.Xpf.Editors.SpinEdit txtchartcolumn;
        internal Button btngraphsdetcolDown;
        internal Button btngraphsdetcolUp;
        internal Label lblchartcolumnspan;
        internal DevExpress.Xpf.Editors.SpinEdit txtchartcolumnspan;
        internal Button btngraphsdetwidthDown;
        internal Button btngraphsdetwidthUp;
        internal Label lblgraphadd1;
        internal TextBox txtgraphadd1;
        internal Label lblgraphadd2;
        internal TextBox txtgraphadd2;
        internal TabItem GraphSettingsTab;
        internal ScrollViewer gridGraphChoicesscroller;
        internal Grid gridGraphChoices;
        internal Label lblGraphs;
        internal Label lblHisto;
        internal Label lblSamples1;
        /// <summary>
        /// The graph-setting values are entered in plain text boxes, not spin editors, so their
        /// text has to be parsed before it can be used as a number.
        /// </summary>
        internal TextBox txtsamples1;
        internal Label lblbars;
        internal TextBox txtbars;
        internal Label lblinterval;
        internal TextBox txtinterval;
        internal Label lblGlobal;
        internal Label lblSamples2;
        internal TextBox txtsamples2;
        internal Label lblReadInSamples;
        internal TextBox txtReadInSamples;
        internal Label lblGlobalWindow;
        internal Label lblTrendln;
        internal Label lblMaxSamples;
        internal TextBox txtmaxsamples;
        internal Label lblSamples3;
        internal TextBox txtsamples3;
        internal Label lblscope3;
        internal TextBox txtscope3;
        internal Label lbldownsam;
        internal TextBox txtdownsam;
        internal Label lblShiftChart;
        internal StackPanel shiftstack;
        internal Label lblNumberOfDays;
        /// <summary>
        /// The shift chart range runs from the start date editor to the end date editor.
        /// </summary>
        internal DevExpress.Xpf.Editors.DateEdit startDateTime;
        internal Label lblstartdate;
        internal DevExpress.Xpf.Editors.DateEdit endDateTime;
        internal StackPanel daystack;
        internal TextBox txtNumOfShift;
        internal Grid ShiftDataGrid;
        /// <summary>
        /// The Shift0 row is the first row of shift entries: a name, a from value and a to value,
        /// plus an add button.
        /// </summary>
        internal StackPanel Shift0SP;
        internal TextBox Shift0NameTB;
        internal ComboBox Shift0FromTB;
        internal ComboBox Shift0ToTB;
        internal Button Shift0AddBtn;
        internal TabItem DatabaseTab;
        internal Grid gridback;
        internal Grid GridDBSplash;
        internal Grid gridimportdb;
        internal Border bordermessage;
        internal Label lblConvert;
        internal Label lblupload;
        internal StackPanel stackDataPath;
        internal Label lblPath;
        /// <summary>
        /// The database path feeds both the load and convert buttons.
        /// </summary>
        internal TextBox txtDBPath;
        internal Button btnBrowseDB;
        internal Button btnLoadDB;
        internal Button btnConvert;
        internal Label lblWarning;
        internal StackPanel convertedStack;
        internal Label lbldisplayDB;
        internal TextBlock txtDisplayDB;
        internal Label lblnumofpoints;
        internal StackPanel stacknum;
        internal TextBox txtnumofpoints;
        internal TabItem AdminTab;
        /// <summary>
        /// The admin tab hosts a Frame, so its content is a separately navigated page, not inline
        /// markup.
        /// </summary>
        internal Frame testgrid;
        internal Grid MainButtonGrid;
        /// <summary>
        /// These four buttons sit in a grid outside the tab control, so they stay available from
        /// every tab.
        /// </summary>
        internal Button btnLaunchPls;
        internal Button btnUpdatePlsUi;
        internal Button btnSaveAll;
        internal Button btnExitAll;
    }
}
