using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CalvoMex.EZAnything.Data.DynamicSettings;
using Newtonsoft.Json;

namespace CalvoMex.EZAnything.Data.SettingProfiles.Persistence
{
    /// <summary>
    /// The setting profiles kept in a folder: one file "&lt;DeviceType&gt;.json" for each kind of
    /// device, holding its profiles. Each setting keeps the type of its value (a radius is a float,
    /// a measurement flag a bool), as the devices take them.
    /// </summary>
    public class ProfileManager
    {
        private readonly string folder;

        public ProfileManager(string folder)
        {
            this.folder = folder;
        }

        /// <summary>
        /// The profiles of a kind of device, read from its file each time; none when there is no
        /// file.
        /// </summary>
        public IEnumerable<ManagedProfile> this[DeviceType deviceType]
        {
            get
            {
                string file = Path.Combine(folder, deviceType + ".json");
                if (!File.Exists(file))
                    return Enumerable.Empty<ManagedProfile>();
                return JsonConvert.DeserializeObject<List<StoredProfile>>(File.ReadAllText(file))
                    .Select(p => new ManagedProfile(deviceType, p.ToSettingProfile()))
                    .ToList();
            }
        }

        private class StoredProfile
        {
            public uint UniqueID { get; set; }
            public DateTimeOffset Date { get; set; }
            public string Name { get; set; }
            public List<StoredSetting> Settings { get; set; } = new List<StoredSetting>();

            public SettingProfile ToSettingProfile()
            {
                var settings = new DynamicSettingSet();
                foreach (var setting in Settings)
                {
                    settings.Add(new DynamicSetting
                    {
                        UniqueKey = (DynamicSettingInfo.Key)setting.Key,
                        Value = setting.Value == null ? null : Convert.ChangeType(setting.Value, System.Type.GetType(setting.Type)),
                    });
                }
                return new SettingProfile((SettingProfile.ID)UniqueID, Date, Name, settings);
            }
        }

        private class StoredSetting
        {
            public ushort Key { get; set; }
            /// <summary>
            /// The value's type, e.g. "System.Single".
            /// </summary>
            public string Type { get; set; }
            public object Value { get; set; }
        }
    }
}
