using System;
using System.Windows;
using System.Windows.Controls;
using CalvoMex.DRM;

namespace CalvoMex.UI.Windows
{
    /// <summary>
    /// Shows what the key attached now holds, as the key data text, with the start time by which
    /// this running copy is recorded in it.
    /// </summary>
    public class KeyContentWindow : Window
    {
        public KeyContentWindow(long appStartTime)
        {
            EzKey key = new EzKey(true);
            Title = key.DeviceId_string + " - " + key.KeyStatus;
            Width = 600;
            Height = 500;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Content = new TextBox
            {
                Text = "App start time: " + appStartTime + Environment.NewLine + (key.KeyData?.ToString(true) ?? ""),
                IsReadOnly = true,
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Auto
            };
        }
    }
}
