namespace CalvoMex.EZAnything.Data
{
    /// <summary>
    /// How a door is measured; set per door on a Model. The upper-case names are the same modes.
    /// </summary>
    public enum DoorMode
    {
        Speed,
        SPEED = Speed,
        Energy,
        ENERGY = Energy,
        Force,
        FORCE = Force,
        SlowSpeed,
        TIME,
        Gap,
        Flush,
    }
}
