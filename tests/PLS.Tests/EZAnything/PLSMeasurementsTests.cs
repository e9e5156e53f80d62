/*
 * Checks the flat measurement row built from a measurement and its model, and the Unix time
 * conversions that the row's timestamp uses.
 */
using System;
using System.Linq;
using CalvoMex.EZAnything.Data;
using CalvoMex.EZAnything.Data.Models;
using CalvoMex.EZAnything.Utils;
using Xunit;

namespace PLS.Tests.EZAnything
{
    public class PLSMeasurementsTests
    {
        [Fact]
        public void RowOfAMeasurementSplitsBackToItsDoorValueAndVerdict()
        {
            var model = new Model { Id = "Sedan", DisplayName = "Sedan 4D" };
            model.RHRRToleranceGroup.UpperTolerances.Add(0, 3.0);
            // The vehicle is two years old, but the model has only a row-0 upper tolerance for the
            // rear-right door, so that row's 3.0 is the value expected.
            var measurement = new Measurement
            {
                Type = MeasurementType.CLOSING_SPEED,
                Location = new Location("Sedan", new Vehicle("Sedan", "VIN1", "VIN1") { Age = 2 }, DoorLocation.RearRight),
                RawAverageValue = 1.25,
                Leds = LedState.Green_1,
                Verdict = Verdict.Pass,
            };

            var row = new PLSMeasurements(measurement, "VIN1", "2024-01-02", model, "Doors");

            Assert.Equal(3.0, row.UpperTolerance);
            Assert.Equal((int)MeasurementType.CLOSING_SPEED, row.PLSMeasurementType);
            // Splitting gives the door back under its RHRR name and the LED state back as InTol.
            var part = Assert.Single(row.SplitPLSMeasurement());
            Assert.Equal(DoorLocation.RHRR, part.DoorLocation);
            Assert.Equal(1.25, part.RawAverageValue);
            Assert.Equal((int)Verdict.Pass, part.Verdict);
            Assert.Equal((int)LedState.InTol, part.LedState);
        }

        [Fact]
        public void UnixTimeConvertsBothWays()
        {
            // 86400 seconds is exactly one day after the Unix epoch.
            Assert.Equal(new DateTime(1970, 1, 2, 0, 0, 0, DateTimeKind.Utc), Converter.ConvertUnixToDateTime(86400));

            var time = new DateTime(2024, 1, 2, 3, 4, 5);
            var row = new PLSMeasurements { TimeStamp = Converter.ConvertDateTimeToUnix(time) };
            // The round trip starts from a DateTime with no kind; DateTime equality compares ticks
            // only, so the kind of the result does not matter.
            Assert.Equal(time, row.GetTimeStampAsDateTime());
            Assert.Equal(time, row.TimeStamp.ConvertUnixToDateTime());
        }
    }
}
