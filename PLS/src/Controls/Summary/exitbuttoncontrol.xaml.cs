/*
 * Summary-screen control that implements IExtensibleUI but acts only on the extra-data calls,
 * which show the given text in MyExitText; the click handler and the other interface members have
 * empty bodies.
 */
using PLS.ViewModels;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Core;
using CalvoMex.EZAnything.Data.Interfaces;
using CalvoMex.EZAnything.Data.Models;

namespace PLS.Controls.Summary
{
    public partial class ExitButtonControl : UserControl, IExtensibleUI
    {
        public ExitButtonControl()
        {
            InitializeComponent();
        }

        public async void Button_Click(object sender, RoutedEventArgs e)
        {
        }

        public void ExtraDataHandler(string data)
        {
            MyExitText.Text = data;
        }

        /// <summary>
        /// The second value is ignored; only the first reaches the text block.
        /// </summary>
        public void ExtraDataHandler(string extraData1, string extraData2)
        {
            ExtraDataHandler(extraData1);
        }

        public void SetCommandHandler(Action<string> command)
        {

        }

        public void HandleCommand(string command)
        {
        }

        public void DisableAllBoxes()
        { }

        public void DisableUselessButtons()
        { }

        public void EmptyMeasurements()
        {

        }

        public void AddMeasurements(List<Measurement> measurements)
        {

        }

        public void SetCurrentModel(Model currentModel)
        { }

        public void SetCurrentLocation(Location currentLocation)
        { }
    }
}
