/*
 * Shows the newest measurement for the current location in three text fields: average value,
 * lowest closed value and highest unclosed value. AddMeasurements appends readings,
 * SetCurrentLocation clears them, and both then redraw the fields on the UI thread. When no
 * readings are held, each field shows "----".
 */
using DevExpress.Xpf.Charts;
using CalvoMex.EZAnything.Data;
using CalvoMex.EZAnything.Data.Interfaces;
using CalvoMex.EZAnything.Data.Models;
using CalvoMex.Extensions;
using PLS.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace PLS.Controls.Summary
{
    /// <summary>
    /// Interaction logic for GapModeCurrentValue.xaml
    /// </summary>
    public partial class GapModeCurrentValue : UserControl, IExtensibleUI
    {
        public GapModeCurrentValue()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Holds every reading added since the last location change, in the order added.
        /// </summary>
        private List<Measurement> ThisLocMeasurements = [];

        /// <summary>
        /// The collected list is left as it is; only SetCurrentLocation clears it.
        /// </summary>
        public void EmptyMeasurements()
        {
        }

        public void AddMeasurements(List<Measurement> measurements)
        {
            // Null entries are dropped; duplicates are kept.
            ThisLocMeasurements.AddRange(measurements.Where(m => m != null));
            UpdateData();
        }


        public System.Windows.Point GetDimensions()
        {
            throw new NotImplementedException();
        }

        public void SetCurrentLocation(Location currentLocation)
        {
            // The location argument is not used; only the clearing matters, so the fields fall
            // back to "----" until new readings arrive.
            ThisLocMeasurements.Clear();
            UpdateData();
        }

        public void ExtraDataHandler(string data) { }

        public void ExtraDataHandler(string extraData1, string extraData2)
        { ExtraDataHandler(extraData1); }

        private void UpdateData()
        {
            // The redraw is marshalled to the UI thread so the text fields can be updated
            // whichever thread calls AddMeasurements.
            Application.Current.Dispatcher.Invoke(() => 
            { 
                if (!ThisLocMeasurements.Any())
                {
                    AverageGauge.Text = "----";
                    ClosedGauge.Text = "----";
                    NotClosedGauge.Text = "----";
                    return;
                }
                // The reading with the latest TimeStamp wins regardless of the order it was added:
                // given readings at 10:05 and 10:00, the 10:05 one is shown.
                Measurement measurement = ThisLocMeasurements.MaxBy(m => m.TimeStamp);
                AverageGauge.Text = measurement.AverageValue.ToString();
                ClosedGauge.Text = measurement.LowestClosedValue.ToString();
                NotClosedGauge.Text = measurement.HighestUnclosedValue.ToString();

            });
        }

        public void SetCurrentModel(Model currentModel)
        {
        }

    public void SetCommandHandler(Action<string> command)
    { throw new NotImplementedException(); }

    public void HandleCommand(string command)
    { throw new NotImplementedException(); }

        public void DisableAllBoxes()
        {
            //do nothing
        }

        public void DisableUselessButtons()
        {
            //do nothing
        }
    }
}
