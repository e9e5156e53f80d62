/*
 * Collects string X and Y tolerance pairs for one age and door location.
 */
using CalvoMex.EZAnything.Data;

using System.Collections.Generic;


namespace PLS.Data.Models
{
    public class WindowTolHolder
    {
        public int Age { get; set; }
        public List<WindowTolItem> TolItemList { get; set; }
        public DoorLocation Location { get; set; }

        public WindowTolHolder(int age, DoorLocation location)
        {
            Age = age;
            Location = location;
        }

        /// <summary>
        /// Creates the list on first use, so TolItemList is null until the first AddTol call. Both
        /// strings are stored without parsing or validation.
        /// </summary>
        public void AddTol(string x, string y)
        {
            if (TolItemList == null)
            {
                TolItemList = new List<WindowTolItem>();
            }

            TolItemList.Add
            (
                new WindowTolItem
                (
                    x,
                    y
                )
            );
        }

    }
    /// <summary>
    /// Keeps both values exactly as given, without conversion.
    /// </summary>
    public class WindowTolItem
    {
        public string X { get; set; }

        public string Y { get; set; }

        public WindowTolItem(string x, string y)
        {
            X = x;
            Y = y;
        }
    }
}
