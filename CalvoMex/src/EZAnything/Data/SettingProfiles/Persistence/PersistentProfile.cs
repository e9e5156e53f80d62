namespace CalvoMex.EZAnything.Data.SettingProfiles.Persistence
{
    /// <summary>
    /// A setting profile as PLS keeps it.
    /// </summary>
    public class PersistentProfile
    {
        public SettingProfile Definition { get; }

        public PersistentProfile(SettingProfile definition)
        {
            Definition = definition;
        }
    }
}
