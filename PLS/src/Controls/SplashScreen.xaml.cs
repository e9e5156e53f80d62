/*
 * Shows the running assembly's version on a splash control, trimmed to three parts, together with
 * a build string cut from the same version text.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;


namespace PLS.Controls
{
    /// <summary>
    /// Interaction logic for SplashScreen.xaml
    /// </summary>
    public partial class SplashScreen : UserControl
    {
        public SplashScreen()
        {
            InitializeComponent();
            var version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            versionText.Text = "Version : " + version.Substring(0, version.LastIndexOf('.'));
            // Takes the text from index 6 onward; for "1.2.3.4567" this gives "4567".
            BuildText.Text = $"Build: { Assembly.GetExecutingAssembly().GetName().Version.ToString().Substring(6)}";
            var vi = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location);
        }
    }
}
