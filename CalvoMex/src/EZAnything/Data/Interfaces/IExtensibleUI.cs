using System;
using System.Collections.Generic;
using CalvoMex.EZAnything.Data.Models;

namespace CalvoMex.EZAnything.Data.Interfaces
{
    /// <summary>
    /// A control placed in a PLS window: it is given the current model, location and
    /// measurements, and exchanges text commands with its host.
    /// </summary>
    public interface IExtensibleUI
    {
        void SetCurrentModel(Model model);

        void SetCurrentLocation(Location location);

        void AddMeasurements(List<Measurement> measurements);

        void EmptyMeasurements();

        void DisableAllBoxes();

        void DisableUselessButtons();

        void HandleCommand(string command);

        void SetCommandHandler(Action<string> commandHandler);

        void ExtraDataHandler(string extraData);

        void ExtraDataHandler(string extraData1, string extraData2);
    }
}
