/*
 * Implements a clickable drop-down entry that shows an image and a caption, and gives hover and
 * press feedback by changing the image's render transform and the item's drop shadow. Three
 * dependency properties push their values straight into named XAML elements through change
 * callbacks, so those elements must exist before the properties change. Each mouse handler checks
 * ButtonEnabled first. When it is false the handler does nothing, and an overlay border is shown
 * instead. Click is raised on mouse down, not on release.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace CalvoMex.UI.Controls
{
    /// <summary>
    /// Interaction logic for EZMDropDownItem.xaml
    /// </summary>
    public partial class EZMDropDownItem : UserControl
    {
        /// <summary>
        /// The change callback copies each new image into ButtonImage.Source. The same image is
        /// used in every state; only its transform changes.
        /// </summary>
        public static readonly DependencyProperty IdleImageProperty =
           DependencyProperty.Register(
               "IdleImage",
               typeof(ImageSource),
               typeof(EZMDropDownItem),
               new PropertyMetadata(ButtonIdleImagePropertyChanged)
               );

        public static readonly DependencyProperty ButtonTextProperty =
        DependencyProperty.Register(
            "ButtonText",
            typeof(string),
            typeof(EZMDropDownItem),
            new PropertyMetadata(ButtonTextPropertyChanged)
            );

        /// <summary>
        /// Changing this value toggles IsEnabled on the inner ButtonItem and also shows or hides
        /// the disabled overlay border.
        /// </summary>
        public static readonly DependencyProperty ButtonEnabledProperty =
        DependencyProperty.Register(
            "ButtonEnabled",
            typeof(bool),
            typeof(EZMDropDownItem),
            new PropertyMetadata(ButtonEnabledPropertyChanged)
            );

        /// <summary>
        /// Its identifier is placed in the RoutedEventArgs that the Click event passes to its
        /// handlers, with this control as the source.
        /// </summary>
        public static readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(EZMDropDownItem));

        public string ButtonText
        {
            get
            {
                return (string)GetValue(ButtonTextProperty);
            }
            set
            {
                SetValue(ButtonTextProperty, value);
            }
        }

        public bool ButtonEnabled
        {
            get
            {
                return (bool)GetValue(ButtonEnabledProperty);
            }
            set
            {
                SetValue(ButtonEnabledProperty, value);
            }
        }

        public ImageSource IdleImage
        {
            get
            {
                return (ImageSource)GetValue(IdleImageProperty);
            }
            set
            {
                SetValue(IdleImageProperty, value);
            }
        }


        public event RoutedEventHandler Click;

        public EZMDropDownItem()
        {
            InitializeComponent();
            // This must run after InitializeComponent because the callback writes to ButtonItem
            // and BtnDisabledBorder, which exist only once the XAML is loaded. The bool default is
            // false, so this assignment is a real change: it runs the callback and hides the
            // overlay.
            ButtonEnabled = true;
        }

        private static void ButtonIdleImagePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            EZMDropDownItem btnSender = (EZMDropDownItem)sender;
            // A null new value clears the shown image.
            btnSender.ButtonImage.Source = ((ImageSource)e.NewValue);
        }

        public static void ButtonEnabledPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            EZMDropDownItem btnSender = (EZMDropDownItem)sender;
            btnSender.ButtonItem.IsEnabled = (bool)(e.NewValue);
            SetDisabledBorder((bool)e.NewValue, btnSender);
        }

        public static void ButtonTextPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            EZMDropDownItem btnSender = (EZMDropDownItem)sender;
            btnSender.ButtonTextLabel.Text = (string)e.NewValue;
        }


        private void Button_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (ReturnIfDisabled())
                return;

            TransformGroup grpTransform = new TransformGroup();
            // Shrinks the image to 80% around its centre. For a 40 by 40 image the pivot is (20,
            // 20), so it draws as 32 by 32 without drifting to the top-left. The group applies the
            // 5-unit upward shift first, then this scale.
            ScaleTransform stImageSizeShrink = new ScaleTransform(0.8, 0.8, this.ButtonImage.ActualWidth / 2, this.ButtonImage.ActualHeight / 2);
            TranslateTransform trans_ImageMoveUp = new TranslateTransform(0, -5);
            grpTransform.Children.Add(trans_ImageMoveUp);
            grpTransform.Children.Add(stImageSizeShrink);
            ButtonImage.RenderTransform = grpTransform;

            // Handlers run on the press itself, after the pressed look has been applied. Nothing
            // is raised on release.
            Click?.Invoke(this, new RoutedEventArgs(ClickEvent, this));
        }

        private void Button_MouseUp(object Sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (ReturnIfDisabled())
                return;

            ButtonImage.UseLayoutRounding = true;
            // Release restores the hover look rather than the idle one, because the pointer is
            // still over the item.
            ButtonItem.Effect = new DropShadowEffect { Direction = 300, BlurRadius = 20, ShadowDepth = 5, Opacity = .5 };
            TransformGroup grpTransform = new TransformGroup();
            TranslateTransform trans_ImageMoveUp = new TranslateTransform(0, -5);
            grpTransform.Children.Add(trans_ImageMoveUp);
            ButtonImage.RenderTransform = trans_ImageMoveUp;
        }

        private void Button_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (ReturnIfDisabled())
                return;

            ButtonImage.UseLayoutRounding = true;
            ButtonItem.Effect = new DropShadowEffect { Direction = 300, BlurRadius = 20, ShadowDepth = 5, Opacity = .5 };
            TransformGroup grpTransform = new TransformGroup();
            TranslateTransform trans_ImageMoveUp = new TranslateTransform(0, -5);
            grpTransform.Children.Add(trans_ImageMoveUp);
            ButtonImage.RenderTransform = trans_ImageMoveUp;
        }

        private void Button_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (ReturnIfDisabled())
                return;

            // Leaving drops the shadow and resets the image offset to zero, which returns the item
            // to its idle look.
            ButtonItem.Effect = null;
            TransformGroup grpTransform = new TransformGroup();
            TranslateTransform trans_ImageMoveUp = new TranslateTransform(0, 0);
            grpTransform.Children.Add(trans_ImageMoveUp);
            ButtonImage.RenderTransform = trans_ImageMoveUp;

        }
        /// <summary>
        /// When enabled, the overlay is collapsed rather than hidden, so it takes no layout space.
        /// </summary>
        private static void SetDisabledBorder(bool enabled, EZMDropDownItem sender)
        {
            if (enabled)
            {
                sender.BtnDisabledBorder.Visibility = Visibility.Collapsed;
            }
            else
            {
                sender.BtnDisabledBorder.Visibility = Visibility.Visible;
            }

        }
        /// <summary>
        /// When this returns true, every mouse handler returns without touching visuals. A disabled
        /// item therefore keeps whatever look it had at the moment it was disabled.
        /// </summary>
        private bool ReturnIfDisabled()
        {
            return (!ButtonEnabled);
        }


    }
}
