/*
 * Turns a named setting profile held by the shared ProfileManager into a Profile that lists the
 * measurements a device needs, along with its radii. ParseProfiles looks the name up among the
 * profiles for one device type. If the private cache already holds a Profile for that profile's
 * unique ID, it returns that one; otherwise it hands off to HandleDeviceProfile, which picks a
 * per-device builder. The SpeedPod and EnergyPod builders read numbered settings from the profile
 * definition, while the ForcePod builder reads none. Progress and failures are written to the
 * console, and unsupported cases return null.
 */
using CalvoMex.EZAnything.Data;
using CalvoMex.EZAnything.Data.DynamicSettings;
using CalvoMex.EZAnything.Data.SettingProfiles;
using CalvoMex.EZAnything.Data.SettingProfiles.Persistence;

using System;
using System.Collections.Generic;
using System.Linq;

namespace PLS.Data.Models
{
    public class PLSProfileManager
    {
        public CalvoMex.EZAnything.Data.SettingProfiles.Persistence.ProfileManager PLSInstance { get; set; }

        /// <summary>
        /// Cache of built profiles keyed by unique ID, which ParseProfiles checks before building.
        /// </summary>
        private Dictionary<SettingProfile.ID, Profile> Profiles { get; set; }

        public PLSProfileManager(CalvoMex.EZAnything.Data.SettingProfiles.Persistence.ProfileManager plsInstance)
        {
            PLSInstance = plsInstance;
            Profiles = new Dictionary<SettingProfile.ID, Profile>();
        }

        /// <summary>
        /// Matches the name exactly, so case must agree, and takes the first match if two profiles
        /// share a name. Returns null, after logging, when no profile matches, and also for device
        /// types that have no builder.
        /// </summary>
        public Profile ParseProfiles(DeviceType deviceType, string profileName)
        {
            var profile = PLSInstance[deviceType].FirstOrDefault(x => x.Name == profileName);
            if (profile == null)
            {
                Console.WriteLine($"Profile '{profileName}' not found for device '{deviceType}'.");
                return null;
            }

            if (Profiles.ContainsKey(profile.UniqueID))
            {
                return Profiles[profile.UniqueID];
            }

            return HandleDeviceProfile(deviceType, profile);
        }

        /// <summary>
        /// RainRailPod is recognized but produces no Profile, and any other unlisted type is
        /// logged. Both cases return null, just as a missing name does.
        /// </summary>
        private Profile HandleDeviceProfile(DeviceType deviceType, ManagedProfile profile)
        {
            Profile returnProfile = null;

            switch (deviceType)
            {
                case DeviceType.SpeedPod:
                    returnProfile = HandleSpeedPodProfile(profile);
                    break;

                case DeviceType.EnergyPod:
                    returnProfile = HandleEnergyPodProfile(profile);
                    break;

                case DeviceType.ForcePod:
                    returnProfile = HandleForcePodProfile(profile);
                    break;

                case DeviceType.RainRailPod:
                    break;

                default:
                    Console.WriteLine($"No handler defined for device type: {deviceType}");
                    break;
            }

            return returnProfile;
        }

