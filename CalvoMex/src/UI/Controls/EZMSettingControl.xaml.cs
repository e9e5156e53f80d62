/*
 * Lays out one settings row made of a caption with a tooltip, a slot for a boolean editor and a
 * slot for a value editor. Each of the four dependency properties has a change callback that
 * writes its value into a named XAML element. The label text and the tooltip go to two different
 * elements, and each editor control becomes the sole child of its host grid. Nothing is shown for
 * a property until it is first changed from its default.
 */
using System.Windows;
using System.Windows.Controls;

namespace CalvoMex.UI.Controls
{
    /// <summary>
    /// Interaction logic for EZMSettingControl.xaml
    /// </summary>
    public partial class EZMSettingControl : UserControl
    {
        /// <summary>
        /// The text goes to SettingLabelText, while the tooltip below goes to a different element,
        /// SettingLabel.
        /// </summary>
        public static readonly DependencyProperty LabelTextProperty =
                    DependencyProperty.Register(
                        "LabelText",
                        typeof(string),
                        typeof(EZMSettingControl),
                        new PropertyMetadata(LabelTextPropertyChanged)
                        );

        public static readonly DependencyProperty LabelToolTipProperty =
            DependencyProperty.Register(
                "LabelToolTip",
                typeof(string),
                typeof(EZMSettingControl),
                new PropertyMetadata(LabelToolTipPropertyChanged)
                );

        /// <summary>
        /// Expects a ready-made control instance; the callback places that same instance in
        /// BooleanViewGrid.
        /// </summary>
        public static readonly DependencyProperty BooleanViewProperty =
            DependencyProperty.Register(
                "BooleanView",
                typeof(Control),
                typeof(EZMSettingControl),
                new PropertyMetadata(BooleanViewPropertyChanged)
                );

        public static readonly DependencyProperty SettingFieldViewProperty =
            DependencyProperty.Register(
                "SettingFieldView",
                typeof(Control),
                typeof(EZMSettingControl),
                new PropertyMetadata(SettingFieldViewPropertyChanged)
                );

        public Control BooleanView
        {
            get
            {
                return (Control)GetValue(BooleanViewProperty);
            }
            set
            {
                SetValue(BooleanViewProperty, value);
            }
        }

        public Control SettingFieldView
        {
            get
            {
                return (Control)GetValue(SettingFieldViewProperty);
            }
            set
            {
                SetValue(SettingFieldViewProperty, value);
            }
        }

        public string LabelText
        {
            get
            {
                return (string)GetValue(LabelTextProperty);
            }
            set
            {
                SetValue(LabelTextProperty, value);
            }
        }

        public string LabelToolTip
        {
            get
            {
                return (string)GetValue(LabelToolTipProperty);
            }
            set
            {
                SetValue(LabelToolTipProperty, value);
            }
        }

        public EZMSettingControl()
        {
            InitializeComponent();
        }

        public static void LabelTextPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            EZMSettingControl Sender = (EZMSettingControl)sender;
            Sender.SettingLabelText.Text = (string)(e.NewValue);
        }
        public static void LabelToolTipPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            EZMSettingControl Sender = (EZMSettingControl)sender;
            // A null value removes the tooltip.
            Sender.SettingLabel.ToolTip = (string)(e.NewValue);
        }
        public static void BooleanViewPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            EZMSettingControl Sender = (EZMSettingControl)sender;
            // Clearing first keeps only the newest view in the grid. The view must not already sit
            // in another panel, because a WPF element can have only one visual parent.
            Sender.BooleanViewGrid.Children.Clear();
            Sender.BooleanViewGrid.Children.Add((Control)e.NewValue);
        }
        public static void SettingFieldViewPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            EZMSettingControl Sender = (EZMSettingControl)sender;
            // The same replace-the-only-child step, applied to the value editor in
            // SettingViewGrid.
            Sender.SettingViewGrid.Children.Clear();
            Sender.SettingViewGrid.Children.Add((Control)e.NewValue);
        }
    }
}
