/*
 * Backs one measurement tile with bindable properties for its measurement type, value, unit,
 * description, point, door location, owning location and main view model. The setters that call
 * OnPropertyChanged directly raise it on every set, even when the value is unchanged; the others
 * go through SetValue. Reset puts the value back to "0000", drops the summary measurement and,
 * unless a description was defined explicitly, rebuilds description and unit from the door
 * location and the any-type flag. SwitchOperationClick hands the tile to the main view model's
 * SwitchOperationAction.
 */
using CalvoMex.EZAnything;
using CalvoMex.EZAnything.Data;
using CalvoMex.EZAnything.Data.Models;
using CalvoMex.MVVM;
using GalaSoft.MvvmLight.CommandWpf;

namespace PLS.ViewModels
{
    public class MeasurementControlViewModel : BindableBase
    {
        private PLSMeasurementType _plsMeasurementType;
        private string _unit = "";
        /// <summary>
        /// Initial displayed value, restored by Reset.
        /// </summary>
        private string _value = "0000";
        private string _operationName;
        private string _measurementDescription;
        /// <summary>
        /// When true, Reset leaves the description and unit exactly as they were set.
        /// </summary>
        private bool _isMeasurementDescriptionDefined;
        private PLSMeasurements _summaryMeasurement;
        private int _pointNumber;
        private string _pointName;
        private DoorLocation _doorlocation;
        private bool _isAnyMeasurementTypeAllowed;
        private MainViewModel mainVM;
        private Location _location;

        #region Properties

        public PLSMeasurementType PLSMeasurementType
        {
            get { return _plsMeasurementType; }
            set
            {
                _plsMeasurementType = value;
                OnPropertyChanged(nameof(PLSMeasurementType));
            }
        }

        public string OperationName
        {
            get { return _operationName; }
            set
            {
                _operationName = value;
                OnPropertyChanged(nameof(OperationName));
            }
        }

        public string MeasurementDescription
        {
            get { return _measurementDescription; }
            set
            {
                _measurementDescription = value;
                OnPropertyChanged(nameof(MeasurementDescription));
            }
        }

        public bool IsMeasurementDescriptionDefined
        {
            get { return _isMeasurementDescriptionDefined; }
            set { SetValue(ref _isMeasurementDescriptionDefined, value); }
        }


        public string Unit
        {
            get { return _unit; }
            set
            {
                _unit = value;
                OnPropertyChanged(nameof(Unit));
            }
        }

        public string Value
        {
            get { return _value; }
            set
            {
                _value = value;
                OnPropertyChanged(nameof(Value));
            }
        }

        public PLSMeasurements SummaryMeasurement
        {
            get { return _summaryMeasurement; }
            set
            {
                _summaryMeasurement = value;
                OnPropertyChanged(nameof(SummaryMeasurement));
            }
        }

        public int PointNumber
        {
            get { return _pointNumber; }
            set
            {
                _pointNumber = value;
                OnPropertyChanged(nameof(PointNumber));
            }
        }

        public string PointName
        {
            get { return _pointName; }
            set
            {
                _pointName = value;
                OnPropertyChanged(nameof(PointName));
            }
        }

        public DoorLocation DoorLocation
        {
            get { return _doorlocation; }
            set { SetValue(ref _doorlocation, value); }
        }

        public bool IsAnyMeasurementTypeAllowed
        {
            get => _isAnyMeasurementTypeAllowed; set
            {
                SetValue(ref _isAnyMeasurementTypeAllowed, value);
            }
        }

        public MainViewModel MainVM { get => mainVM; set => SetValue(ref mainVM, value); }

        /// <summary>
        /// The location whose readings this tile shows; null takes every reading.
        /// </summary>
        public Location Location { get => _location; set => SetValue(ref _location, value); }

        /// <summary>
        /// Called with the VIN when a Rensaren cycle starts, for a widget that follows the PLC.
        /// </summary>
        public System.Action<string> ChangeToRensarenMode { get; set; }

        /// <summary>
        /// A new command is built on every read; with MainVM null it does nothing.
        /// </summary>
        public RelayCommand SwitchOperationClick => new RelayCommand(() => { MainVM?.SwitchOperationAction(this); });


        #endregion


        /// <summary>
        /// MainVM stays null here, so SwitchOperationClick does nothing until MainVM is assigned.
        /// </summary>
        public MeasurementControlViewModel()
        {
        }

        public MeasurementControlViewModel(DoorLocation doorlocation, MainViewModel mainViewModel)
        {
            DoorLocation = doorlocation;
            MainVM = mainViewModel;
        }

        /// <summary>
        /// Cases when no description is defined: no door location and not any type gives the
        /// measurement type's name and keeps the unit; a door location with any type gives the door
        /// location's name and clears the unit; no door location with any type clears both; a door
        /// location without any type leaves both unchanged.
        /// </summary>
        public void Reset()
        {
            Value = "0000";
            SummaryMeasurement = null;
            if (IsMeasurementDescriptionDefined == false)
            {
                if(DoorLocation == DoorLocation.NoLocation && IsAnyMeasurementTypeAllowed == false)
                {
                    // Interpolating the enum yields its member name.
                    MeasurementDescription = $"{PLSMeasurementType}";
                }
                else if(DoorLocation != DoorLocation.NoLocation && IsAnyMeasurementTypeAllowed == true )
                {
                    Unit = "";
                    MeasurementDescription = $"{DoorLocation}";
                }
                else if (DoorLocation == DoorLocation.NoLocation && IsAnyMeasurementTypeAllowed == true)
                {
                    Unit = "";
                    MeasurementDescription = "";
                }
            }
        }

      
    }
}
