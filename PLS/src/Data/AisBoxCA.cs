/*
 * Maps a scanned VIN to one of the main view model's models and keeps a vehicle built from the
 * result. GetModel first shortens the VIN. It then takes the first model whose mask matches, falls
 * back to a random model when none does, and stores the vehicle that GetVehicle returns, so
 * GetModel must run first. The door export, measurement export and validation overrides have empty
 * bodies.
 */
using CalvoMex.EZAnything.Data;
using PLS.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using CalvoMex.EZAnything.Data.Models;
using System.IO;

namespace PLS.Data
{
    public class AisBoxCA : ClientAction
    {
        public AisBoxCA() : base(null)
        {
        }
        public AisBoxCA(MainViewModel m) : base(m)
        {
            this.mainViewModel = m;
        }

        public override CalvoMex.EZAnything.Data.Models.Model GetModel(string vin)
        {
            lastVin = vin;
            // Only the first character is dropped. An 18-character scan therefore keeps its last
            // 17, but a 19-character scan still keeps 18.
            if (vin.Length > 17) { vin = vin.Substring(1); }
            lastModel = null;
            lastAge = 0;
            var foundModel = mainViewModel.Models?.FirstOrDefault(m => m.MatchesMask(vin));
            if (mainViewModel.Models != null && mainViewModel.Models.Count() > 0)
            {
                if (foundModel == null)
                {
                    // This is reached only when the list is non-empty and no mask matched. Next(0,
                    // Count) yields an index from 0 to Count - 1, so any model in the list can be
                    // chosen.
                    Random generator = new Random();
                    foundModel= mainViewModel.Models?.ElementAt(generator.Next(0, mainViewModel.Models.Count));
                }
            }
                
            this.lastModel = foundModel;
            vehicle = new CalvoMex.EZAnything.Data.Models.Vehicle
            {
                Name = foundModel?.DisplayName,
                Age = lastAge,
                Vin = vin
            };
            if (foundModel != null)
            {
                foundModel.AsString = foundModel.Id;
            }
            return foundModel;
        }

        private CalvoMex.EZAnything.Data.Models.Model lastModel;
        private int lastAge;
        private Vehicle vehicle;
        public override void SoftwareValidation()
        {
        }
        /// <summary>
        /// Returns null until GetModel has run, and afterwards the vehicle from the latest GetModel
        /// call.
        /// </summary>
        public override Vehicle GetVehicle()
        {
            return vehicle;
        }
        public override void ExportDoor(List<CalvoMex.EZAnything.Data.Models.Measurement> measurements, ToleranceGroup aTolGroup)
        {
        }

        public override void ExportVehicleMeasurements(List<CalvoMex.EZAnything.Data.Models.Measurement> measurements, CalvoMex.EZAnything.Data.Models.Model aModel)
        {
        }


        public override void ImportSpecs(String filePath)
        {
            String[] allLines = File.ReadAllLines(filePath);
        }
        private String lastVin = "";
    }

}
