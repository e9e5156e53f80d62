namespace CalvoMex.EZAnything.Data.Models
{
    /// <summary>
    /// The vehicle being measured; Age picks its row in the tolerance tables.
    /// </summary>
    public class Vehicle
    {
        public string Name { get; set; }

        public string Vin { get; set; }

        public string Description { get; set; }

        public int Age { get; set; }

        public Vehicle()
        {
        }

        public Vehicle(string name, string vin, string description)
        {
            Name = name;
            Vin = vin;
            Description = description;
        }
    }
}
