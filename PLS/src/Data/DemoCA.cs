/*
 * Resolves a VIN to a model from the main view model's list and keeps a matching vehicle for
 * GetVehicle. A match is the first model whose mask accepts the trimmed VIN. If the list is
 * non-empty and nothing matches, a randomly chosen model stands in, so a non-empty list always
 * yields a model. GetModel has to be called before GetVehicle returns anything but null.
 */
using CalvoMex.EZAnything.Data.Models;
using PLS.ViewModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PLS.Data
{
    public class DemoCA : ClientAction
    {
        public DemoCA() : base(null)
        {
        }
        public DemoCA(MainViewModel m) : base(m)
        {
            this.mainViewModel = m;
        }

        public override CalvoMex.EZAnything.Data.Models.Model GetModel(string vin)
        {
            lastVin = vin;
            if (vin.Length > 17) { vin = vin.Substring(1); }
            lastModel = null;
            lastAge = 0;
            // When Models is null this lookup and the fallback are both skipped, so null is
            // returned and the vehicle gets a null name.
            var foundModel = mainViewModel.Models?.FirstOrDefault(m => m.MatchesMask(vin));
            if(mainViewModel.Models!= null && mainViewModel.Models.Count() > 0)
            {
                if (foundModel == null)
                {
                    Random generator = new Random();
                    foundModel= mainViewModel.Models?.ElementAt(generator.Next(0, mainViewModel.Models.Count));
                }
            }
            this.lastModel = foundModel;
            // Age is always 0 because lastAge was just reset. Vin holds the trimmed value, while
            // lastVin keeps the raw input.
            vehicle = new Vehicle
            {
                Name = foundModel?.DisplayName,
                Age = lastAge,
                Vin = vin
            };
            if(foundModel != null)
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
        public override Vehicle GetVehicle()
        {
            return vehicle;
        }
        public override void ExportDoor(List<CalvoMex.EZAnything.Data.Models.Measurement> measurements,ToleranceGroup aTolGroup)
        {
        }

        public override void ExportVehicleMeasurements(List<CalvoMex.EZAnything.Data.Models.Measurement> measurements, CalvoMex.EZAnything.Data.Models.Model aModel )
        {
        }


        public override void ImportSpecs(String filePath)
        {
            String[] allLines = File.ReadAllLines(filePath);
        }
        private String lastVin = "";
    }

}
