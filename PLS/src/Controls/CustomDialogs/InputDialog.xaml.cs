using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using DevExpress.Xpf.Core;
using PLS.ViewModels;

namespace PLS.Controls.CustomDialogs;

/// <summary>
/// Interaction logic for InputDialog.xaml.
/// </summary>
public partial class InputDialog : DXWindow
{
    /// <summary>
    /// Collection of values that were parsed from the value input string.
    /// </summary>
    public List<string> Values = new();

    /// <summary>
    /// Collection of the validated IP address from the items listed in <see cref="Values"/>.
    /// </summary>
    public List<string> DeviceIP = new();

    /// <summary>
    /// Default error color.
    /// </summary>
    public SolidColorBrush ErrorColor = Brushes.Red;

    /// <summary>
    /// Read from the application resource "TheMainViewModel"; the constructor and the Enter handler
    /// both dereference it without a null check, so that resource must exist before this dialog is
    /// built.
    /// </summary>
    private MainViewModel viewModel;

    /// <summary>
    /// Initializes a new instance of the <see cref="InputDialog"/> class.
    /// </summary>
    /// <param name="title">Title of <see cref="InputDialog"/>.</param>
    /// <param name="message">Query to ask the user.</param>
    /// <param name="initialValue">Predefined value reflected in the query.</param>
    public InputDialog(string title, string message, string initialValue = "")
    {
        viewModel = Application.Current.Resources["TheMainViewModel"] as MainViewModel;
        InitializeComponent();
        Title = title;
        messageText.Text = message;
        valuesTextbox.Text = initialValue;
        Hide();

        // The Connect button is disabled while any device reports Connected, and enabled when the
        // device list is null or has no connected entry.
        if (viewModel.PLSConnect?.DevicesConnected is { } && viewModel.PLSConnect.DevicesConnected.Any(d => d.ConnectionStatus == CalvoMex.EZAnything.Data.ConnectionStatuses.Connected))
        {
            btnSearchWifi.IsEnabled = false;
        }
        else
        {
            btnSearchWifi.IsEnabled = true;
        }
    }

    /// <summary>
    /// Parses the value input string into a collection of values.
    /// </summary>
    /// <param name="sender">WPF event sender.</param>
    /// <param name="e">WPF event arguments.</param>
    private void Button_Click(object sender, RoutedEventArgs e)
    {
        bool isValidIP = true;

        // Splitting on '.' keeps empty pieces, so "1..2.3" yields four items, one of them empty,
        // and the empty piece then fails the integer parse below.
        Values = valuesTextbox.Text.Split('.').ToList();

        for (int i = 0; i < Values.Count; i++)
        {
            Values[i] = Values[i].Trim();
        }

        // Only one empty string is removed, and only when the input begins with a dot; ".1.2.3.4"
        // becomes four sets, while an empty box leaves no sets and fails the count check.
        if (Values[0] == string.Empty)
        {
            Values.Remove(string.Empty);
        }

        // IP Address must consist of exactly 4 sets.
        if (!Values.Count.Equals(4))
        {
            isValidIP = false;
        }
        else
        {
            foreach (string octet in Values)
            {
                // int.TryParse accepts a leading sign, so "+1" or "-0" passes the parse and the
                // range check.
                if (!int.TryParse(octet, out _))
                {
                    isValidIP = false;
                    break;
                }

                // The value is parsed a second time here; the TryParse above guarantees this
                // conversion cannot throw.
                int octetValue = Convert.ToInt32(octet);

                // Each set can consist of a number within 0 - 255.
                if (octetValue < 0 || octetValue > 255)
                {
                    isValidIP = false;
                    break;
                }
            }
        }

        if (!isValidIP)
        {
            SetPopup(ErrorColor, $"Invalid IP Address");
            valuesTextbox.Text = "";
        }
        else
        {
            // Each accepted address is appended, so repeated valid submissions in one dialog
            // instance accumulate in DeviceIP.
            DeviceIP.Add(
                Values[0] + "." +
                Values[1] + "." +
                Values[2] + "." +
                Values[3]);

            Close();
        }
    }

    private void SetPopup(SolidColorBrush color, string content)
    {
        lblPopUp.Content = content;
        lblPopUp.Foreground = color;
        (Resources["sbHideAnimation"] as Storyboard).Begin(lblPopUp);
        Console.WriteLine(content);
    }

    private void DXWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        // The closing event is not cancelled, so the window still closes after being hidden.
        Hide();
    }

    /// <summary>
    /// Moves the keyboard focus to the value input box.
    /// </summary>
    /// <param name="sender">WPF event sender.</param>
    /// <param name="e">WPF event arguments.</param>
    private void DXWindow_Activated(object sender, EventArgs e)
    {
        valuesTextbox.Focus();
    }

    private void valuesTextbox_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Return)
        {
            // Enter does nothing while a device is connected, matching the disabled Connect
            // button.
            if (viewModel.PLSConnect?.DevicesConnected is { } && viewModel.PLSConnect.DevicesConnected.Any(device => device.ConnectionStatus == CalvoMex.EZAnything.Data.ConnectionStatuses.Connected))
            {
                return;
            }
            else
            {
                Button_Click(this, new RoutedEventArgs());
            }
        }
    }
}
