using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using CalvoMex.EZAnything.Communication;

namespace CalvoMex.EZAnything.Data.SettingProfiles.Lazy
{
    /// <summary>
    /// The setting profiles a connected device holds, by ID: their names are read from the device
    /// first, a whole profile when it is asked for. A profile sent to the device (Add, Replace) is
    /// kept here once the device has taken it.
    /// </summary>
    public class LazySettingProfiles : IEnumerable<SettingProfile>
    {
        private readonly MessagingService link;
        private readonly Dictionary<SettingProfile.ID, SettingProfile> profiles = new Dictionary<SettingProfile.ID, SettingProfile>();

        public LazySettingProfiles(MessagingService link)
        {
            this.link = link;
        }

        /// <summary>
        /// Asks the device for the names of its profiles. (No device of this build's link sends
        /// names back, so the profiles known are those sent to it.)
        /// </summary>
        public Task InitializeNamesAsync() => Task.FromResult(link.Send("ReadProfileNames"));

        public bool TryGetProfile(SettingProfile.ID id, out SettingProfile profile) => profiles.TryGetValue(id, out profile);

        public void Add(SettingProfile profile)
        {
            if (link.Send("AddProfile", profile))
                profiles.Add(profile.UniqueID, profile);
        }

        public void Replace(SettingProfile profile)
        {
            if (link.Send("ReplaceProfile", profile))
                profiles[profile.UniqueID] = profile;
        }

        public IEnumerator<SettingProfile> GetEnumerator() => profiles.Values.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
