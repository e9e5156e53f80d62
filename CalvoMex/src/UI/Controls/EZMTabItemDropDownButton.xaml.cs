/*
 * Backs a XAML user control whose named elements ButtonImage, ButtonItem, ButtonTextLabel,
 * BtnDisabledBorder and FlyoutMenu exist once InitializeComponent has run. The property callbacks
 * write straight into those elements, and the pointer handlers animate the image and open
 * FlyoutMenu on press. ButtonEnabled gates every handler. The constructor sets it to true after
 * InitializeComponent so the enabled look is applied to elements that already exist.
 */
using DevExpress.Xpf.Editors.Flyout;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace CalvoMex.UI.Controls
{
    /// <summary>
    /// Interaction logic for EZMTabItemDropDownButton.xaml
    /// </summary>
    public partial class EZMTabItemDropDownButton : UserControl
    {
        public static readonly DependencyProperty IdleImageProperty = DependencyProperty.Register("IdleImage", typeof(ImageSource), typeof(EZMTabItemDropDownButton), new PropertyMetadata(new PropertyChangedCallback(ButtonIdleImagePropertyChanged)));
        public static readonly DependencyProperty ButtonTextProperty = DependencyProperty.Register("ButtonText", typeof(string), typeof(EZMTabItemDropDownButton), new PropertyMetadata(new PropertyChangedCallback(ButtonTextPropertyChanged)));
        /// <summary>
        /// Registered with a default of false, so the constructor's switch to true is what first
        /// runs the callback.
        /// </summary>
        public static readonly DependencyProperty ButtonEnabledProperty = DependencyProperty.Register("ButtonEnabled", typeof(bool), typeof(EZMTabItemDropDownButton), new PropertyMetadata(new PropertyChangedCallback(ButtonEnabledPropertyChanged)));
        public static readonly DependencyProperty MenuItemsProperty = DependencyProperty.Register("MenuItems", typeof(Collection<object>), typeof(EZMTabItemDropDownButton));
        public string ButtonText
        {
            get { return (string)GetValue(ButtonTextProperty); }
            set { SetValue(ButtonTextProperty, value); }
        }

        public bool ButtonEnabled
        {
            get { return (bool)GetValue(ButtonEnabledProperty); }
            set { SetValue(ButtonEnabledProperty, value); }
        }

        public ImageSource IdleImage
        {
            get { return (ImageSource)GetValue(IdleImageProperty); }
            set { SetValue(IdleImageProperty, value); }
        }

        public Collection<object> MenuItems
        {
            get { return (Collection<object>)GetValue(MenuItemsProperty); }
            set { SetValue(MenuItemsProperty, value); }
        }

        public EZMTabItemDropDownButton()
        {
            // Assigned before InitializeComponent, which works because this property has no
            // callback that touches elements, and each instance gets its own collection.
            MenuItems = new Collection<object>();

            InitializeComponent();

            // Must follow InitializeComponent, because the change from the default false runs
            // ButtonEnabledPropertyChanged, which needs ButtonItem and BtnDisabledBorder to exist.
            ButtonEnabled = true;
        }

        /// <summary>
        /// Assumes ButtonImage exists, so IdleImage has to be set after InitializeComponent has
        /// run.
        /// </summary>
        private static void ButtonIdleImagePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) => ((EZMTabItemDropDownButton)sender).ButtonImage.Source = (ImageSource)e.NewValue;

        public static void ButtonEnabledPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            EZMTabItemDropDownButton owner = (EZMTabItemDropDownButton)sender;
            // Disabling ButtonItem stops it receiving mouse input, and the border overlay becomes
            // visible.
            owner.ButtonItem.IsEnabled = (bool)e.NewValue;
            SetDisabledBorder((bool)e.NewValue, owner);
        }

        public static void ButtonTextPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e) => ((EZMTabItemDropDownButton)sender).ButtonTextLabel.Text = (string)e.NewValue;

        private void Button_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (ReturnIfDisabled()) { return; }
            TransformGroup transformGroup = new();
            // Press look: lift 5 pixels, then scale to 80 percent about the image centre. The lift
            // is scaled too, so a 32-pixel-high image's centre ends at 16 + 0.8 × (11 − 16) = 12,
            // which is 4 pixels up.
            ScaleTransform scale = new(0.8, 0.8, ButtonImage.ActualWidth / 2, ButtonImage.ActualHeight / 2);
            TranslateTransform translate = new(0, -5);
            transformGroup.Children.Add(translate);
            transformGroup.Children.Add(scale);
            ButtonImage.RenderTransform = transformGroup;

            // The flyout opens on press, before the button is released.
            FlyoutMenu.IsOpen = true;
        }

        /// <summary>
        /// Returns to the hover look after release: drop shadow and 5-pixel lift, no scale.
        /// </summary>
        private void Button_MouseUp(object Sender, MouseButtonEventArgs e)
        {
            if (ReturnIfDisabled()) { return; }
            ButtonImage.UseLayoutRounding = true;
            // Shadow at 300 degrees, 5 pixels deep, 20-pixel blur, half opacity.
            ButtonItem.Effect = new System.Windows.Media.Effects.DropShadowEffect() { Direction = 300, BlurRadius = 20, ShadowDepth = 5, Opacity = 0.5 };
            TransformGroup transformGroup = new();
            TranslateTransform translate = new(0, -5);
            transformGroup.Children.Add(translate);
            ButtonImage.RenderTransform = translate;
        }

        private void Button_MouseEnter(object sender, MouseEventArgs e)
        {
            if (ReturnIfDisabled()) { return; }
            ButtonImage.UseLayoutRounding = true;
            ButtonItem.Effect = new System.Windows.Media.Effects.DropShadowEffect() { Direction = 300, BlurRadius = 20, ShadowDepth = 5, Opacity = 0.5 };
            TransformGroup transformGroup = new();
            TranslateTransform translate = new(0, -5);
            transformGroup.Children.Add(translate);
            ButtonImage.RenderTransform = translate;
        }

        private void Button_MouseLeave(object sender, MouseEventArgs e)
        {
            // A disabled control returns here, so an effect applied while enabled stays until the
            // control is enabled again and the pointer moves.
            if (ReturnIfDisabled()) { return; }
            ButtonItem.Effect = null;
            TransformGroup transformGroup = new();
            TranslateTransform translate = new(0, 0);
            transformGroup.Children.Add(translate);
            ButtonImage.RenderTransform = translate;
        }

        private static void SetDisabledBorder(bool enabled, EZMTabItemDropDownButton sender)
        {
            if (enabled) { sender.BtnDisabledBorder.Visibility = Visibility.Hidden; }
            else { sender.BtnDisabledBorder.Visibility = Visibility.Visible; }
        }

        private bool ReturnIfDisabled() => !ButtonEnabled;
    }
}
