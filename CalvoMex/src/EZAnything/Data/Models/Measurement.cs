using System;

namespace CalvoMex.EZAnything.Data.Models
{
    /// <summary>
    /// One reading of a device at a location, with the values PLS shows and evaluates.
    /// </summary>
    public class Measurement
    {
        public Guid Id { get; set; } = Guid.NewGuid();

        /// <summary>
        /// The device that took it.
        /// </summary>
        public EZSimpleDevice Device { get; set; }

        public MeasurementType Type { get; set; }

        public Location Location { get; set; }

        public Model Model { get; set; }

        public DeviceType EZDevice_Type { get; set; }

        public DateTime TimeStamp { get; set; } = DateTime.Now;

        public string PointName { get; set; }

        public double RawValue { get; set; }
        public double SuperRawValue { get; set; }
        public double RawAverageValue { get; set; }
        public double RawLowestClosedValue { get; set; }
        public double RawHighestUnclosedValue { get; set; }
        public double AverageValue { get; set; }
        public double LowestClosedValue { get; set; }
        public double HighestUnclosedValue { get; set; }
        public double DisplayValue { get; set; }
        public double Nominal { get; set; }
        public double? Radius { get; set; }

        public double WindowDisplacement { get; set; }
        public double DoorOpeningSpeed { get; set; }

        public double FinalFriction { get; set; }
        public double MaximumForce { get; set; }
        public double MinimumForce { get; set; }
        public double MedianForce { get; set; }
        public ForceMetric ForceMetric { get; set; }

        public LedState Leds { get; set; }

        /// <summary>
        /// The lamp of the reading, as the live charts read it.
        /// </summary>
        public LedState Eval => Leds;
        public Verdict Verdict { get; set; }
        public Evaluation Evaluation { get; set; }

        public bool IsClosed { get; set; }
        public bool IsAssumedClosed { get; set; }

        public bool IsGapMeasurement => Type == MeasurementType.GAP;

        public double LaserDistance { get; set; }
        public double Encoder1 { get; set; }
        public double Encoder2 { get; set; }
        public double Encoder3 { get; set; }

        public Measurement()
        {
        }

        /// <summary>
        /// A reading of a device for a model at a location.
        /// </summary>
        public Measurement(double rawValue, Model model, MeasurementType type, EZSimpleDevice device, Location location)
            : this(type, device, location)
        {
            RawValue = rawValue;
            Model = model;
        }

        /// <summary>
        /// A gap reading: the value, the highest value at which the door did not close, the lowest
        /// at which it closed, and their average.
        /// </summary>
        public Measurement(double rawValue, double rawHighestUnclosedValue, double rawLowestClosedValue, double rawAverageValue,
            MeasurementType type, EZSimpleDevice device, Location location, LedState ledState)
            : this(type, device, location)
        {
            RawValue = rawValue;
            RawHighestUnclosedValue = rawHighestUnclosedValue;
            RawLowestClosedValue = rawLowestClosedValue;
            RawAverageValue = rawAverageValue;
            Leds = ledState;
        }

        /// <summary>
        /// A reading with its average, lamp and the radius it was taken with.
        /// </summary>
        public Measurement(double rawValue, double rawAverageValue, MeasurementType type, EZSimpleDevice device, Location location,
            LedState ledState, double? radius)
            : this(type, device, location)
        {
            RawValue = rawValue;
            RawAverageValue = rawAverageValue;
            Leds = ledState;
            Radius = radius;
        }

        private Measurement(MeasurementType type, EZSimpleDevice device, Location location)
        {
            Type = type;
            Device = device;
            EZDevice_Type = device?.Type ?? DeviceType.Unknown;
            Location = location;
        }
    }
}
