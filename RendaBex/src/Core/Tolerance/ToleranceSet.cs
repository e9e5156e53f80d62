using System.Collections.Generic;

namespace RendaBex.Core.Tolerance
{
    /// <summary>
    /// One row of a limit table of a car-model sheet: the age and the limit of each door, in the
    /// sheet's column order (CarModelSheet.Doors).
    /// </summary>
    public class ToleranceSet
    {
        public string Age { get; set; }
        public List<string> Tols { get; set; }

        public ToleranceSet(string age, List<string> tols)
        {
            Age = age;
            Tols = tols;
        }
    }
}
