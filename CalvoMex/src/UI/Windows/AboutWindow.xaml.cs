using DevExpress.Xpf.Core;
using System.Windows;
using System.Reflection;
using System;

namespace CalvoMex.UI.Windows
{
    public partial class AboutWindow : DXWindow
    {
        string AssemblyDescription => 
            Assembly.GetEntryAssembly().GetCustomAttributes(
                typeof(AssemblyDescriptionAttribute), false) 
                is object[] attributes && attributes.Length > 0
                    ? ((AssemblyDescriptionAttribute)attributes[0]).Description
                    : "";

        string AssemblyCopyright => 
            Assembly.GetEntryAssembly().GetCustomAttributes(
                typeof(AssemblyCopyrightAttribute), false) 
                is object[] attributes && attributes.Length > 0
                    ? ((AssemblyCopyrightAttribute)attributes[0]).Copyright
                    : "";

        string AssemblyCompany => 
            Assembly.GetEntryAssembly().GetCustomAttributes(
                typeof(AssemblyCompanyAttribute), false) 
                is object[] attributes && attributes.Length > 0
                    ? ((AssemblyCompanyAttribute)attributes[0]).Company
                    : "";

        string AssemblyVersion =>
            Assembly.GetEntryAssembly().GetName().Version.ToString();

        string AssemblyName =>
            Assembly.GetEntryAssembly().GetName().Name;

        public AboutWindow(string engineVersion = null)
        {
            InitializeComponent();

            // Assign application information to various controls
            Title = "About " + AssemblyName;
            copyrightText.Text = AssemblyCopyright;
            companyText.Text = AssemblyCompany;
            uiVersionText.Text = "Version: " + AssemblyVersion;
            // When no engine version is passed, the line is left blank rather than showing a bare
            // label.
            engineVersionText.Text = engineVersion == null 
                ? ""
                : "Engine Version: " + engineVersion;
            descriptionText.Text = AssemblyDescription;
        }
    }
}
