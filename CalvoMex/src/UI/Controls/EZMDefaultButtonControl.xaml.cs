/*
 * Code-behind for a button built in XAML that shows an image and text. Each dependency property's
 * change callback copies its value straight into a named element (Btn, BtnImageSource, BtnText,
 * BtnDisabledBorder), so those elements must exist before any property is set. A bound ICommand
 * drives ButtonEnabled through its CanExecuteChanged event. ButtonEnabled in turn enables Btn and
 * shows or hides the disabled overlay. Mouse handlers replace Btn's RenderTransform and drop
 * shadow to show hover and press. A click raises Click and then runs the command, and all of these
 * handlers do nothing while ButtonEnabled is false.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Controls;

namespace CalvoMex.UI.Controls
{
    /// <summary>
    /// Interaction logic for EZMDefaultButtonControl.xaml
    /// </summary>
    public partial class EZMDefaultButtonControl : UserControl
    {
        /// <summary>
        /// Registered without a default, so IdleImage starts as null; the callback first copies an
        /// image into BtnImageSource when a value is set.
        /// </summary>
        public static readonly DependencyProperty IdleImageProperty = DependencyProperty.Register(
    "IdleImage", typeof(ImageSource), typeof(EZMDefaultButtonControl),
     new PropertyMetadata(new PropertyChangedCallback(ButtonIdleImagePropertyChanged)));

        public static readonly DependencyProperty ButtonTextProperty = DependencyProperty.Register(
    "ButtonText", typeof(string), typeof(EZMDefaultButtonControl),
    new PropertyMetadata(ButtonTextPropertyChanged));

        /// <summary>
        /// The bool default is false; the constructor sets it to true, which fires the callback and
        /// enables Btn.
        /// </summary>
        public static readonly DependencyProperty ButtonEnabledProperty = DependencyProperty.Register(
    "ButtonEnabled", typeof(bool), typeof(EZMDefaultButtonControl),
    new PropertyMetadata(ButtonEnabledPropertyChanged));

        /// <summary>
        /// Changing the command moves this control's CanExecuteChanged subscription from the old
        /// command to the new one and recomputes ButtonEnabled at once.
        /// </summary>
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(
    "Command", typeof(ICommand), typeof(EZMDefaultButtonControl), new PropertyMetadata(OnCommandPropertyChanged));
        /// <summary>
        /// A new parameter also recomputes ButtonEnabled, because CanExecute is always asked with
        /// the current parameter.
        /// </summary>
        public static DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(EZMDefaultButtonControl),
                new PropertyMetadata(OnParameterChanged));
        /// <summary>
        /// Change callbacks run only when a set value differs from the previous one, so the 240
        /// default is never copied into Btn.Width by OnButtonWidthChanged; the same holds for the
        /// other size properties and their defaults.
        /// </summary>
        public static DependencyProperty ButtonWidthProperty =
            DependencyProperty.Register("ButtonWidth", typeof(double), typeof(EZMDefaultButtonControl),
                new PropertyMetadata(240.0, OnButtonWidthChanged));
        public static DependencyProperty ButtonHeightProperty =
            DependencyProperty.Register("ButtonHeight", typeof(double), typeof(EZMDefaultButtonControl),
                new PropertyMetadata(120.0, OnButtonHeightChanged));
        public static DependencyProperty ImageWidthProperty =
            DependencyProperty.Register("ImageWidth", typeof(double), typeof(EZMDefaultButtonControl),
                new PropertyMetadata(120.0, OnImageWidthChanged));
        public static DependencyProperty ImageHeightProperty =
            DependencyProperty.Register("ImageHeight", typeof(double), typeof(EZMDefaultButtonControl),
                new PropertyMetadata(100.0, OnImageHeightChanged));
        /// <summary>
        /// Registered as a bubbling routed event; in this class it only names the RoutedEvent
        /// carried by the args passed to Click.
        /// </summary>
        public static readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent("Click",
            RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(EZMDefaultButtonControl));
        /// <summary>
        /// Plain delegate event: Btn_Click calls its handlers directly instead of raising them
        /// through the element tree.
        /// </summary>
        public event RoutedEventHandler Click;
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
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }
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



        public EZMDefaultButtonControl()
        {
            // Must run first, because the ButtonEnabled callback triggered next writes to Btn and
            // BtnDisabledBorder.
            InitializeComponent();
            // Changing from the false default to true fires ButtonEnabledPropertyChanged, which
            // enables Btn and collapses the overlay.
            ButtonEnabled = true;
            SetDisabledBorder(ButtonEnabled);
        }

        private void RefreshCanExecute()
        {
            // With no command the button stays enabled. Otherwise it follows CanExecute for the
            // current CommandParameter, so a command whose CanExecute returns false for null keeps
            // the button disabled until a parameter is supplied.
            ButtonEnabled = Command?.CanExecute(CommandParameter) ?? true;
        }

        private static void ButtonIdleImagePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var obj = (EZMDefaultButtonControl)sender;
            var idleImage = (ImageSource)e.NewValue;

            obj.BtnImageSource.Source = idleImage;
        }

        /// <summary>
        /// A static function to handle button text changes.
        /// </summary>
        public static void ButtonTextPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var obj = (EZMDefaultButtonControl)sender;
            var text = (string)e.NewValue;

            obj.BtnText.Text = text;
        }

        /// <summary>
        /// A static function to handle button enabled changes.
        /// </summary>
        public static void ButtonEnabledPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var enabled = (bool)e.NewValue;
            var obj = (EZMDefaultButtonControl)sender;
            // Btn.IsEnabled blocks Btn's own click, while ButtonEnabled also gates the mouse
            // handlers through ReturnIfDisabled.
            obj.Btn.IsEnabled = enabled;
            obj.SetDisabledBorder(enabled);

        }


        private static void OnCommandPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var oldCommand = (ICommand)e.OldValue;
            var newCommand = (ICommand)e.NewValue;
            EZMDefaultButtonControl button = sender as EZMDefaultButtonControl;
            // Detaching the old command first stops it from toggling this control after it has
            // been replaced.
            if (oldCommand != null)
                oldCommand.CanExecuteChanged -= button.CanExecuteChanged;
            if (newCommand != null)
                newCommand.CanExecuteChanged += button.CanExecuteChanged;
            // Recompute immediately instead of waiting for the new command to raise its event.
            button.RefreshCanExecute();
        }
        private static void OnButtonWidthChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var button = (EZMDefaultButtonControl)sender;
            button.Btn.Width = (double)e.NewValue;
        }

        private static void OnButtonHeightChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var button = (EZMDefaultButtonControl)sender;
            button.Btn.Height = (double)e.NewValue;
        }

        private static void OnImageWidthChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var button = (EZMDefaultButtonControl)sender;
            button.BtnImageSource.Width = (double)e.NewValue;
        }

        private static void OnImageHeightChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var button = (EZMDefaultButtonControl)sender;
            button.BtnImageSource.Height = (double)e.NewValue;
        }

        public void CanExecuteChanged(object sender, EventArgs e)
        {
            // Posts the refresh to this control's dispatcher at Background priority. It runs on
            // the UI thread whichever thread raised the event, and only after pending
            // higher-priority work such as input and rendering.
            Dispatcher.InvokeAsync(() => RefreshCanExecute(), System.Windows.Threading.DispatcherPriority.Background);
        }


        private static void OnParameterChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            EZMDefaultButtonControl button = sender as EZMDefaultButtonControl;
            button.RefreshCanExecute();

        }

        private void Button_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (ReturnIfDisabled())
                return;
            // TransformGroup applies its children in order: a point is first lifted 3 pixels, then
            // scaled by 0.8 about this control's centre (its ActualWidth/ActualHeight, not Btn's).
            // With ActualHeight 120, the top edge y=0 maps to 60 + 0.8 × (0 − 3 − 60) = 9.6, a net
            // lift of 2.4 pixels.
            var transformGroup = new TransformGroup();
            var ST = new ScaleTransform(0.8, 0.8, ActualWidth / 2, ActualHeight / 2);
            var TT = new TranslateTransform(0, -3);
            transformGroup.Children.Add(TT);
            transformGroup.Children.Add(ST);
            Btn.RenderTransform = transformGroup;
        }
        private void Button_MouseUp(object Sender, MouseButtonEventArgs e)
        {
            if (ReturnIfDisabled())
                return;

            // Release replaces the pressed scale with the 3-pixel hover lift and restores the
            // hover shadow, returning the button to its hover look.
            BtnImageSource.UseLayoutRounding = true;
            // Direction is in degrees counter-clockwise from the right, so 300 casts the shadow
            // below and slightly to the right.
            Btn.Effect = new DropShadowEffect
            {
                Direction = 300,
                BlurRadius = 20,
                ShadowDepth = 5,
                Opacity = 0.5
            };
            var transformGroup = new TransformGroup();
            var TT = new TranslateTransform(0, -3);
            transformGroup.Children.Add(TT);
            Btn.RenderTransform = TT;
        }

        /// <summary>
        /// Hover uses the same shadow and 3-pixel lift as the release state.
        /// </summary>
        private void Button_MouseEnter(object sender, MouseEventArgs e)
        {
            if (ReturnIfDisabled())
                return;

            BtnImageSource.UseLayoutRounding = true;
            Btn.Effect = new DropShadowEffect
            {
                Direction = 300,
                BlurRadius = 20,
                ShadowDepth = 5,
                Opacity = 0.5
            };
            var transformGroup = new TransformGroup();
            var TT = new TranslateTransform(0, -3);
            transformGroup.Children.Add(TT);
            Btn.RenderTransform = TT;
        }


        private void Button_MouseLeave(object sender, MouseEventArgs e)
        {
            if (ReturnIfDisabled())
                return;

            // Leaving clears the shadow and resets the offset to zero.
            Btn.Effect = null;
            var transformGroup = new TransformGroup();
            var TT = new TranslateTransform(0, 0);
            transformGroup.Children.Add(TT);
            Btn.RenderTransform = TT;
        }
        private void Btn_Click(object sender, RoutedEventArgs e)
        {
            if (ReturnIfDisabled())
                return;

            // Click handlers run before the command, with this control as the source.
            Click?.Invoke(this, new RoutedEventArgs(EZMDefaultButtonControl.ClickEvent, this));

            var cmd = Command;
            // CanExecute is checked again at click time, since it may have changed after the last
            // refresh.
            if (cmd != null && cmd.CanExecute(CommandParameter))
                cmd.Execute(CommandParameter);
        }


        private void SetDisabledBorder(bool enabled)
        {
            // BtnDisabledBorder is visible only while the button is disabled.
            BtnDisabledBorder.Visibility = enabled ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Checks whether the button is disabled and returns true or false if it is or not.
        /// </summary>
        private bool ReturnIfDisabled() => !ButtonEnabled;


    }
}
