using System;
using CalvoMex.EZAnything.Data.DynamicSettings;

namespace CalvoMex.EZAnything.Data.SettingProfiles
{
    /// <summary>
    /// A named set of device settings. Its identity is its ID, its date and its name: a profile
    /// whose identity matches one a device holds need not be sent again.
    /// </summary>
    public class SettingProfile
    {
        /// <summary>
        /// The number of a profile.
        /// </summary>
        public enum ID : uint
        {
        }

        public ID UniqueID { get; }

        public DateTimeOffset Date { get; }

        public string Name { get; }

        public DynamicSettingSet Settings { get; }

        public SettingProfile(ID uniqueID, DateTimeOffset date, string name, DynamicSettingSet settings)
        {
            UniqueID = uniqueID;
            Date = date;
            Name = name;
            Settings = settings ?? new DynamicSettingSet();
        }

        public bool IdentityMatches(SettingProfile other) =>
            other != null && other.UniqueID == UniqueID && other.Date == Date && other.Name == Name;

        /// <summary>
        /// A copy with copies of the settings, so the copy can be changed on its own.
        /// </summary>
        public SettingProfile Clone()
        {
            var settings = new DynamicSettingSet();
            foreach (var setting in Settings)
                settings.Add(new DynamicSetting { UniqueKey = setting.UniqueKey, Value = setting.Value, Default = setting.Default });
            return new SettingProfile(UniqueID, Date, Name, settings);
        }
    }
}
