/*
 * Holds settings keyed by their setting number, so each number appears at most once.
 */
using System.Collections;
using System.Collections.Generic;

namespace CalvoMex.EZAnything.Data.DynamicSettings
{
    /// <summary>
    /// A device's settings, one per setting number.
    /// </summary>
    public class DynamicSettingSet : IEnumerable<DynamicSetting>
    {
        private readonly Dictionary<DynamicSettingInfo.Key, DynamicSetting> settings = new Dictionary<DynamicSettingInfo.Key, DynamicSetting>();

        /// <summary>
        /// Throws KeyNotFoundException for a number not held; TryGetValue or ContainsKey avoid
        /// that.
        /// </summary>
        public DynamicSetting this[DynamicSettingInfo.Key key] => settings[key];

        /// <summary>
        /// Uses the setting's own UniqueKey; adding a second setting with the same key replaces the
        /// first instead of throwing.
        /// </summary>
        public void Add(DynamicSetting setting) => settings[setting.UniqueKey] = setting;

        public bool ContainsKey(DynamicSettingInfo.Key key) => settings.ContainsKey(key);

        public bool TryGetValue(DynamicSettingInfo.Key key, out DynamicSetting setting) => settings.TryGetValue(key, out setting);

        public IEnumerator<DynamicSetting> GetEnumerator() => settings.Values.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
