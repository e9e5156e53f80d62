/*
 * Draws an image button that opens a flyout from its control template when pressed, with the same
 * pointer-driven image effects as the single item. OnApplyTemplate looks up the button, image,
 * border and flyout parts, attaches four pointer handlers and copies in IdleImage and
 * ButtonEnabled. The property callbacks forward later changes to those parts and skip them while
 * the template is not yet applied. Here ButtonEnabled switches the Button itself. A disabled
 * control ignores hover and press, so the flyout is not opened.
 */
using DevExpress.Xpf.Editors.Flyout;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace CalvoMex.UI.Controls
{
    public class EZMTabDropDownV2 : Control
    {
        public static readonly DependencyProperty IdleImageProperty = DependencyProperty.Register("IdleImage", typeof(ImageSource), typeof(EZMTabDropDownV2), new PropertyMetadata(new PropertyChangedCallback(ButtonIdleImagePropertyChanged)));
        public static readonly DependencyProperty ButtonTextProperty = DependencyProperty.Register("ButtonText", typeof(string), typeof(EZMTabDropDownV2));
        public static readonly DependencyProperty ButtonEnabledProperty = DependencyProperty.Register("ButtonEnabled", typeof(bool), typeof(EZMTabDropDownV2), new PropertyMetadata(true, new PropertyChangedCallback(ButtonEnabledPropertyChanged)));
        /// <summary>
        /// No default value is registered. The constructor gives each instance its own collection,
        /// because a collection set as the registered default would be shared by every instance.
        /// </summary>
        public static readonly DependencyProperty MenuItemsProperty = DependencyProperty.Register("MenuItems", typeof(Collection<object>), typeof(EZMTabDropDownV2));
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

        private Button partTabButton { get; set; }

        private Image partTabImage { get; set; }

        private Border partDisabledBorder { get; set; }

        private ItemsControl partItemsControl { get; set; }

        /// <summary>
        /// May be missing from a template, and the press handler checks for null before opening it.
        /// </summary>
        private FlyoutControl partFlyout { get; set; }

        public EZMTabDropDownV2() { MenuItems = new Collection<object>(); }
        static EZMTabDropDownV2() { DefaultStyleKeyProperty.OverrideMetadata(typeof(EZMTabDropDownV2), new FrameworkPropertyMetadata(typeof(EZMTabDropDownV2))); }

        public override void OnApplyTemplate()
        {
            // Handlers are removed from a previous template's button so a reapplied template does
            // not leave them on the old part.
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
            partFlyout = GetTemplateChild("PART_Flyout") as FlyoutControl;

            // Preview events are used because the Button handles the left-button press itself,
            // which would keep a plain MouseDown handler from being called.
            partTabButton.MouseEnter += Button_MouseEnter;
            partTabButton.MouseLeave += Button_MouseLeave;
            partTabButton.PreviewMouseDown += Button_MouseDown;
            partTabButton.PreviewMouseUp += Button_MouseUp;
            partTabImage.Source = IdleImage;
            // ButtonEnabled may also have been set before the template existed.
            partTabButton.IsEnabled = ButtonEnabled;
            // SetDisabledBorder tolerates a template without a border part.
            SetDisabledBorder(ButtonEnabled, this);
        }

        private static void ButtonIdleImagePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            EZMTabDropDownV2 owner = (EZMTabDropDownV2)sender; 
            // Skipped before the template is applied, and OnApplyTemplate copies IdleImage in
            // later.
            if (owner.partTabImage is null) { return; }
            owner.partTabImage.Source = (ImageSource)e.NewValue;
        }

        public static void ButtonEnabledPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            EZMTabDropDownV2 owner = (EZMTabDropDownV2)sender;
            // Before the template is applied there is no button yet. OnApplyTemplate copies the
            // value later.
            if (owner.partTabButton is null) { return; }
            // Disabling the Button stops it receiving mouse input, on top of the ButtonEnabled
            // guard in each pointer handler.
            owner.partTabButton.IsEnabled = (bool)e.NewValue;
            SetDisabledBorder((bool)e.NewValue, owner);
        }

        private void Button_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (ReturnIfDisabled()) { return; }
            TransformGroup transformGroup = new();
            // The lift is applied first and then the image is scaled to 80 percent about its
            // centre. The lift is scaled too, so a 32-pixel-high image's centre ends at y 16 + 0.8
            // × (11 − 16) = 12, which is 4 pixels up.
            ScaleTransform scale = new(0.8, 0.8, partTabImage.ActualWidth / 2, partTabImage.ActualHeight / 2);
            TranslateTransform translate = new(0, -5);
            transformGroup.Children.Add(translate);
            transformGroup.Children.Add(scale);
            partTabImage.RenderTransform = transformGroup;

            // The flyout opens on press rather than on release, and this control raises no Click
            // event.
            if (partFlyout is not null) { partFlyout.IsOpen = true; }
        }

        /// <summary>
        /// Restores the hover look after release: shadow and 5-pixel lift, no scale.
        /// </summary>
        private void Button_MouseUp(object Sender, MouseButtonEventArgs e)
        {
            if (ReturnIfDisabled()) { return; }
            partTabImage.UseLayoutRounding = true;
            // Shadow at 300 degrees, 5 pixels deep, 20-pixel blur, half opacity, and hover uses
            // the same values.
            partTabButton.Effect = new System.Windows.Media.Effects.DropShadowEffect() { Direction = 300, BlurRadius = 20, ShadowDepth = 5, Opacity = 0.5 };
            TransformGroup transformGroup = new();
            TranslateTransform translate = new(0, -5);
            transformGroup.Children.Add(translate);
            partTabImage.RenderTransform = translate;
        }

        private void Button_MouseEnter(object sender, MouseEventArgs e)
        {
            if (ReturnIfDisabled()) { return; }
            partTabImage.UseLayoutRounding = true;
            partTabButton.Effect = new System.Windows.Media.Effects.DropShadowEffect() { Direction = 300, BlurRadius = 20, ShadowDepth = 5, Opacity = 0.5 };
            TransformGroup transformGroup = new();
            TranslateTransform translate = new(0, -5);
            transformGroup.Children.Add(translate);
            partTabImage.RenderTransform = translate;
        }

        private void Button_MouseLeave(object sender, MouseEventArgs e)
        {
            // When disabled this returns early, so a lift and shadow applied while enabled stay
            // until the control is enabled and the pointer moves again.
            if (ReturnIfDisabled()) { return; }
            partTabButton.Effect = null;
            TransformGroup transformGroup = new();
            TranslateTransform translate = new(0, 0);
            transformGroup.Children.Add(translate);
            partTabImage.RenderTransform = translate;
        }

        private static void SetDisabledBorder(bool enabled, EZMTabDropDownV2 sender)
        {
            // Lets templates leave out the border part while the enabled state still reaches the
            // button.
            if (sender.partDisabledBorder is null) { return; }

            if (enabled) { sender.partDisabledBorder.Visibility = Visibility.Hidden; }
            else { sender.partDisabledBorder.Visibility = Visibility.Visible; }
        }

        private bool ReturnIfDisabled() => !ButtonEnabled;
    }
}
