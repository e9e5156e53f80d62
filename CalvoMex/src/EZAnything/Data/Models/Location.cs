using System;

namespace CalvoMex.EZAnything.Data.Models
{
    /// <summary>
    /// Where a measurement was taken: a door of a vehicle. UUID tells locations apart; a copy
    /// keeps it.
    /// </summary>
    public class Location
    {
        public Guid UUID { get; set; } = Guid.NewGuid();

        public string Name { get; set; }

        public Vehicle Vehicle { get; set; }

        public DoorLocation Door { get; set; }

        public string CreationDate { get; set; }

        public Location()
        {
        }

        public Location(string name, Vehicle vehicle, DoorLocation door)
        {
            Name = name;
            Vehicle = vehicle;
            Door = door;
        }

        public Location(Location other)
        {
            UUID = other.UUID;
            Name = other.Name;
            Vehicle = other.Vehicle;
            Door = other.Door;
            CreationDate = other.CreationDate;
        }
    }
}
