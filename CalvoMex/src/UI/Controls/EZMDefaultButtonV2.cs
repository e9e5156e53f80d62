/*
 * A templated version of the same image-and-text button. Its visuals come from a control template
 * found through the default style key, and OnApplyTemplate looks up four named parts and wires
 * mouse handlers to them. ButtonEnabled, driven by an optional ICommand's CanExecute, enables the
 * inner Button and dims it behind a border, but only once the parts exist; OnApplyTemplate applies
 * the current state afterwards. Hover and press feedback replaces the inner Button's
 * RenderTransform and the image's drop shadow. A mouse release over the inner Button raises the
 * bubbling Click routed event and then runs the command.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace CalvoMex.UI.Controls
{
    public class EZMDefaultButtonV2 : System.Windows.Controls.Control
    {
        #region properties
        /// <summary>
        /// No change callback: the image is copied into the image part only in OnApplyTemplate, so
        /// a value set afterwards is not copied by this class.
        /// </summary>
        public static readonly DependencyProperty IdleImageProperty =
            DependencyProperty.Register("IdleImage", 
                typeof(ImageSource), typeof(EZMDefaultButtonV2), 
                new FrameworkPropertyMetadata(default(ImageSource)));

        
        /// <summary>
        /// No callback, and this class never reads it; the template can show it by binding to it.
        /// </summary>
        public static readonly DependencyProperty ButtonTextProperty = DependencyProperty.Register(
            "ButtonText", typeof(string), typeof(EZMDefaultButtonV2),
            new FrameworkPropertyMetadata(default(string)));
        
        /// <summary>
        /// Defaults to true, so the button starts enabled when no command is set.
        /// </summary>
        public static readonly DependencyProperty ButtonEnabledProperty = DependencyProperty.Register(
    "ButtonEnabled", typeof(bool), typeof(EZMDefaultButtonV2),
    new PropertyMetadata(true,ButtonEnabledPropertyChanged));


        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(
        "Command", typeof(ICommand), typeof(EZMDefaultButtonV2), new PropertyMetadata(OnCommandPropertyChanged));
        
        public static DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(EZMDefaultButtonV2),
                new PropertyMetadata(OnParameterChanged));
        
        /// <summary>
        /// Like the other size properties it has no callback, and this class never reads it. Its
        /// 140 default differs from the 240 used by EZMDefaultButtonControl.
        /// </summary>
        public static DependencyProperty ButtonWidthProperty =
            DependencyProperty.Register("ButtonWidth", typeof(double), typeof(EZMDefaultButtonV2),
                new PropertyMetadata(140.0));
        
        public static DependencyProperty ButtonHeightProperty =
            DependencyProperty.Register("ButtonHeight", typeof(double), typeof(EZMDefaultButtonV2),
                new PropertyMetadata(120.0));
        
        public static DependencyProperty ImageWidthProperty =
            DependencyProperty.Register("ImageWidth", typeof(double), typeof(EZMDefaultButtonV2),
                new PropertyMetadata(120.0));
       
        public static DependencyProperty ImageHeightProperty =
            DependencyProperty.Register("ImageHeight", typeof(double), typeof(EZMDefaultButtonV2),
                new PropertyMetadata(100.0));
        public static readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent("Click",
            RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(EZMDefaultButtonV2));
        public event RoutedEventHandler Click
        {
            // Handlers are stored by the routed-event system, so they receive Click raised by
            // RaiseClickEvent as it bubbles, as ancestors listening for ClickEvent do.
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }
        /// <summary>
        /// The text to display on the button.
        /// </summary>
        public string ButtonText
        {
            get => (string)GetValue(ButtonTextProperty);
            set => SetValue(ButtonTextProperty, value);
        }

        /// <summary>
        /// True if the button is enabled, false otherwise.
        /// </summary>
        public bool ButtonEnabled
        {
            get => (bool)GetValue(ButtonEnabledProperty);
            set => SetValue(ButtonEnabledProperty, value);
        }

        /// <summary>
        /// The command for this button
        /// </summary>
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        /// <summary>
        /// The parameter of the command of this button.
        /// </summary>
        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        /// <summary>
        /// The image displayed on the button.
        /// </summary>
        public ImageSource IdleImage
        {
            get => (ImageSource)GetValue(IdleImageProperty);
            set => SetValue(IdleImageProperty, value);
        }

        /// <summary>
        /// The width of the control in monitor pixel density
        /// </summary>
        public double ButtonWidth
        {
            get => (double)GetValue(ButtonWidthProperty);
            set => SetValue(ButtonWidthProperty, value);
        }

        /// <summary>
        /// The height of the control in monitor pixel density
        /// </summary>

        public double ButtonHeight
        {
            get => (double)GetValue(ButtonHeightProperty);
            set => SetValue(ButtonHeightProperty, value);
        }

        /// <summary>
        /// The width of the image in monitor pixel density
        /// </summary>
        public double ImageWidth
        {
            get => (double)GetValue(ImageWidthProperty);
            set => SetValue(ImageWidthProperty, value);
        }

        /// <summary>
        /// The Image height of the control in monitor pixel density
        /// </summary>
        public double ImageHeight
        {
            get => (double)GetValue(ImageHeightProperty);
            set => SetValue(ImageHeightProperty, value);
        }

        #endregion
        #region template parts
        /// <summary>
        /// Template parts: null until OnApplyTemplate has found them.
        /// </summary>
        private Border partMouseBorder { get; set; }
        private Button partButton { get; set; }
        private Border partBorder { get; set; }
        private Image partImage { get; set; }

        #endregion
        static EZMDefaultButtonV2()
        {
            // Makes WPF look up the style keyed by this type, which supplies the template
            // containing the named parts.
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(EZMDefaultButtonV2),
                new FrameworkPropertyMetadata(
                    typeof(EZMDefaultButtonV2)));
        }
        public override void OnApplyTemplate()
        {
            // Detaches from the parts of a previous template, so a re-applied template leaves no
            // handlers on the old elements.
            if (partButton != null)
            {
                partButton.PreviewMouseDown -= Button_MouseDown;
                partButton.PreviewMouseUp -= Button_MouseUp;
            }

            if (partBorder != null)
            {
                partMouseBorder.MouseEnter -= Button_MouseEnter;
                partMouseBorder.MouseLeave -= Button_MouseLeave;
            }
            base.OnApplyTemplate();

            partButton = this.GetTemplateChild("PART_Button") as Button;
            partImage = this.GetTemplateChild("PART_Image") as Image;
            partBorder = this.GetTemplateChild("PART_Border") as Border;
            partMouseBorder = this.GetTemplateChild("Part_MouseDetectBorder") as Border;
            partMouseBorder.MouseEnter += Button_MouseEnter;
            partMouseBorder.MouseLeave += Button_MouseLeave;
            // Preview (tunnelling) events are used because the inner Button marks left-button
            // presses as handled, which would keep bubbling mouse events from reaching these
            // handlers.
            partButton.PreviewMouseDown += Button_MouseDown;
            partButton.PreviewMouseUp += Button_MouseUp;

            // Pushes the current values into the new parts, since values set before the template
            // existed reached no element.
            partImage.Source = IdleImage;
            partButton.IsEnabled = ButtonEnabled;
            SetDisabledBorder(ButtonEnabled);
        }
        
        /// <summary>
        /// A static function to handle button enabled changes.
        /// </summary>

        public static void ButtonEnabledPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var enabled = (bool)e.NewValue;
            var obj = (EZMDefaultButtonV2)sender;
            // Before OnApplyTemplate the parts are null; the value is kept and applied there.
            if (obj.partButton == null)
                return;
            obj.partButton.IsEnabled = enabled;
            obj.SetDisabledBorder(enabled);

        }
        private static void OnCommandPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var oldCommand = (ICommand)e.OldValue;
            var newCommand = (ICommand)e.NewValue;
            EZMDefaultButtonV2 button = sender as EZMDefaultButtonV2;
            if (oldCommand != null)
                oldCommand.CanExecuteChanged -= button.CanExecuteChanged;
            if (newCommand != null)
                newCommand.CanExecuteChanged += button.CanExecuteChanged;
            // Recompute immediately instead of waiting for the new command to raise its event.
            button.RefreshCanExecute();
        }
        private void RefreshCanExecute()
        {
            // With no command the result is true; otherwise it is CanExecute for the current
            // parameter. Before the template exists, this only stores the value.
            ButtonEnabled = Command?.CanExecute(CommandParameter) ?? true;
        }
        public void CanExecuteChanged(object sender, EventArgs e)
        {
            // Queues the refresh on this control's dispatcher at the default Normal priority, so
            // it runs on the UI thread after the current work item finishes.
            Dispatcher.InvokeAsync(() => RefreshCanExecute());
        }
        private static void OnParameterChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            EZMDefaultButtonV2 button = sender as EZMDefaultButtonV2;
            button.RefreshCanExecute();

        }
        #region parts event handling
        private void Button_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (ReturnIfDisabled())
                return;
            var transformGroup = new TransformGroup();
            // Same press effect as EZMDefaultButtonControl: lift 3 pixels, then scale by 0.8 about
            // this control's centre, for a net lift of 2.4 pixels.
            var ST = new ScaleTransform(0.8, 0.8, ActualWidth / 2, ActualHeight / 2);
            var TT = new TranslateTransform(0, -3);
            transformGroup.Children.Add(TT);
            transformGroup.Children.Add(ST);
            partButton.RenderTransform = transformGroup;
        }
        private void Button_MouseUp(object Sender, MouseButtonEventArgs e)
        {
            if (ReturnIfDisabled())
                return;

            // Release of any mouse button over the inner Button acts as the click. It first
            // restores the hover shadow, here on the image, and the 3-pixel lift.
            partImage.UseLayoutRounding = true;
            partImage.Effect = new DropShadowEffect
            {
                Direction = 300,
                BlurRadius = 20,
                ShadowDepth = 5,
                Opacity = 0.5
            };
            var transformGroup = new TransformGroup();
            var TT = new TranslateTransform(0, -3);
            transformGroup.Children.Add(TT);
            partButton.RenderTransform = TT;
            // Click is raised before the command runs, and CanExecute is checked again just before
            // Execute.
            RaiseClickEvent();
            var cmd = Command;
            if (cmd != null && cmd.CanExecute(CommandParameter))
                cmd.Execute(CommandParameter);
         
        }

        /// <summary>
        /// Enter and leave come from the separate mouse-detect border part, not from the inner
        /// Button.
        /// </summary>
        private void Button_MouseEnter(object sender, MouseEventArgs e)
        {
            if (ReturnIfDisabled())
                return;

            partImage.UseLayoutRounding = true;
            partImage.Effect = new DropShadowEffect
            {
                Direction = 300,
                BlurRadius = 20,
                ShadowDepth = 5,
                Opacity = 0.5
            };
            var transformGroup = new TransformGroup();
            var TT = new TranslateTransform(0, -3);
            transformGroup.Children.Add(TT);
            partButton.RenderTransform = TT;
        }


        private void Button_MouseLeave(object sender, MouseEventArgs e)
        {
            if (ReturnIfDisabled())
                return;

            // Clears the image shadow and resets the offset to zero.
            partImage.Effect = null;
            var transformGroup = new TransformGroup();
            var TT = new TranslateTransform(0, 0);
            transformGroup.Children.Add(TT);
            partButton.RenderTransform = TT;
        }

        #endregion


        private void SetDisabledBorder(bool enabled)
        {

            // Disabled dims the inner Button to 40% opacity and shows the border part. Callers run
            // this only after partButton has been found.
            partButton.Opacity = enabled ? 1.0 : 0.4;
            partBorder.Visibility = enabled ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Checks whether the button is disabled and returns true or false if it is or not.
        /// </summary>
        private bool ReturnIfDisabled() => !ButtonEnabled;

        private void RaiseClickEvent()
        {
            // RaiseEvent sets this control as the source and bubbles Click up the element tree, so
            // ancestors can handle it too.
            RoutedEventArgs newEventArgs = new RoutedEventArgs(EZMDefaultButtonV2.ClickEvent);
            RaiseEvent(newEventArgs);
        }

    }
}
