using System.Collections.Generic;
using System.Linq;
using CalvoMex.EZAnything.Data;
using CalvoMex.EZAnything.Data.Models;
using Xunit;

namespace PLS.Tests.EZAnything
{
    public class ModelTests
    {
        [Fact]
        public void VinPicksTheModelWhoseMaskItMatches()
        {
            // As PLS looks a scanned VIN up: the first model whose mask matches.
            var models = new List<Model>
            {
                new Model { Id = "Sedan", VinMask = "W-?-?-1-" },
                new Model { Id = "Wagon", VinMask = "W-?-?-2-" },
            };

            Assert.Equal("Wagon", models.FirstOrDefault(m => m.MatchesMask("wab2"))?.Id);
            Assert.Null(models.FirstOrDefault(m => m.MatchesMask("WAB3")));
            Assert.Null(models.FirstOrDefault(m => m.MatchesMask("WAB12")));
        }

        [Fact]
        public void LimitsComeFromTheDoorsRowForTheVehiclesAge()
        {
            var model = new Model();
            model.LHFRToleranceGroup.UpperTolerances.Add(0, 2.0);
            model.LHFRToleranceGroup.UpperTolerances.Add(3, 2.5);
            model.LHFRToleranceGroup.LowerWarnings.Add(0, 1.2);
            model.OverwriteUpperWarning(location: DoorLocation.LeftFront, warning: 1.8f, profileIndex: 0);

            // Row 0 switches a limit on; a 4-year-old vehicle takes row 3, whichever name the door has.
            Assert.Equal(2.0, model.UpperTolerance(DoorLocation.LHFR, 0));
            Assert.Equal(2.5, model.UpperTolerance(DoorLocation.LF, 4));
            Assert.Equal(1.2, model.LowerWarning(DoorLocation.LhFr, 4));
            Assert.Equal(1.8, model.UpperWarning(DoorLocation.LHFR, 4), 6);
            // No row, another door, or no door: the limit is not set.
            Assert.Equal(0, model.LowerTolerance(DoorLocation.LHFR, 4));
            Assert.Equal(0, model.UpperTolerance(DoorLocation.RHFR, 4));
            Assert.Equal(0, model.UpperTolerance(DoorLocation.None, 4));
        }
    }
}
