using System.Windows;
using System.Windows.Controls;

namespace CalvoMex.UI.Controls
{
    /// <summary>
    /// A lookless version of the setting row. The template must supply Grids named PART_BoolGrid
    /// and PART_SettingGrid, and can bind its three column widths.
    /// </summary>
    public class EZMSettingControlV2 : Control
    {
        #region Dependency properties
        /// <summary>
        /// There is no callback here; the template is expected to bind to LabelText and
        /// LabelToolTip directly.
        /// </summary>
        public static readonly DependencyProperty LabelTextProperty = DependencyProperty.Register("LabelText", typeof(string), typeof(EZMSettingControlV2));
        public static readonly DependencyProperty LabelToolTipProperty = DependencyProperty.Register("LabelToolTip", typeof(string), typeof(EZMSettingControlV2));
        public static readonly DependencyProperty BooleanViewProperty = DependencyProperty.Register("BooleanView", typeof(Control), typeof(EZMSettingControlV2), new PropertyMetadata(BooleanViewPropertyChanged));
        public static readonly DependencyProperty SettingFieldViewProperty = DependencyProperty.Register("SettingFieldView", typeof(Control), typeof(EZMSettingControlV2), new PropertyMetadata(SettingFieldViewPropertyChanged));
        /// <summary>
        /// Default widths in device-independent pixels: 180 for the label, 100 for the boolean view
        /// and 300 for the setting view.
        /// </summary>
        public static readonly DependencyProperty LabelColumnWidthProperty = DependencyProperty.Register("LabelColumnWidth", typeof(GridLength), typeof(EZMSettingControlV2), new PropertyMetadata(new GridLength(180)));
        public static readonly DependencyProperty BoolColumnWidthProperty = DependencyProperty.Register("BoolColumnWidth", typeof(GridLength), typeof(EZMSettingControlV2), new PropertyMetadata(new GridLength(100)));
        public static readonly DependencyProperty SettingColumnWidthProperty = DependencyProperty.Register("SettingColumnWidth", typeof(GridLength), typeof(EZMSettingControlV2), new PropertyMetadata(new GridLength(300)));

        /// <summary>
        /// Using a DependencyProperty as the backing store for BooleanView.  This enables animation, styling, binding, etc...
        /// </summary>
        public Control BooleanView
        {
            get { return (Control)GetValue(BooleanViewProperty); }
            set { SetValue(BooleanViewProperty, value); }
        }

        /// <summary>
        /// Using a DependencyProperty as the backing store for SettingFieldView.  This enables animation, styling, binding, etc...
        /// </summary>
        public Control SettingFieldView
        {
            get { return (Control)GetValue(SettingFieldViewProperty); }
            set { SetValue(SettingFieldViewProperty, value); }
        }

        /// <summary>
        /// Using a DependencyProperty as the backing store for LabelText.  This enables animation, styling, binding, etc...
        /// </summary>
        public string LabelText
        {
            get { return (string)GetValue(LabelTextProperty); }
            set { SetValue(LabelTextProperty, value); }
        }

        /// <summary>
        /// Using a DependencyProperty as the backing store for LabelToolTip.  This enables animation, styling, binding, etc...
        /// </summary>
        public string LabelToolTip
        {
            get { return (string)GetValue(LabelToolTipProperty); }
            set { SetValue(LabelToolTipProperty, value); }
        }

        /// <summary>
        /// Using a DependencyProperty as the backing store for LabelColumnWidth.  This enables animation, styling, binding, etc...
        /// </summary>
        public GridLength LabelColumnWidth
        {
            get { return (GridLength)GetValue(LabelColumnWidthProperty); }
            set { SetValue(LabelColumnWidthProperty, value); }
        }

        /// <summary>
        /// Using a DependencyProperty as the backing store for BoolColumnWidth.  This enables animation, styling, binding, etc...
        /// </summary>
        public GridLength BoolColumnWidth
        {
            get { return (GridLength)GetValue(BoolColumnWidthProperty); }
            set { SetValue(BoolColumnWidthProperty, value); }
        }

        /// <summary>
        /// Using a DependencyProperty as the backing store for SettingColumnWidth.  This enables animation, styling, binding, etc...
        /// </summary>
        public GridLength SettingColumnWidth
        {
            get { return (GridLength)GetValue(SettingColumnWidthProperty); }
            set { SetValue(SettingColumnWidthProperty, value); }
        }

        #endregion

        #region Template parts
        /// <summary>
        /// Get a reference to the PART_BoolGrid in the control template.
        /// </summary>
        private Grid partBoolGrid { get; set; }

        /// <summary>
        /// Get a reference to the PART_SettingGrid in the control template.
        /// </summary>
        private Grid partSettingGrid { get; set; }

        #endregion

        #region Static constructor
        /// <summary>
        /// Makes the control look up its default style keyed by its own type.
        /// </summary>
        static EZMSettingControlV2()
        {
            //// override the default style key for this type of control.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(EZMSettingControlV2), new FrameworkPropertyMetadata(typeof(EZMSettingControlV2)));
        }
        #endregion

        /// <summary>
        /// Overriden method for when a control template is applied to this control.
        /// We use this to reverence named parts so we can modify them programatically
        /// from the data context or from outside of the control template.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // The grids are looked up again on every template application, so a new template gets
            // the current views placed into it.
            base.OnApplyTemplate();

            //// release the views from the grids of any previous template
            if (this.partBoolGrid != null) this.partBoolGrid.Children.Clear();
            if (this.partSettingGrid != null) this.partSettingGrid.Children.Clear();

            //// get references to the named objects in the control template
            this.partBoolGrid = this.GetTemplateChild("PART_BoolGrid") as Grid;
            // The as-casts give null when a part is missing or is not a Grid; the code below then
            // throws if a view is set.
            this.partSettingGrid = this.GetTemplateChild("PART_SettingGrid") as Grid;

            //// Insert the option that was passed in via the boolean view or setting field view properties.
            if (this.BooleanView != null)
            {
                // Views set before the template existed are placed here, because the change
                // callbacks skipped them while the parts were still null.
                this.partBoolGrid.Children.Clear();
                this.partBoolGrid.Children.Add(this.BooleanView);
            }
            if (this.SettingFieldView != null)
            {
                this.partSettingGrid.Children.Clear();
                this.partSettingGrid.Children.Add(this.SettingFieldView);
            }
        }

        #region Dependency Property Changed Callbacks
        public static void BooleanViewPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            EZMSettingControlV2 Sender = (EZMSettingControlV2)sender;
            // Before the template is applied there is no grid to fill; OnApplyTemplate puts the
            // view in later.
            if (Sender.partBoolGrid == null) return;

            Sender.partBoolGrid.Children.Clear();
            // Setting this to null passes null to Children.Add, which throws; OnApplyTemplate, by
            // contrast, skips null views.
            Sender.partBoolGrid.Children.Add((Control)e.NewValue);
        }
        public static void SettingFieldViewPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            EZMSettingControlV2 Sender = (EZMSettingControlV2)sender;
            // The same deferral rule as the boolean view, for the setting grid.
            if (Sender.partSettingGrid == null) return;

            Sender.partSettingGrid.Children.Clear();
            Sender.partSettingGrid.Children.Add((Control)e.NewValue);
        }
        #endregion

    }
}
