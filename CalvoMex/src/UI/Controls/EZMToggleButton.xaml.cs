/*
 * A XAML-backed toggle whose named ButtonImage shows one of four ImageSources, chosen by Toggled
 * and pointer hover. Its BtnDisabledBorder overlay appears while IsEnabled is false.
 * Button_MouseDown flips Toggled, which binds two-way by default, so a bound source receives the
 * new value. Each Toggled change shows the idle image for the new state and holds off other image
 * updates for two seconds. A change to any image property or to ShowUnToggledAlways redraws
 * through UpdateToggleImage, and outside the hold ShowUnToggledAlways pins the image to
 * IdleOffImage.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace CalvoMex.UI.Controls
{
    /// <summary>
    /// Interaction logic for EZMToggleButton.xaml
    /// </summary>
    public partial class EZMToggleButton : UserControl
    {
        //Dependency Properties

        public static readonly DependencyProperty ToggledProperty =
            DependencyProperty.Register("Toggled", typeof(bool),
            typeof(EZMToggleButton), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, ButtonToggleStateChanged));

        public static readonly DependencyProperty IdleOffImageProperty =
            DependencyProperty.Register("IdleOffImage", typeof(ImageSource),
            typeof(EZMToggleButton), new PropertyMetadata(IdleOffImagePropertyChanged));

        public static readonly DependencyProperty IdleOnImageProperty =
            DependencyProperty.Register("IdleOnImage", typeof(ImageSource),
            typeof(EZMToggleButton), new PropertyMetadata(IdleOnImagePropertyChanged));

        public static readonly DependencyProperty HooverImageOffProperty =
            DependencyProperty.Register("HooverImageOff", typeof(ImageSource),
            typeof(EZMToggleButton), new PropertyMetadata(HooverOffImagePropertyChanged));

        public static readonly DependencyProperty HooverImageOnProperty =
            DependencyProperty.Register("HooverImageOn", typeof(ImageSource),
            typeof(EZMToggleButton), new PropertyMetadata(HooverOnImagePropertyChanged));

        /// <summary>
        /// No default is given, so it starts false and the four-image choice applies.
        /// </summary>
        public static readonly DependencyProperty ShowUnToggledAlwaysProperty =
            DependencyProperty.Register("ShowUnToggledAlways", typeof(bool),
            typeof(EZMToggleButton), new FrameworkPropertyMetadata(ShowUnToggledAlwaysStateChanged));

        //Variables

        private bool isMouseOver = false;
        /// <summary>
        /// Set for two seconds after each Toggled change. UpdateToggleImage returns early while it
        /// is true, so hover, image and ShowUnToggledAlways changes made in that time show only
        /// when the hold ends.
        /// </summary>
        private bool delayAfterClickActive = false;

        //Properties

        public bool ShowUnToggledAlways
        {
            get { return (bool)GetValue(ShowUnToggledAlwaysProperty); }
            set { SetValue(ShowUnToggledAlwaysProperty, value); }
        }
        public bool Toggled
        {
            get { return (bool)GetValue(ToggledProperty); }
            set
            {
                // Only SetValue runs here. The image work happens in ButtonToggleStateChanged,
                // which WPF calls only when the value actually changes.
                SetValue(ToggledProperty, value);
            }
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


        //Methods
        static EZMToggleButton()
        {
            // Adds a change callback to the inherited IsEnabled property for this type, so the
            // overlay follows each IsEnabled change. The callback runs only on changes, so the
            // overlay starts as the XAML declares it.
            UIElement.IsEnabledProperty.OverrideMetadata(typeof(EZMToggleButton), new FrameworkPropertyMetadata(IsEnabledPropertyChanged));
        }
        public EZMToggleButton()
        {
            InitializeComponent();

            // ButtonImage exists only after InitializeComponent, so the first draw must follow it.
            UpdateToggleImage();
        }

        //Events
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

        private void Button_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The guard keeps a disabled control from changing Toggled or a bound source.
            if(!IsEnabled) return;
            // SetValue in the setter fires ButtonToggleStateChanged, which starts
            // UpdateAfterBoolFlip.
            Toggled = !Toggled;
        }

        //Private Methods
        private async void UpdateAfterBoolFlip()
        {
            // ShowUnToggledAlways is not checked here. With it set, toggling on shows IdleOnImage
            // for two seconds before UpdateToggleImage returns to IdleOffImage.
            if (Toggled == true)
            {
                ButtonImage.Source = IdleOnImage;
            }
            else
            {
                ButtonImage.Source = IdleOffImage;
            }
            delayAfterClickActive = true;

            // The continuation resumes on the UI thread, so the redraw below may touch
            // ButtonImage.
            await Task.Delay(2000);

            delayAfterClickActive = false;

            UpdateToggleImage();
        }
        private void UpdateToggleImage()
        {
            if (delayAfterClickActive) return;

            if (ShowUnToggledAlways == true)
            {
                ButtonImage.Source = IdleOffImage;
            }
            else
            {
                if (Toggled == true)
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
        }

        //Property changed callbacks
        public static void ButtonToggleStateChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var _this = (EZMToggleButton)sender;
            _this.UpdateAfterBoolFlip();
        }

        public static void ShowUnToggledAlwaysStateChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var _this = (EZMToggleButton)sender;
            _this.UpdateToggleImage();
        }

        public static void IsEnabledPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var _this = (EZMToggleButton)sender;
            // True hides the overlay and false shows it.
            SetDisabledBorder((bool)e.NewValue, _this);
        }
        public static void IdleOffImagePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var _this = (EZMToggleButton)sender;
            _this.UpdateToggleImage();
        }

        public static void IdleOnImagePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var _this = (EZMToggleButton)sender;
            _this.UpdateToggleImage();
        }
        public static void HooverOffImagePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var _this = (EZMToggleButton)sender;
            _this.UpdateToggleImage();
        }

        public static void HooverOnImagePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var _this = (EZMToggleButton)sender;
            _this.UpdateToggleImage();
        }

        private static void SetDisabledBorder(bool enabled, EZMToggleButton sender)
        {
            // Hidden rather than Collapsed keeps the overlay's layout space while it is not drawn.
            if (enabled)
                sender.BtnDisabledBorder.Visibility = System.Windows.Visibility.Hidden;
            else
                sender.BtnDisabledBorder.Visibility = System.Windows.Visibility.Visible;
        }
    }
}
