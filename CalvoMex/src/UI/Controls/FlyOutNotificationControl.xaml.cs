/*
 * Shows a flyout message with a lock icon when the assigned ProductChecker reports a key change.
 * Assigning ProductChecker subscribes to its OnKeyChanged event. The handler switches to the UI
 * dispatcher, maps the checker's current status to a message and a yellow or red icon, and opens
 * the flyout over the host window. Clicking the flyout blurs that window, opens
 * SoftwareAdminWindow modally, then removes the blur and closes the flyout.
 */
using CalvoMex.DRM;
using static CalvoMex.DRM.EzKey;
using CalvoMex.UI.Windows;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;

namespace CalvoMex.UI.Controls
{
    /// <summary>
    /// Interaction logic for FlyOutNotificationControl.xaml
    /// </summary>
    public partial class FlyOutNotificationControl : UserControl
    {
        public ProductChecker ProductChecker
        {
            get { return (ProductChecker)GetValue(ProductCheckerProperty); }
            set { SetValue(ProductCheckerProperty, value); }
        }

        public readonly DependencyProperty ProductCheckerProperty =
            DependencyProperty.Register("ProductChecker", typeof(ProductChecker), typeof(FlyOutNotificationControl),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(OnProductCheckerChanged)));

        public FlyOutNotificationControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Subscribes this instance to the newly assigned checker, so that checker's key changes
        /// drive the flyout.
        /// </summary>
        private static void OnProductCheckerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FlyOutNotificationControl notificationControl = (FlyOutNotificationControl)d;
            ProductChecker productChecker = (ProductChecker)e.NewValue;
            productChecker.OnKeyChanged += notificationControl.ProductCheckerKeyChanged;
        }

        private void ProductCheckerKeyChanged(object sender, LicenseChangedEventArgs e)
        {
            // Invoke runs the block synchronously on the application dispatcher, so UI elements
            // can be updated whatever thread raised the event; any exception inside is swallowed.
            Application.Current.Dispatcher.Invoke(() =>
            {
                try
                {
                    // The status is read from the ProductChecker property, not from the event
                    // arguments; statuses not listed here show nothing.
                    switch (ProductChecker.ProductStatus)
                    {
                        case EzKeyStatus.TimeNearExpire:
                        case EzKeyStatus.UseNearExpired:
                            ShowFlyoutWithText("License is soon to expire, please contact CalvoMex", YellowLockImageSource);
                            break;
                        case EzKeyStatus.TimeExpired:
                        case EzKeyStatus.UseExpired:
                            ShowFlyoutWithText("License is expired, please contact CalvoMex", RedLockImageSource);
                            break;
                        case EzKeyStatus.EmptyKey:
                        case EzKeyStatus.KeyMissing:
                            ShowFlyoutWithText("Key missing, please insert/update key or contact CalvoMex", RedLockImageSource);
                            break;
                    }
                }
                catch (Exception) { }
            });
        }

        /// <summary>
        /// Pack URIs for icon resources built into the CalvoMex assembly.
        /// </summary>
        private string YellowLockImageSource = "pack://application:,,,/CalvoMex;component/UI/Resources/License Yellow.ico";
        private string RedLockImageSource = "pack://application:,,,/CalvoMex;component/UI/Resources/License Red.ico";
        private void ShowFlyoutWithText(string text, string imageSource)
        {
            this.txtContent.Text = text;
            this.LockImage.Source = new BitmapImage(new Uri(imageSource));

            // The hosting window must be a DXWindow, or this cast throws, and the caller's catch
            // then drops the notification.
            DevExpress.Xpf.Core.DXWindow window = (DevExpress.Xpf.Core.DXWindow)Window.GetWindow(this);
            flyOut.PlacementTarget = window;
            flyOut.IsOpen = true;
        }

        /// <summary>
        /// ShowDialog blocks until the admin window closes, so the blur stays in place for that
        /// whole time.
        /// </summary>
        private void flyOut_MouseDown(object sender, MouseButtonEventArgs e)
        {
            UIElement window = (DevExpress.Xpf.Core.DXWindow)Window.GetWindow(this);
            window.Effect = new BlurEffect();
            new SoftwareAdminWindow(null, ProductChecker, null).ShowDialog();
            window.Effect = null;
            flyOut.IsOpen = false;
        }
    }
}
