/*
 * Implements a two-state tab button that shows one of four images, chosen by its toggled state and
 * whether the mouse is over it. Releasing the mouse raises Click and flips Toggled. The flip shows
 * the plain on or off image for two seconds, during which hover changes do not swap the image.
 * isMouseOver records the hover state, and delayAfterClickActive records whether the two-second
 * hold is running. ButtonEnabled drives the inner button and a disabled overlay.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Threading.Tasks;
using System.Windows.Media.Effects;
using System.Windows.Controls;

namespace CalvoMex.UI.Controls
{
    /// <summary>
    /// This class represents a toggle command button and contains 
    /// a command button housed in a border.
    /// </summary>
    public partial class EZMTabItemToggleButton : UserControl
    {
        public event RoutedEventHandler Click;

        /// <summary>
        /// Only the off image has a change callback, so setting it shows it immediately whatever
        /// the toggled state.
        /// </summary>
        public static readonly DependencyProperty IdleOffImageProperty =
            DependencyProperty.Register("IdleOffImage",
            typeof(ImageSource),
            typeof(EZMTabItemToggleButton),
            new PropertyMetadata(ButtonIdleImagePropertyChanged));

        public static readonly DependencyProperty IdleOnImageProperty =
            DependencyProperty.Register("IdleOnImage",
            typeof(ImageSource),
            typeof(EZMTabItemToggleButton));

        public static readonly DependencyProperty HooverImageOffProperty =
            DependencyProperty.Register("HooverImageOff",
            typeof(ImageSource),
            typeof(EZMTabItemToggleButton));

        public static readonly DependencyProperty HooverImageOnProperty =
            DependencyProperty.Register("HooverImageOn",
            typeof(ImageSource),
            typeof(EZMTabItemToggleButton));

        public static readonly DependencyProperty ButtonTextProperty = DependencyProperty.Register(
                "ButtonText",
                typeof(string),
                typeof(EZMTabItemToggleButton),
                new PropertyMetadata(ButtonTextPropertyChanged));

        /// <summary>
        /// The callback fires on any change, whether it comes from a click or from outside.
        /// </summary>
        public static readonly DependencyProperty ToggledProperty =
            DependencyProperty.Register("Toggled",
                typeof(bool),
                typeof(EZMTabItemToggleButton),
                new PropertyMetadata(ButtonToggleStateChanged));

        /// <summary>
        /// Defaults to true, so its callback does not run at construction; the constructor sets the
        /// overlay state itself.
        /// </summary>
        public static readonly DependencyProperty ButtonEnabledProperty =
            DependencyProperty.Register("ButtonEnabled",
                typeof(bool),
                typeof(EZMTabItemToggleButton),
                new PropertyMetadata(true, ButtonEnabledPropertyChanged));

        public readonly static RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent(
           "Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(EZMTabItemToggleButton));

        /// <summary>
        /// Records whether the pointer is over the button, so the image can be re-chosen after the
        /// hold ends.
        /// </summary>
        private bool isMouseOver;
        /// <summary>
        /// While true, UpdateToggleImage leaves the image alone.
        /// </summary>
        private bool delayAfterClickActive;

        public string ButtonText
        {
            get { return (string)GetValue(ButtonTextProperty); }
            set { SetValue(ButtonTextProperty, value); }
        }

        public ImageSource IdleOnImage
        {
            get { return (ImageSource)GetValue(IdleOnImageProperty); }
            set { SetValue(IdleOnImageProperty, value); }
        }

        public ImageSource IdleOffImage
        {
            get { return (ImageSource)GetValue(IdleOffImageProperty); }
            set { SetValue(IdleOffImageProperty, value); }
        }

        public ImageSource HooverImageOn
        {
            get { return (ImageSource)GetValue(HooverImageOnProperty); }
            set { SetValue(HooverImageOnProperty, value); }
        }

        public ImageSource HooverImageOff
        {
            get { return (ImageSource)GetValue(HooverImageOffProperty); }
            set { SetValue(HooverImageOffProperty, value); }
        }

        public bool Toggled
        {
            get { return (bool)GetValue(ToggledProperty); }
            set { SetValue(ToggledProperty, value); }
        }

        public bool ButtonEnabled
        {
            get { return (bool)GetValue(ButtonEnabledProperty); }
            set { SetValue(ButtonEnabledProperty, value); }
        }

        public EZMTabItemToggleButton()
        {
            InitializeComponent();

            // Hides the disabled overlay to match the default ButtonEnabled value of true.
            SetDisabledBorder(true, this);
        }

        private static void ButtonIdleImagePropertyChanged(
            DependencyObject sender,
            DependencyPropertyChangedEventArgs e)
        {
            var Sender = (EZMTabItemToggleButton)sender;

            Sender.ButtonImage.Source = (ImageSource)e.NewValue;
        }

        public static void ButtonTextPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var Sender = (EZMTabItemToggleButton)sender;

            Sender.ButtonTextLabel.Text = (string)e.NewValue;
        }

        public static void ButtonToggleStateChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var Sender = (EZMTabItemToggleButton)sender;
            Sender.UpdateAfterBoolFlip();
        }

        public static void ButtonEnabledPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var Sender = (EZMTabItemToggleButton)sender;

            Sender.buttonItem.IsEnabled = (bool)e.NewValue;
            SetDisabledBorder((bool)e.NewValue, Sender);
        }

        private void Button_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }


        private void buttonItem_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Click is raised before the state flips, so handlers see the old Toggled value.
            Click?.Invoke(this, new RoutedEventArgs(EZMTabItemToggleButton.ClickEvent, this));

            // Flipping Toggled runs the state callback, which sets the hold flag before its first
            // await. The following UpdateToggleImage call therefore returns without changing the
            // image.
            Toggled = !Toggled;
            UpdateToggleImage();
        }

        private void Button_MouseEnter(object sender, MouseEventArgs e)
        {
            isMouseOver = true;
            UpdateToggleImage();
        }

        private void Button_MouseLeave(object sender, MouseEventArgs e)
        {
            isMouseOver = false;
            UpdateToggleImage();
        }

        /// <summary>
        /// Because of the await, this returns to the caller after setting the image and the hold
        /// flag. The remaining work runs two seconds later on the UI thread. If Toggled flips again
        /// within that time, the first delay still clears the flag when it ends.
        /// </summary>
        private async void UpdateAfterBoolFlip()
        {
            if (Toggled)
            {
                ButtonImage.Source = IdleOnImage;
            }
            else
            {
                ButtonImage.Source = IdleOffImage;
            }
            delayAfterClickActive = true;

            await Task.Delay(2000);

            delayAfterClickActive = false;
            // Once the hold ends, the hover image is applied if the pointer is still over the
            // button.
            UpdateToggleImage();
        }

        private void UpdateToggleImage()
        {
            if (delayAfterClickActive)
                return;

            // Picks one of four images. Toggled on with the pointer over shows HooverImageOn, and
            // toggled off with the pointer away shows IdleOffImage.
            if (Toggled)
            {
                if (isMouseOver)
                {
                    ButtonImage.Source = HooverImageOn;
                }
                else
                {
                    ButtonImage.Source = IdleOnImage;
                }
            }
            else
            {
                if (isMouseOver)
                {
                    ButtonImage.Source = HooverImageOff;
                }
                else
                {
                    ButtonImage.Source = IdleOffImage;
                }
            }
        }

        private static void SetDisabledBorder(bool enabled, EZMTabItemToggleButton sender)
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
    }
}
