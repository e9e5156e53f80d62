/*
 * A templated toggle button whose template must supply PART_Button, PART_Image and PART_Border.
 * Pressing the template button flips Toggled and raises Checked or Unchecked. It shows one of four
 * images, chosen by Toggled and by whether the pointer is over the button. After each flip, the
 * idle image for the new state is held for two seconds before hover images apply again.
 * ButtonEnabled controls the inner button's IsEnabled and opacity and shows the border overlay
 * when disabled. Property callbacks do nothing until OnApplyTemplate has found the parts, so
 * OnApplyTemplate reapplies the current values.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace CalvoMex.UI.Controls
{
    [TemplatePart(Name = "PART_Button", Type = typeof(Button))]
    [TemplatePart(Name = "PART_Image", Type = typeof(Image))]
    [TemplatePart(Name = "PART_Border", Type = typeof(Border))]
    public class EZMToggleButtonV2 : Control
    {
        #region Dependency Properties

        /// <summary>
        /// Two-way by default, so a flip caused by a click is written back to a bound source; the
        /// callback runs on every change, whether it comes from a click, from code or from a
        /// binding.
        /// </summary>
        public static readonly DependencyProperty ToggledProperty =
            DependencyProperty.Register("Toggled", typeof(bool), typeof(EZMToggleButtonV2),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, ButtonToggleStateChanged));
        public bool Toggled
        {
            get { return (bool)GetValue(ToggledProperty); }
            set { SetValue(ToggledProperty, value); }
        }

        /// <summary>
        /// Defaults to true; a change made before the template is applied is picked up by
        /// OnApplyTemplate.
        /// </summary>
        public static readonly DependencyProperty ButtonEnabledProperty =
        DependencyProperty.Register("ButtonEnabled", typeof(bool), typeof(EZMToggleButtonV2),
            new PropertyMetadata(true, ButtonEnabledPropertyChanged));
        public bool ButtonEnabled
        {
            get { return (bool)GetValue(ButtonEnabledProperty); }
            set { SetValue(ButtonEnabledProperty, value); }
        }
        public static readonly DependencyProperty IdleOffImageProperty =
        DependencyProperty.Register("IdleOffImage", typeof(ImageSource), typeof(EZMToggleButtonV2),
            new PropertyMetadata(IdleOffImagePropertyChanged));
        public ImageSource IdleOnImage
        {
            get { return (ImageSource)GetValue(IdleOnImageProperty); }
            set { SetValue(IdleOnImageProperty, value); }
        }
        public static readonly DependencyProperty IdleOnImageProperty =
        DependencyProperty.Register("IdleOnImage", typeof(ImageSource), typeof(EZMToggleButtonV2),
            new PropertyMetadata(IdleOnImagePropertyChanged));
        public ImageSource IdleOffImage
        {
            get { return (ImageSource)GetValue(IdleOffImageProperty); }
            set { SetValue(IdleOffImageProperty, value); }
        }
        /// <summary>
        /// The two hover images are used only while the pointer is over PART_Button; the two idle
        /// images are used otherwise.
        /// </summary>
        public static readonly DependencyProperty HooverImageOnProperty =
        DependencyProperty.Register("HooverImageOn", typeof(ImageSource), typeof(EZMToggleButtonV2),
            new PropertyMetadata(HooverOnImagePropertyChanged));
        public ImageSource HooverImageOn
        {
            get { return (ImageSource)GetValue(HooverImageOnProperty); }
            set { SetValue(HooverImageOnProperty, value); }
        }
        public static readonly DependencyProperty HooverImageOffProperty =
        DependencyProperty.Register("HooverImageOff", typeof(ImageSource), typeof(EZMToggleButtonV2),
            new PropertyMetadata(HooverOffImagePropertyChanged));
        public ImageSource HooverImageOff
        {
            get { return (ImageSource)GetValue(HooverImageOffProperty); }
            set { SetValue(HooverImageOffProperty, value); }
        }

        #endregion
        #region Events

        /// <summary>
        /// Like Unchecked, these are plain CLR events; the routed event objects only label the
        /// event arguments.
        /// </summary>
        public static readonly RoutedEvent CheckedEvent =
            EventManager.RegisterRoutedEvent("Checked", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(EZMToggleButtonV2));

        public event RoutedEventHandler Checked;


        public static readonly RoutedEvent UncheckedEvent =
            EventManager.RegisterRoutedEvent("Unchecked", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(EZMToggleButtonV2));

        public event RoutedEventHandler Unchecked;

        #endregion


        private Border partBorder { get; set; }
        /// <summary>
        /// Set by MouseEnter and MouseLeave on PART_Button and read by UpdateToggleImage.
        /// </summary>
        bool isMouseOver = false;
        private Button partButton { get; set; }
        private Image partImage { get; set; }

        public EZMToggleButtonV2()
        {
            // The template parts are still null here, so this call returns without effect; the
            // real state is set in OnApplyTemplate.
            SetDisabledBorder(true);
        }

        static EZMToggleButtonV2()
        {
            // Points the control at its default theme style, which must provide the template
            // containing the named parts.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(EZMToggleButtonV2),
                new FrameworkPropertyMetadata(typeof(EZMToggleButtonV2)));
        }

        public override void OnApplyTemplate()
        {
            // Detaches from the previous template's button, so a reapplied template does not leave
            // handlers on an element that is no longer used.
            if(partButton != null)
            {
                partButton.MouseEnter -= Button_MouseEnter;
                partButton.MouseLeave -= Button_MouseLeave;
                partButton.PreviewMouseDown -= Button_MouseDown;
            }
            base.OnApplyTemplate();

            partButton = GetTemplateChild("PART_Button") as Button;
            partImage = GetTemplateChild("PART_Image") as Image;
            partBorder = GetTemplateChild("PART_Border") as Border;

            // The template must contain a Button named PART_Button; these lines dereference it
            // without a check.
            partButton.MouseEnter += Button_MouseEnter;
            partButton.MouseLeave += Button_MouseLeave;
            partButton.PreviewMouseDown += Button_MouseDown;

            // Brings the image, enabled state and overlay in line with values that may have been
            // set before the parts existed.
            UpdateToggleImage();
            partButton.IsEnabled = ButtonEnabled;
            SetDisabledBorder(ButtonEnabled);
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
        /// Hooked to PreviewMouseDown, so the toggle happens on the press of any mouse button, not
        /// on release.
        /// </summary>
        private void Button_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!ButtonEnabled)
                return;
            // Assigning Toggled runs ButtonToggleStateChanged at once, so the image swap starts
            // before Checked or Unchecked is raised.
            this.Toggled = !Toggled;
            if (Toggled)
                Checked?.Invoke(this, new RoutedEventArgs(CheckedEvent, this));
            else
                Unchecked?.Invoke(this, new RoutedEventArgs(UncheckedEvent, this));
        }

        /// <summary>
        /// While true, UpdateToggleImage returns early, which keeps hover changes from replacing
        /// the post-click image.
        /// </summary>
        bool delayAfterClickActive = false;
        /// <summary>
        /// Example: the pointer hovers an off button and it is pressed. IdleOnImage is shown for
        /// 2000 ms, and then HooverImageOn is shown if the pointer is still over the button. This
        /// is async void, so callers do not wait for the delay.
        /// </summary>
        private async void UpdateAfterBoolFlip()
        {
            if (partImage == null)
                return;
            if (Toggled)
                partImage.Source = IdleOnImage;
            else
                partImage.Source = IdleOffImage;

            delayAfterClickActive = true;
            await Task.Delay(2000);
            delayAfterClickActive = false;

            UpdateToggleImage();
        }

        /// <summary>
        /// Picks the image from Toggled and isMouseOver: on with hover gives HooverImageOn, on
        /// without hover gives IdleOnImage, and the off state uses the two off images.
        /// </summary>
        private void UpdateToggleImage()
        {
            if (delayAfterClickActive)
                return;
            if (partImage == null)
                return;

            if(Toggled) //IF WE ARE IN TOGGLED "ON" STATE
            {
                if (isMouseOver)
                    partImage.Source = HooverImageOn;
                else
                    partImage.Source = IdleOnImage;
            }
            else //IF WE ARE IN "OFF" STATE
            {
                if (isMouseOver)
                    partImage.Source = HooverImageOff;
                else
                    partImage.Source = IdleOffImage;
            }
        }


        public static void ButtonToggleStateChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as EZMToggleButtonV2).UpdateAfterBoolFlip();
        }
        /// <summary>
        /// Ignored until the template is applied, because partButton is still null; OnApplyTemplate
        /// then uses the current value.
        /// </summary>
        public static void ButtonEnabledPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            EZMToggleButtonV2 target = sender as EZMToggleButtonV2;
            if (target.partButton == null) return;
            target.partButton.IsEnabled = (bool)e.NewValue;
            target.SetDisabledBorder((bool)e.NewValue);
        }
        public static void IdleOffImagePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as EZMToggleButtonV2).UpdateToggleImage();
        }
        public static void IdleOnImagePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as EZMToggleButtonV2).UpdateToggleImage();
        }
        public static void HooverOffImagePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as EZMToggleButtonV2).UpdateToggleImage();
        }
        public static void HooverOnImagePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as EZMToggleButtonV2).UpdateToggleImage();
        }

        /// <summary>
        /// When enabled, the opacity is 1.0 and the border is collapsed; when disabled, the opacity
        /// is 0.4 and the border is shown over the button.
        /// </summary>
        private void SetDisabledBorder(bool enabled)
        {
            if (partBorder == null)
                return;
            partButton.Opacity = enabled ? 1.0 : 0.4;
            partBorder.Visibility = enabled ? Visibility.Collapsed : Visibility.Visible;
        }


    }
}
