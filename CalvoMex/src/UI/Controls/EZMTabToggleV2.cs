/*
 * Shows a templated button whose image swaps among four ImageSources, chosen by Toggled and by
 * whether the pointer is over the inner button. It bubbles a Click routed event when a mouse
 * button is released over that button. The control never changes Toggled itself. After each change
 * it shows the matching idle image and holds off hover updates for two seconds. ButtonEnabled is
 * copied to the inner button and shows the PART_Border overlay when false. Template parts are
 * found in OnApplyTemplate, and each change callback returns early until that has happened.
 */
using System;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace CalvoMex.UI.Controls
{
    public class EZMTabToggleV2 : Control
    {
        //Dependency Properties
        public static readonly DependencyProperty IdleOffImageProperty = DependencyProperty.Register("IdleOffImage", typeof(ImageSource), typeof(EZMTabToggleV2), new PropertyMetadata(ButtonIdleImagePropertyChanged));
        /// <summary>
        /// These properties, unlike IdleOffImage, have no change callback, so a new value shows
        /// only when UpdateToggleImage or UpdateAfterBoolFlip next runs.
        /// </summary>
        public static readonly DependencyProperty IdleOnImageProperty = DependencyProperty.Register("IdleOnImage", typeof(ImageSource), typeof(EZMTabToggleV2));
        public static readonly DependencyProperty HooverImageOffProperty = DependencyProperty.Register("HooverImageOff", typeof(ImageSource), typeof(EZMTabToggleV2));
        public static readonly DependencyProperty HooverImageOnProperty = DependencyProperty.Register("HooverImageOn", typeof(ImageSource), typeof(EZMTabToggleV2));
        public static readonly DependencyProperty ButtonTextProperty = DependencyProperty.Register("ButtonText", typeof(string), typeof(EZMTabToggleV2));
        public static readonly DependencyProperty ToggledProperty = DependencyProperty.Register("Toggled", typeof(bool), typeof(EZMTabToggleV2), new PropertyMetadata(ToggledPropertyChanged));
        /// <summary>
        /// Defaults to true, so the overlay stays hidden unless false is set.
        /// </summary>
        public static readonly DependencyProperty ButtonEnabledProperty = DependencyProperty.Register("ButtonEnabled", typeof(bool), typeof(EZMTabToggleV2), new PropertyMetadata(true, ButtonEnabledPropertyChanged));

        //Routed Events
        public static readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(EZMTabToggleV2));

        //Properties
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
        /// <summary>
        /// Raised from the inner button's PreviewMouseUp. A disabled button gets no mouse input, so
        /// no Click comes while ButtonEnabled is false.
        /// </summary>
        public event RoutedEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }
        public bool Toggled
        {
            get { return (bool)GetValue(ToggledProperty); }
            // When the value changes, SetValue also runs ToggledPropertyChanged, which calls
            // UpdateAfterBoolFlip too once the template exists. When the value is unchanged, only
            // the call below runs.
            set
            {
                SetValue(ToggledProperty, value);
                UpdateAfterBoolFlip();
            }
        }
        public bool ButtonEnabled
        {
            get { return (bool)GetValue(ButtonEnabledProperty); ; }
            set { SetValue(ButtonEnabledProperty, value); }
        }
        private Button partButton { get; set; }
        private Image partImage { get; set; }
        private TextBlock partText { get; set; }
        private Border partBorder { get; set; }

        //Variables

        private bool isMouseOver = false;
        /// <summary>
        /// True for two seconds after a Toggled change. While it is set, UpdateToggleImage returns
        /// without touching the image, so hovering cannot replace the idle image shown for the new
        /// state.
        /// </summary>
        private bool delayAfterClickActive = false;

        //Methods
        static EZMTabToggleV2()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(EZMTabToggleV2), new FrameworkPropertyMetadata(typeof(EZMTabToggleV2)));
        }

        public EZMTabToggleV2()
        {
            // partBorder is still null at this point, so this call returns without doing anything.
            // The overlay takes the ButtonEnabled value when the template is applied and whenever
            // that property changes afterwards.
            SetDisabledBorder(true, this);
        }

        //Property Event Actions
        private static void ButtonIdleImagePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var _this = (EZMTabToggleV2)sender;

            if (_this.partImage == null) return;

            // Puts the new IdleOffImage on screen whatever Toggled and hover currently are, until
            // UpdateToggleImage next redraws.
            _this.partImage.Source = (ImageSource)e.NewValue;
        }

        public static void ToggledPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var _this = (EZMTabToggleV2)sender;
            if (_this.partButton == null) return;

            _this.UpdateAfterBoolFlip();
        }

        public static void ButtonEnabledPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var _this = (EZMTabToggleV2)sender;
            // A ButtonEnabled value set before the template is applied is passed to the inner
            // button and the overlay by OnApplyTemplate.
            if (_this.partButton == null) return;

            // Disabling both stops mouse input to the inner button and shows the PART_Border
            // overlay.
            _this.partButton.IsEnabled = (bool)e.NewValue;
            SetDisabledBorder((bool)e.NewValue, _this);
        }

        //Event handlers
        private void Button_MouseDown(object sender, MouseButtonEventArgs e)
        {

        }

        private void buttonItem_MouseUp(object sender, MouseButtonEventArgs e)
        {
            RaiseClickEvent();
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

        private async void ButtonLoaded(object sender, EventArgs e)
        {
            UpdateToggleImage();
        }

        //Private Methods
        private async void UpdateAfterBoolFlip()
        {
            // The Toggled setter can call this before the template is applied, while partImage is
            // still null.
            if (partImage == null) return;

            if (Toggled == true)
            {
                partImage.Source = IdleOnImage;
            }
            else
            {
                partImage.Source = IdleOffImage;
            }
            delayAfterClickActive = true;

            // Awaiting frees the UI thread, and the rest resumes there, reading the hover state as
            // it stands then. For example, toggling on with the pointer resting on the button
            // shows IdleOnImage, then HooverImageOn two seconds later.
            await Task.Delay(2000);

            delayAfterClickActive = false;

            UpdateToggleImage();
        }
        private void UpdateToggleImage()
        {
            // Reached from the hover and Loaded handlers, which are attached only after partImage
            // is set, and from UpdateAfterBoolFlip after its null check.
            if (delayAfterClickActive) return;

            if (Toggled == true)
            {
                if (isMouseOver)
                {
                    partImage.Source = HooverImageOn;
                }
                else
                {
                    partImage.Source = IdleOnImage;
                }
            }
            else
            {
                if (isMouseOver)
                {
                    partImage.Source = HooverImageOff;
                }
                else
                {
                    partImage.Source = IdleOffImage;
                }
            }
        }

        private static void SetDisabledBorder(bool enabled, EZMTabToggleV2 sender)
        {
            // Returns until OnApplyTemplate has found PART_Border. Hidden keeps the overlay's
            // layout space while not drawing it.
            if (sender.partBorder == null) return;

            if (enabled)
                sender.partBorder.Visibility = System.Windows.Visibility.Hidden;
            else
                sender.partBorder.Visibility = System.Windows.Visibility.Visible;
        }

        public override void OnApplyTemplate()
        {
            // Removes the hover and Loaded handlers from a previous template's button before the
            // parts are looked up again.
            if (partButton != null)
            {
                partButton.MouseEnter -= Button_MouseEnter;
                partButton.MouseLeave -= Button_MouseLeave;
                partButton.MouseDown -= Button_MouseDown;
                partButton.MouseEnter -= Button_MouseEnter;
                partButton.Loaded -= ButtonLoaded;

            }

            base.OnApplyTemplate();

            partBorder = GetTemplateChild("PART_Border") as Border;
            partButton = GetTemplateChild("PART_Button") as Button;
            partImage = GetTemplateChild("PART_Image") as Image;
            partText = GetTemplateChild("PART_Text") as TextBlock;

            partButton.MouseEnter += Button_MouseEnter;
            partButton.MouseLeave += Button_MouseLeave;
            partButton.PreviewMouseDown += Button_MouseDown;
            // PreviewMouseUp tunnels, so Click is raised before the inner Button handles the
            // release, for any mouse button.
            partButton.PreviewMouseUp += buttonItem_MouseUp;
            partButton.Loaded += ButtonLoaded;
            // ButtonEnabled values set before the template existed reach the button and overlay
            // here.
            partButton.IsEnabled = ButtonEnabled;
            SetDisabledBorder(ButtonEnabled, this);
            // Starts on HooverImageOff whatever Toggled is. ButtonLoaded then draws the image for
            // the current state unless a two-second hold is running.
            partImage.Source = HooverImageOff;

        }

        //Sends Routed Event
        private void RaiseClickEvent()
        {
            RoutedEventArgs newEventArgs = new RoutedEventArgs(ClickEvent);
            RaiseEvent(newEventArgs);
        }
    }
}
