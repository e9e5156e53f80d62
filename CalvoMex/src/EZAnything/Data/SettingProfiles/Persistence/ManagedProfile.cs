namespace CalvoMex.EZAnything.Data.SettingProfiles.Persistence
{
    /// <summary>
    /// A kept setting profile of a kind of device.
    /// </summary>
    public class ManagedProfile : PersistentProfile
    {
        public DeviceType DeviceType { get; }

        public string Name => Definition.Name;

        public SettingProfile.ID UniqueID => Definition.UniqueID;

        public ManagedProfile(DeviceType deviceType, SettingProfile definition) : base(definition)
        {
            DeviceType = deviceType;
        }
    }
}
