/*
 * Virtual per-client hooks that a subclass overrides one step at a time; most defaults do nothing,
 * and the model lookup works against the MainViewModel held in mainViewModel.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using PLS.ViewModels;


namespace PLS.Data
{
    public class ClientAction
    {
        public MainViewModel mainViewModel;
        public virtual void SoftwareValidation()
        {
        }
        public virtual void ImportSpecs(string filePath)
        {
        }
        public virtual CalvoMex.EZAnything.Data.Models.Model GetModel(string vin)
        {
            // Returns the first model whose mask matches the VIN, or null when none does; the
            // parameterless constructor leaves mainViewModel null, so this call then throws
            // NullReferenceException.
            return mainViewModel.Models.FirstOrDefault(m => m.MatchesMask(vin));
        }
        public virtual void ExportDoor(List<CalvoMex.EZAnything.Data.Models.Measurement> measurements, CalvoMex.EZAnything.Data.Models.ToleranceGroup aTolGroup)
        {

        }
        public virtual void ExportVehicleMeasurements(List<CalvoMex.EZAnything.Data.Models.Measurement> measurements, CalvoMex.EZAnything.Data.Models.Model aModel)
        {

        }
        public virtual CalvoMex.EZAnything.Data.Models.Vehicle GetVehicle()
        {
            return new CalvoMex.EZAnything.Data.Models.Vehicle();
        }

        public ClientAction(MainViewModel m)
        {
            mainViewModel = m;
        }
        public ClientAction() 
        {
            
        }
        /// <summary>
        /// By default the VIN passes through unchanged.
        /// </summary>
        public virtual string HandleVin(string aVin)
        {
            return aVin;
        }


    }
}
