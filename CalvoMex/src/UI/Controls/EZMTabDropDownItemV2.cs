/*
 * Draws an image button whose picture reacts to the pointer and which raises a bubbling Click
 * routed event when pressed. OnApplyTemplate finds the button, image and border parts of the
 * control template. It hooks four pointer handlers to the button and copies in the image and
 * enabled values. The two property callbacks push later changes into those parts, and do nothing
 * while the image part is still missing. Each pointer handler first checks ButtonEnabled, so a
 * disabled control ignores hover and press.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace CalvoMex.UI.Controls
{
    public class EZMTabDropDownItemV2 : Control
    {
        public static readonly DependencyProperty IdleImageProperty = DependencyProperty.Register("IdleImage", typeof(ImageSource), typeof(EZMTabDropDownItemV2), new PropertyMetadata(new PropertyChangedCallback(ButtonIdleImagePropertyChanged)));
        public static readonly DependencyProperty ButtonTextProperty = DependencyProperty.Register("ButtonText", typeof(string), typeof(EZMTabDropDownItemV2));
        /// <summary>
        /// Defaults to true, so a control that never sets it starts enabled, with its overlay
        /// border hidden once the template is applied.
        /// </summary>
        public static readonly DependencyProperty ButtonEnabledProperty = DependencyProperty.Register("ButtonEnabled", typeof(bool), typeof(EZMTabDropDownItemV2), new PropertyMetadata(true, new PropertyChangedCallback(ButtonEnabledPropertyChanged)));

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

        private Button partTabButton { get; set; }

        private Image partTabImage { get; set; }

        private Border partDisabledBorder { get; set; }

        public static readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(EZMTabDropDownItemV2));

        // Provide CLR accessors for the event
        public event RoutedEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }

        /// <summary>
        /// Makes the control look up its default style under its own type, where the template with
        /// the named parts is expected.
        /// </summary>
        static EZMTabDropDownItemV2() { DefaultStyleKeyProperty.OverrideMetadata(typeof(EZMTabDropDownItemV2), new FrameworkPropertyMetadata(typeof(EZMTabDropDownItemV2))); }

        public override void OnApplyTemplate()
        {
            // A template can be applied more than once, and detaching from the previous button
            // keeps the old part from still running these handlers.
            if (partTabButton is not null)
            {
                partTabButton.MouseEnter -= Button_MouseEnter;
                partTabButton.MouseLeave -= Button_MouseLeave;
                partTabButton.PreviewMouseDown -= Button_MouseDown;
                partTabButton.PreviewMouseUp -= Button_MouseUp;
            }

            base.OnApplyTemplate();
            partTabButton = GetTemplateChild("PART_Button") as Button;
            partTabImage = GetTemplateChild("PART_Image") as Image;
            partDisabledBorder = GetTemplateChild("PART_Border") as Border;

            // Preview events are used because the Button handles the left-button press itself,
            // which would keep a plain MouseDown handler from being called.
            partTabButton.MouseEnter += Button_MouseEnter;
            partTabButton.MouseLeave += Button_MouseLeave;
            partTabButton.PreviewMouseDown += Button_MouseDown;
            partTabButton.PreviewMouseUp += Button_MouseUp;
            partTabImage.Source = IdleImage;
            // Copies in an enabled state that was set before the template existed.
            partTabImage.IsEnabled = ButtonEnabled;
            // Shows or hides the overlay border to match ButtonEnabled, for example making it
            // visible when the item was disabled before loading.
            if (partDisabledBorder is not null) { SetDisabledBorder(ButtonEnabled, this); }
        }

        private void Button_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (ReturnIfDisabled()) { return; }
            TransformGroup transformGroup = new();
            // Shrinks the image to 80 percent about its centre, and the lift is added first so it
            // is shrunk too: for a 32 by 32 image the centre moves from y 16 to 16 + 0.8 × (16 − 5
            // − 16) = 12, which is 4 pixels up rather than 5.
            ScaleTransform scale = new(0.8, 0.8, partTabImage.ActualWidth / 2, partTabImage.ActualHeight / 2);
            TranslateTransform translate = new(0, -5);
            transformGroup.Children.Add(translate);
            transformGroup.Children.Add(scale);
            partTabImage.RenderTransform = transformGroup;

            RaiseClickEvent();
        }

        /// <summary>
        /// Returns the image to the hover look after release: drop shadow and 5-pixel lift with no
        /// scale, since the pointer is still over the button.
        /// </summary>
        private void Button_MouseUp(object Sender, MouseButtonEventArgs e)
        {
            if (ReturnIfDisabled()) { return; }
            partTabImage.UseLayoutRounding = true;
            // The shadow falls at 300 degrees, 5 pixels deep, blurred 20 pixels at half opacity,
            // and the same values are used on hover.
            partTabButton.Effect = new DropShadowEffect() { Direction = 300, BlurRadius = 20, ShadowDepth = 5, Opacity = 0.5 };
            TransformGroup transformGroup = new();
            TranslateTransform translate = new(0, -5);
            transformGroup.Children.Add(translate);
            partTabImage.RenderTransform = translate;
        }

        private void Button_MouseEnter(object sender, MouseEventArgs e)
        {
            if (ReturnIfDisabled()) { return; }
            partTabImage.UseLayoutRounding = true;
            partTabButton.Effect = new DropShadowEffect() { Direction = 300, BlurRadius = 20, ShadowDepth = 5, Opacity = 0.5 };
            TransformGroup transformGroup = new();
            TranslateTransform translate = new(0, -5);
            transformGroup.Children.Add(translate);
            partTabImage.RenderTransform = translate;
        }

        /// <summary>
        /// Clears the shadow and lift. When disabled it returns early, so a lift applied while
        /// enabled stays until a later handler runs with the control enabled.
        /// </summary>
        private void Button_MouseLeave(object sender, MouseEventArgs e)
        {
            if (ReturnIfDisabled()) { return; }
            partTabButton.Effect = null;
            TransformGroup transformGroup = new();
            TranslateTransform translate = new(0, 0);
            transformGroup.Children.Add(translate);
            partTabImage.RenderTransform = translate;
        }

        private static void SetDisabledBorder(bool enabled, EZMTabDropDownItemV2 sender)
        {
            if (enabled) { sender.partDisabledBorder.Visibility = Visibility.Hidden; }
            else { sender.partDisabledBorder.Visibility = Visibility.Visible; }
        }

        private bool ReturnIfDisabled() => !ButtonEnabled;

        /// <summary>
        /// Before the template is applied partTabImage is null and the change is skipped, and
        /// OnApplyTemplate then copies IdleImage in.
        /// </summary>
        private static void ButtonIdleImagePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            EZMTabDropDownItemV2 owner = (EZMTabDropDownItemV2)sender; 
            if (owner.partTabImage is null) { return; }
            owner.partTabImage.Source = (ImageSource)e.NewValue;
        }

        /// <summary>
        /// Enables or disables the image itself, not the button, and toggles the overlay border to
        /// match.
        /// </summary>
        public static void ButtonEnabledPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            EZMTabDropDownItemV2 owner = (EZMTabDropDownItemV2)sender;
            if (owner.partTabImage is null) { return; }
            owner.partTabImage.IsEnabled = (bool)e.NewValue;
            SetDisabledBorder((bool)e.NewValue, owner);
        }
        private void RaiseClickEvent()
        {
            var newEventArgs = new RoutedEventArgs(ClickEvent);
            RaiseEvent(newEventArgs);
        }
    }
}
