namespace RendaBex.Core.Settings
{
    /// <summary>
    /// A unit offered in a unit list: its display name and the number Settings.data stores for it
    /// (SpeedUnits, EnergyUnits, ForceUnits).
    /// </summary>
    public class SelectableUnits
    {
        public string Name { get; set; }
        public int Id { get; set; }

        public SelectableUnits(string name, int id)
        {
            Name = name;
            Id = id;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
