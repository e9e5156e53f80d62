/*
 * Keeps a running history of measurements, grouped by model, and plots them on a line chart. It
 * passes the same measurements and model changes to the LeftMostModel and MiddleMostModel
 * children. Until SetCurrentModel receives a non-null model, the chart is bound to
 * MeasurementCollection, which holds every measurement. After that, it is bound to an observable
 * copy of the chosen model's list. AddMeasurements then appends each new matching measurement to
 * both that list and the copy.
 */
using CalvoMex.EZAnything.Data.Interfaces;
using CalvoMex.EZAnything.Data.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
namespace PLS.Controls.Summary
{
    /// <summary>
    /// Interaction logic for ModelStatistics.xaml
    /// </summary>
    public partial class ModelStatistics : UserControl, IExtensibleUI
    {
        public ModelStatistics()
        {
            InitializeComponent();
            // This initial binding shows measurements of all models, including those without a
            // model.
            MyLineSeries.DataSource = MeasurementCollection;
        }

        public Dictionary<Model, List<Measurement>> AccruedMeasurementDictionary = new Dictionary<Model, List<Measurement>>();

        public ObservableCollection<Measurement> MeasurementCollection = new ObservableCollection<Measurement>();

        private Model chartModel;

        /// <summary>
        /// Rebuilt from the dictionary on every model change. Switching back to a model therefore
        /// restores its full history.
        /// </summary>
        private ObservableCollection<Measurement> chartModelCollection;

        public void ExtraDataHandler(string data)
        {
        }

        public void ExtraDataHandler(string extraData1, string extraData2)
        {
            ExtraDataHandler(extraData1);
        }

        public void EmptyMeasurements()
        {
        }

        public void AddMeasurements(List<Measurement> measurements)
        {
            measurements.ForEach(m =>
            {
                // This runs before the null-model check, so measurements without a model still
                // reach the all-measurements collection.
                this.MeasurementCollection.Add(m);

                if(m.Model == null)
                {
                    return;
                }

                if (this.AccruedMeasurementDictionary.ContainsKey(m.Model))
                {
                    // These per-model lists are plain List instances; the chart's collection for the
                    // current model is updated separately below.
                    this.AccruedMeasurementDictionary[m.Model].Add(m);
                }
                else
                {
                    this.AccruedMeasurementDictionary.Add(m.Model, new List<Measurement> { m });
                }

                // The dictionary and this check both rely on Model equality. Measurements that
                // arrive before any model is chosen are kept only in the dictionary and the full
                // collection.
                if (this.chartModelCollection != null && m.Model.Equals(this.chartModel))
                {
                    this.chartModelCollection.Add(m);
                }
            });

            // The children receive the whole incoming list, not only the measurements for the
            // current model.
            LeftMostModel.AddMeasurements(measurements);
            MiddleMostModel.AddMeasurements(measurements);
        }

        public void SetCurrentModel(Model currentModel)
        {
            // This runs on the dispatcher because it replaces the chart's DataSource.
            Application.Current.Dispatcher.Invoke(delegate ()
            {

                if (currentModel != null)
                {
                    // An empty list is registered for a model not yet seen; the chart binds to an
                    // observable copy that later measurements for that model are added to.
                    if (!this.AccruedMeasurementDictionary.ContainsKey(currentModel))
                    {
                        this.AccruedMeasurementDictionary.Add(currentModel, new List<Measurement>());
                    }
                    this.chartModel = currentModel;
                    // The chart gets a copy, so the dictionary list and this collection are
                    // separate instances and are each appended to separately.
                    this.chartModelCollection = new ObservableCollection<Measurement>(this.AccruedMeasurementDictionary[currentModel]);
                    MyLineSeries.DataSource = this.chartModelCollection;
                }

                // The children are updated even for a null model, while the chart keeps its
                // previous source.
                LeftMostModel.SetCurrentModel(currentModel);
                MiddleMostModel.SetCurrentModel(currentModel);
        });
        }

        public void SetCurrentLocation(Location currentLocation)
        {
        }

        public void SetCommandHandler(Action<string> command)
        {
        }

        public void HandleCommand(string command)
        {
        }
        public void DisableAllBoxes() { }

        public void DisableUselessButtons() { }
    }
}
