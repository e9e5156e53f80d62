/*
 * Implements a clickable tab button that shows an image and a label and can be backed by an
 * ICommand. Change callbacks copy dependency property values into named elements from the markup:
 * the image, the label, the inner button and the disabled overlay. ButtonEnabled drives both the
 * inner button's IsEnabled and the overlay. When a command is set, the control listens to its
 * CanExecuteChanged and recomputes ButtonEnabled on a background-priority dispatcher pass, while
 * changes to the parameter, visibility or focusability recompute it immediately. Mouse handlers
 * animate the image, and a press raises Click and then runs the command.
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
    /// Represents a command button that is housed in a border. 
    /// </summary>
    public partial class EZMTabItemButton : UserControl
    {
        /// <summary>
        /// Plain CLR event invoked directly on mouse press, so only handlers attached to this event
        /// run; ClickEvent only tags the event arguments.
        /// </summary>
        public event RoutedEventHandler Click;

        public static readonly DependencyProperty IdleImageProperty = DependencyProperty.Register("IdleImage",
                    typeof(ImageSource),
                    typeof(EZMTabItemButton),
                    new PropertyMetadata(ButtonIdleImagePropertyChanged));

        /// <summary>
        /// Swapping commands moves the CanExecuteChanged subscription from the old command to the
        /// new one and then re-evaluates the enabled state.
        /// </summary>
        public static readonly DependencyProperty CommandProperty
            = DependencyProperty.Register("Command",
            typeof(ICommand),
            typeof(EZMTabItemButton),
            new PropertyMetadata(OnCommandPropertyChanged));

        /// <summary>
        /// A new parameter can change the command's CanExecute answer, so its callback re-evaluates
        /// the enabled state.
        /// </summary>
        public static DependencyProperty CommandParameterProperty =
          DependencyProperty.Register("CommandParameter",
          typeof(object),
          typeof(EZMTabItemButton),
          new PropertyMetadata(OnParameterChanged));

        /// <summary>
        /// The metadata gives no default, so the value starts as false until the constructor sets
        /// it to true.
        /// </summary>
        public static readonly DependencyProperty ButtonEnabledProperty =
            DependencyProperty.Register("ButtonEnabled",
                typeof(bool), typeof(EZMTabItemButton), new PropertyMetadata(ButtonEnabledPropertyChanged));

        public static readonly DependencyProperty ButtonTextProperty = DependencyProperty.Register(
                "ButtonText",
                typeof(string),
                typeof(EZMTabItemButton),
                new PropertyMetadata(ButtonTextPropertyChanged)
                );

        public readonly static RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent(
            "Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(EZMTabItemButton));

        public string ButtonText
        {
            get { return (string)GetValue(ButtonTextProperty); }
            set { SetValue(ButtonTextProperty, value); }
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

        public ImageSource IdleImage
        {
            get { return (ImageSource)GetValue(IdleImageProperty); }
            set { SetValue(IdleImageProperty, value); }
        }

        public bool ButtonEnabled
        {
            get { return (bool)GetValue(ButtonEnabledProperty); }
            set { SetValue(ButtonEnabledProperty, value); }
        }

        /// <summary>
        /// Setting ButtonEnabled after InitializeComponent changes it from the default false to
        /// true. That change fires the callback, which enables the inner button and collapses the
        /// disabled overlay.
        /// </summary>
        public EZMTabItemButton()
        {
            InitializeComponent();
            ButtonEnabled = true;
        }

        /// <summary>
        /// With no command, ButtonEnabled is left as it is, so it can still be set by hand. With a
        /// command, it becomes whatever CanExecute returns for the current CommandParameter.
        /// </summary>
        private void RefreshCanExecute()
        {
            if (Command == null) return;
            this.ButtonEnabled = Command?.CanExecute(this.CommandParameter) ?? true;
        }

        private static void OnCommandPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ICommand oldCommand = (ICommand)e.OldValue;
            ICommand newCommand = (ICommand)e.NewValue;
            var EZMbutton = ((EZMTabItemButton)sender);

            // Unsubscribing from the old command stops it from driving this control after it is
            // replaced.
            if (oldCommand != null)
                oldCommand.CanExecuteChanged -= EZMbutton.CanExecuteChanged;

            if (newCommand != null)
                newCommand.CanExecuteChanged += EZMbutton.CanExecuteChanged;

            EZMbutton.RefreshCanExecute();
        }

        private static void OnParameterChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as EZMTabItemButton).RefreshCanExecute();
        }

        private static void ButtonIdleImagePropertyChanged(
            DependencyObject sender, 
            DependencyPropertyChangedEventArgs e)
        {
            var Sender = (EZMTabItemButton)sender;

            Sender.ButtonImage.Source = (ImageSource)e.NewValue;
        }

        public static void ButtonEnabledPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var Sender = (EZMTabItemButton)sender;
            var NewValue = (bool)e.NewValue;

            Sender.TabButton.IsEnabled = NewValue;
            Sender.SetDisabledBorder(NewValue);
        }

        public static void ButtonTextPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var Sender = (EZMTabItemButton)sender;

            Sender.ButtonTextLabel.Text = (string)e.NewValue;
        }

        /// <summary>
        /// Subscribed to the command's CanExecuteChanged, so the sender is the command, not this
        /// control.
        /// </summary>
        public void CanExecuteChanged(object sender, EventArgs e)
        {
            // IMPORTANT WPF BUG WORK AROUND!! 
            // Giving focus to a disabled control can cause WPF 4.0 to lock up.
            // The accepted workaround is to invoke the the CanExecuteChanged on a Background Dispatcher Thread
            // This seems to give WPF the time necessary to properly disable the focus on disabled 
            // controls.  It also means that the focus visual may be lost, but, the control creates
            // its own animation so this is OK.
            this.Dispatcher.InvokeAsync(RefreshCanExecute,
                System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Changes the position of the tab button.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Walks up from the inner Button through its parent Grid to reach the owning control.
            // This assumes the button sits directly in a Grid that is the control's content,
            // otherwise the casts throw.
            EZMTabItemButton EZMbutton = ((EZMTabItemButton)((Grid)((Button)sender).Parent).Parent);

            if (ReturnIfDisabled())
                return;

            // The children apply in order: first a 5-pixel lift, then a 0.8 scale about the image
            // centre. The lift is therefore scaled too, and a point at the centre ends up 4 pixels
            // higher.
            TransformGroup tg = new TransformGroup();
            ScaleTransform STransform = new ScaleTransform(0.8, 0.8, ButtonImage.ActualWidth / 2.0, ButtonImage.ActualHeight / 2.0);
            TranslateTransform translateTransform = new TranslateTransform(0, -5);

            tg.Children.Add(translateTransform);
            tg.Children.Add(STransform);

            ButtonImage.RenderTransform = tg;

            if (Click != null)
            {
                // Raised before the command runs, so Click handlers see the state from before
                // execution.
                Click(this, new RoutedEventArgs(EZMTabItemButton.ClickEvent, this));
            }

            var EZMCommand = EZMbutton.Command;
            // CanExecute is checked again here because the ButtonEnabled refresh is deferred and
            // can lag behind the command's real state.
            if (EZMCommand != null && EZMCommand.CanExecute(this.CommandParameter))
            {
                EZMCommand.Execute(this.CommandParameter);
            }
        }

        /// <summary>
        /// Releasing the mouse restores the hover look: the drop shadow and the 5-pixel lift
        /// without the press scale.
        /// </summary>
        private void Button_MouseUp(object Sender, MouseButtonEventArgs e)
        {
            if (ReturnIfDisabled())
                return;

            ButtonImage.UseLayoutRounding = true;

            TabButton.Effect = new DropShadowEffect() { Direction = 300, BlurRadius = 20, ShadowDepth = 5, Opacity = 0.5 };

            TransformGroup tg = new TransformGroup();
            TranslateTransform translateTransform = new TranslateTransform(0, -5);

            tg.Children.Add(translateTransform);

            ButtonImage.RenderTransform = translateTransform;
        }

        /// <summary>
        /// Hovering lifts the image 5 pixels and adds a drop shadow. Leaving removes both, and
        /// disabled buttons ignore all three mouse effects.
        /// </summary>
        private void Button_MouseEnter(object sender, MouseEventArgs e)
        {
            if (ReturnIfDisabled())
                return;

            ButtonImage.UseLayoutRounding = true;

            TabButton.Effect = new DropShadowEffect() { Direction = 300, BlurRadius = 20, ShadowDepth = 5, Opacity = 0.5 };

            TransformGroup tg = new TransformGroup();
            TranslateTransform translateTransform = new TranslateTransform(0, -5);

            tg.Children.Add(translateTransform);

            ButtonImage.RenderTransform = translateTransform;
        }

        private void Button_MouseLeave(object sender, MouseEventArgs e)
        {
            if (ReturnIfDisabled())
                return;

            TabButton.Effect = null;

            TransformGroup tg = new TransformGroup();
            TranslateTransform translateTransform = new TranslateTransform(0, 0);

            tg.Children.Add(translateTransform);

            ButtonImage.RenderTransform = translateTransform;
        }

        /// <summary>
        /// Sets a border and its visibility to encapsulate
        /// the button when it is disabled.
        /// </summary>
        /// <param name="enabled"></param>
        private void SetDisabledBorder(bool enabled)
        {
            // The overlay is shown only while the button is disabled.
            this.BtnDisabledBorder.Visibility = enabled ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Returns true if the button is disabled.
        /// </summary>
        /// <returns></returns>
        private bool ReturnIfDisabled()
        {
            return !ButtonEnabled;
        }

        /// <summary>
        /// Changes in visibility or focusability trigger an immediate re-check of the command's
        /// CanExecute.
        /// </summary>
        private void TabButton_IsVisibleChanged(
            object sender,
            DependencyPropertyChangedEventArgs e)
        {
            var Sender = (EZMTabItemButton)sender;
            Sender.RefreshCanExecute();
        }

        private void UserControl_FocusableChanged(
            object sender,
            DependencyPropertyChangedEventArgs e)
        {
            var Sender = (EZMTabItemButton)sender;
            Sender.RefreshCanExecute();
        }

        private void UserControl_IsVisibleChanged(
            object sender,
            DependencyPropertyChangedEventArgs e)
        {
            var Sender = (EZMTabItemButton)sender;
            Sender.RefreshCanExecute();
        }
    }
}