        private Profile HandleSpeedPodProfile(ManagedProfile profile)
        {
            Console.WriteLine($"Processing SpeedPod profile: {profile.Name}");

            var returnProfile = new Profile(profile.Name, profile.DeviceType, profile.UniqueID);
            // ToDictionary throws if two settings share a UniqueKey, so a definition with
            // duplicate keys makes this builder fail.
            var settings = profile.Definition.Settings.ToDictionary(
                setting => setting.UniqueKey,
                setting => setting.Value
            );

            // Maps numeric setting keys to names. A name that parses as a MeasurementType marks a
            // flag setting, while the two radius names mark value settings.
            var keyMapping = new Dictionary<ushort, string>
            {
                { 50, "ClosingSpeed" },
                { 51, "WindowDisplacement" },
                { 102, "DoorAngle" },
                { 103, "Hingetip" },
                { 104, "Friction" },
                { 2, "DoorRadius" },
                { 1, "WindowRadius" },
                { 116, "Spring" }
            };

            foreach (var key in keyMapping.Keys)
            {
                object rawValue = null;

                // Each ushort is cast to the key type. A key missing from the definition, or one
                // present with a null value, is skipped.
                if (settings.TryGetValue((DynamicSettingInfo.Key)key, out var value))
                {
                    rawValue = value;
                }

                if (rawValue == null) continue;

                string propertyType = keyMapping[key];

                // Enum.TryParse is case-sensitive here, so a name counts as a measurement only if
                // it matches a MeasurementType member exactly. Such a setting adds the measurement
                // only when its value is a boxed true; false or a non-bool value adds nothing.
                // Either way, the switch below is skipped.
                if (Enum.TryParse<MeasurementType>(propertyType, out var measurementType))
                {
                    if (rawValue is bool boolValue && boolValue)
                    {
                        returnProfile.AddMeasurementTypeToRequiredMeasurements(measurementType);
                    }
                    continue;
                }

                switch (propertyType)
                {
                    // Only a boxed float is taken. If "DoorRadius" is not a MeasurementType name,
                    // a value of 1.5f under key 2 sets Radius to 1.5, while a boxed double 1.5
                    // fails the pattern and Radius stays 0.
                    case "DoorRadius":
                        if (rawValue is float doorRadiusValue)
                        {
                            returnProfile.Radius = doorRadiusValue;
                        }
                        break;

                    case "WindowRadius":
                        if (rawValue is float windowRadiusValue)
                        {
                            returnProfile.WindowRadius = windowRadiusValue;
                        }
                        break;

                    // A name that is neither a MeasurementType nor a radius is only logged, and
                    // the profile is left unchanged.
                    default:
                        Console.WriteLine($"Unhandled property type '{propertyType}' for key: {key}");
                        break;
                }
            }

            return returnProfile;
        }

        private Profile HandleEnergyPodProfile(ManagedProfile profile)
        {
            Console.WriteLine($"Processing EnergyPod profile: {profile.Name}");

            var returnProfile = new Profile(profile.Name, profile.DeviceType, profile.UniqueID);
            var settings = profile.Definition.Settings.ToDictionary(
                setting => setting.UniqueKey,
                setting => setting.Value
            );

            // Uses the same mapping as the SpeedPod builder plus two more keys, and the loop below
            // handles them by the same rules.
            var keyMapping = new Dictionary<ushort, string>
            {
                { 50, "ClosingSpeed" },
                { 51, "WindowDisplacement" },
                { 102, "DoorAngle" },
                { 103, "Hingetip" },
                { 104, "Friction" },
                { 2, "DoorRadius" },
                { 1, "WindowRadius" },
                { 116, "Spring" },
                { 600, "Energy" },
                { 609, "Push" },
            };

            foreach (var key in keyMapping.Keys)
            {
                object rawValue = null;

                if (settings.TryGetValue((DynamicSettingInfo.Key)key, out var value))
                {
                    rawValue = value;
                }

                if (rawValue == null) continue;

                string propertyType = keyMapping[key];

                if (Enum.TryParse<MeasurementType>(propertyType, out var measurementType))
                {
                    if (rawValue is bool boolValue && boolValue)
                    {
                        returnProfile.AddMeasurementTypeToRequiredMeasurements(measurementType);
                    }
                    continue;
                }

                switch (propertyType)
                {
                    case "DoorRadius":
                        if (rawValue is float doorRadiusValue)
                        {
                            returnProfile.Radius = doorRadiusValue;
                        }
                        break;

                    case "WindowRadius":
                        if (rawValue is float windowRadiusValue)
                        {
                            returnProfile.WindowRadius = windowRadiusValue;
                        }
                        break;

                    default:
                        Console.WriteLine($"Unhandled property type '{propertyType}' for key: {key}");
                        break;
                }
            }

            return returnProfile;
        }

        /// <summary>
        /// Reads no settings from the profile. The result always requires Force and leaves both
        /// radii at 0.
        /// </summary>
        private Profile HandleForcePodProfile(ManagedProfile profile)
        {
            Console.WriteLine("Processing ForcePod profile: " + profile.Name);
            var returnProfile = new Profile(profile.Name, profile.DeviceType, profile.UniqueID);
            returnProfile.AddMeasurementTypeToRequiredMeasurements(MeasurementType.Force);

            return returnProfile;
        }
    }
}
