/*
 * Shows the active vehicle model's name in the ModelText block as part of the IExtensibleUI
 * summary set. SetCurrentModel picks one of three looks: a bold red warning for the "UNKNOWN
 * MODEL" name, the localized no-model text for null, or the model's own display name.
 * UpdateLanguage runs once the control is Loaded and resets the block through
 * SetCurrentModel(null), so the placeholder appears in the current language. The remaining
 * interface members store nothing and change no display.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PLS.Controls.Summary
{
    using CalvoMex.EZAnything.Data.Interfaces;
    using CalvoMex.EZAnything.Data.Models;
    using Properties;

    /// <summary>
    ///     Interaction logic for ActiveModelControl.xaml
    /// </summary>
    public partial class ActiveModelControl : UserControl, IExtensibleUI
    {
        public ActiveModelControl()
        {
            this.InitializeComponent();
            // Defers UpdateLanguage until Loaded; until then ModelText shows whatever the XAML
            // layout gives it.
            Loaded += (s, e) => UpdateLanguage();
        }

        public void EmptyMeasurements()
        {
        }

        public void AddMeasurements(List<Measurement> measurements)
        {
        }

        public void ExtraDataHandler(string data)
        {
        }

        public void ExtraDataHandler(string extraData1, string extraData2)
        {
            // Only the first value is forwarded; the second is dropped, and the one-argument
            // handler does nothing here.
            this.ExtraDataHandler(extraData1);
        }

        public Point GetDimensions()
        {
            throw new NotImplementedException();
        }

        public void SetCommandHandler(Action<string> command)
        {
        }

        public void HandleCommand(string command)
        {
            throw new NotImplementedException();
        }

        public void SetCurrentLocation(Location currentLocation)
        {
        }

        public void SetCurrentModel(Model currentModel)
        {
            // Exact, case-sensitive comparison with the sentinel name; the null-conditional makes
            // a null model fail this test and fall through to the else branch.
            if (currentModel?.DisplayName == "UNKNOWN MODEL")
            {
                this.ModelText.FontWeight = FontWeights.Bold;
                this.ModelText.Background = Brushes.Red;
                this.ModelText.Foreground = Brushes.White;
                this.ModelText.Text = strings.UnknownModelText;
            }
            else
            {
                // This resets each property the warning branch changed, so going from an unknown
                // model back to a known one leaves no red or bold behind; Foreground is white in
                // both branches.
                this.ModelText.FontWeight = FontWeights.Normal;
                this.ModelText.Background = Brushes.Transparent;
                this.ModelText.Foreground = Brushes.White;
                if (currentModel == null)
                    this.ModelText.Text = strings.NoActiveModelText;
                else
                    this.ModelText.Text = currentModel.DisplayName;
            }
        }

        public void UpdateLanguage()
        {
            // Passing null discards whatever model was displayed and shows the no-active-model
            // text in the current language, so a real model needs another SetCurrentModel call
            // afterwards.
            this.SetCurrentModel(null);
        }

        public void DisableAllBoxes()
        {
        }

        public void DisableUselessButtons()
        {
        }
    }
}
