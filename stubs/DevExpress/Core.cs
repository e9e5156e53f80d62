// Stand-in for DevExpress.Xpf.Core (DevExpress 22.1): the windows, tab control, message box, theme
// manager and splash screen that the project uses, as plain WPF types. Themes are not drawn: the
// theme name set on an element is kept.
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace DevExpress.Xpf.Core
{
    public class DXWindow : Window
    {
    }

    public class ThemedWindow : Window
    {
    }

    public class DXTabControl : TabControl
    {
        public DXTabItem SelectedTabItem
        {
            get { return SelectedItem as DXTabItem; }
            set { SelectedItem = value; }
        }
    }

    public class DXTabItem : TabItem
    {
    }

    /// <summary>Hands on to System.Windows.MessageBox.</summary>
    public class DXMessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            return MessageBox.Show(messageBoxText);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption)
        {
            return MessageBox.Show(messageBoxText, caption);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            return MessageBox.Show(messageBoxText, caption, button);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return MessageBox.Show(messageBoxText, caption, button, icon);
        }

        public static MessageBoxResult Show(Window owner, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return owner == null
                ? MessageBox.Show(messageBoxText, caption, button, icon)
                : MessageBox.Show(owner, messageBoxText, caption, button, icon);
        }
    }

    /// <summary>A theme, known by its name (the assembly of its resources and its category are not kept).</summary>
    public class Theme
    {
        public Theme(string name, string assemblyName, string category)
        {
            Name = name;
        }

        public Theme(string name, string assemblyName, string category, Uri smallGlyph, Uri largeGlyph, Uri svgGlyph)
            : this(name, assemblyName, category)
        {
        }

        public string Name { get; }
    }

    /// <summary>Keeps the theme name set on an element (an inherited attached property).</summary>
    public static class ThemeManager
    {
        public static readonly DependencyProperty ThemeNameProperty = DependencyProperty.RegisterAttached(
            "ThemeName", typeof(string), typeof(ThemeManager),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        public static void SetThemeName(DependencyObject element, string themeName)
        {
            element.SetValue(ThemeNameProperty, themeName);
        }

        public static void SetTheme(DependencyObject element, Theme theme)
        {
            SetThemeName(element, theme?.Name);
        }
    }

    /// <summary>
    /// Shows the splash screen of the given type in a window of its own, on a thread of its own so it
    /// keeps drawing while the program starts, and closes it from any thread.
    /// </summary>
    public static class DXSplashScreen
    {
        private static readonly object SyncRoot = new object();
        private static Window splashWindow;

        public static bool IsActive
        {
            get { lock (SyncRoot) return splashWindow != null; }
        }

        public static void Show<T>() where T : new()
        {
            Show<T>(WindowStartupLocation.CenterScreen);
        }

        public static void Show<T>(WindowStartupLocation startupLocation) where T : new()
        {
            var shown = new ManualResetEventSlim();
            var thread = new Thread(() =>
            {
                try
                {
                    object splash = new T();
                    var window = splash as Window ?? new Window
                    {
                        Content = splash,
                        WindowStyle = WindowStyle.None,
                        ResizeMode = ResizeMode.NoResize,
                        SizeToContent = SizeToContent.WidthAndHeight,
                        ShowInTaskbar = false,
                        Topmost = true
                    };
                    window.WindowStartupLocation = startupLocation;
                    window.Closed += (sender, e) => Dispatcher.CurrentDispatcher.BeginInvokeShutdown(DispatcherPriority.Normal);
                    lock (SyncRoot)
                    {
                        Close();
                        splashWindow = window;
                    }
                    window.Show();
                }
                finally
                {
                    shown.Set();
                }
                Dispatcher.Run();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            shown.Wait();
        }

        public static void Close()
        {
            Window window;
            lock (SyncRoot)
            {
                window = splashWindow;
                splashWindow = null;
            }
            window?.Dispatcher.BeginInvoke(new Action(window.Close));
        }
    }
}
