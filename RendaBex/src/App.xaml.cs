/*
 * On startup, builds a ProductChecker for Product.PLS and stores it in a static field that any
 * code in the app can reach.
 */
using CalvoMex.DRM;
using System.Windows;

namespace RendaBex
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public static ProductChecker MyProductChecker;

        protected override void OnStartup(StartupEventArgs e)
        {
            MyProductChecker = new ProductChecker(Product.PLS, 0);
        }
    }
}
