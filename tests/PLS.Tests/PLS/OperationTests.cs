/*
 * Checks when an operation counts as finished as readings for its required types and points
 * arrive.
 */
using System;
using CalvoMex.EZAnything.Data;
using CalvoMex.EZAnything.Data.Models;
using PLS.Data;
using PLS.Data.Models;
using Xunit;

namespace PLS.Tests.PLS
{
    public class OperationTests
    {
        /// <summary>
        /// The seconds of each timestamp tell the readings apart in the final check.
        /// </summary>
        static Measurement Reading(DoorLocation door, MeasurementType type, string point, Evaluation evaluation, int second) =>
            new Measurement
            {
                Location = new Location("door", new Vehicle(), door),
                Type = type,
                PointName = point,
                Evaluation = evaluation,
                TimeStamp = new DateTime(2024, 1, 2, 3, 4, second),
            };

        [Fact]
        public void OperationIsFinishedWhenEveryRequiredReadingHasPassed()
        {
            var profile = new Profile("Default", DeviceType.SpeedPod);
            profile.AddMeasurementTypeToRequiredMeasurements(MeasurementType.CLOSING_SPEED);
            profile.AddMeasurementTypeToRequiredMeasurements(MeasurementType.STEP);
            profile.PointNames.Add("P1");
            profile.PointNames.Add("P2");
            var operation = new Operation(DoorLocation.LHFR);
            operation.AddProfile(DeviceType.SpeedPod, profile, DoorLocation.LHFR);
            // There are three keys: closing speed, which carries no point, plus step at P1 and
            // step at P2.
            Assert.Equal(3, operation.GetMissingMeasurementKeys().Count);

            operation.AddMeasurement(Reading(DoorLocation.LHFR, MeasurementType.CLOSING_SPEED, null, Evaluation.OK, 1));
            operation.AddMeasurement(Reading(DoorLocation.RHFR, MeasurementType.STEP, "P1", Evaluation.OK, 2));
            // Only the closing speed reading counts, because the step reading is for another door.
            Assert.Equal(2, operation.GetMissingMeasurementKeys().Count);

            operation.AddMeasurement(Reading(DoorLocation.LHFR, MeasurementType.STEP, "P1", Evaluation.NOK, 3));
            operation.AddMeasurement(Reading(DoorLocation.LHFR, MeasurementType.STEP, "P2", Evaluation.OK, 4));
            Assert.Empty(operation.GetMissingMeasurementKeys());
            // A failed reading fills its key but does not finish the operation.
            Assert.False(operation.IsFinished());

            operation.AddMeasurement(Reading(DoorLocation.LHFR, MeasurementType.STEP, "P1", Evaluation.OK, 5));
            Assert.True(operation.IsFinished());
            // The later OK reading at P1 replaces the failed one, so the most recent readings are
            // seconds 1, 5 and 4.
            Assert.Equal(new[] { 1, 5, 4 }, operation.GetMostRecentMeasurements().ConvertAll(m => m.TimeStamp.Second));
        }
    }
}
