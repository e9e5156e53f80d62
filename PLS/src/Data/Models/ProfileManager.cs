/*
 * Looks up a named setting profile for a device type through a Connect instance and turns it into
 * a Profile. ParseProfiles finds the managed profile, and HandleDeviceProfile picks a builder by
 * device type. The SpeedPod and EnergyPod builders read the profile's settings into required
 * measurement types and radius values. A missing profile, or a device type without a builder,
 * yields null, so callers must check the result.
 */
using CalvoMex.EZAnything;
using CalvoMex.EZAnything.Data;
using CalvoMex.EZAnything.Data.DynamicSettings;
using CalvoMex.EZAnything.Data.SettingProfiles;
using CalvoMex.EZAnything.Data.SettingProfiles.Persistence;
using System;
using System.Collections.Generic;
using System.Linq;
using Key = CalvoMex.EZAnything.Data.DynamicSettings.DynamicSettingInfo.Key;

namespace PLS.Data.Models
{
    public class ProfileManager
    {
        public Connect EZAConnect { get; set; }
        /// <summary>
        /// Keyed by SettingProfile.ID, the same type as a managed profile's UniqueID.
        /// </summary>
        private Dictionary<SettingProfile.ID, Profile> Profiles { get; set; }
        public ProfileManager(Connect currentConnect)
        {
            EZAConnect = currentConnect;
            Profiles = new Dictionary<SettingProfile.ID, Profile>();
        }

        public Profile ParseProfiles(DeviceType deviceType, string profileName)
        {

            // Takes the first profile of that device type whose Name equals profileName exactly,
            // using an ordinal, case-sensitive comparison, so a later profile with the same name
            // is never reached.
            var profile = EZAConnect.Profiles[deviceType].FirstOrDefault(x => x.Name == profileName);

            if (profile == null)
            {
                Console.WriteLine($"Profile '{profileName}' not found for device '{deviceType}'.");
                return null;
            }

            var id = profile.UniqueID;

            if (Profiles.ContainsKey(id))
            {
                var curProfile = Profiles[id];
            }

            // Each call for a SpeedPod or EnergyPod builds a new Profile from the profile's
            // current settings.
            return HandleDeviceProfile(deviceType, profile);
        }

        private Profile HandleDeviceProfile(DeviceType deviceType, ManagedProfile profile)
        {
            Profile result = null;

            // Only SpeedPod and EnergyPod have builders. CoriolisPod and UltrasonicPod2 are
            // matched but return null without logging, while any other type logs a message and
            // also returns null.
            switch (deviceType)
            {
                case DeviceType.SpeedPod:
                    result = HandleSpeedPodProfile(profile);
                    break;

                case DeviceType.EnergyPod:
                    result = HandleEnergyPodProfile(profile);
                    break;

                case DeviceType.CoriolisPod:
                    break;

                case DeviceType.UltrasonicPod2:
                    break;

                default:
                    Console.WriteLine($"No handler defined for device type: {deviceType}");
                    break;
            }

            return result;
        }

        private Profile HandleSpeedPodProfile(ManagedProfile profile)
        {
            Console.WriteLine($"Processing SpeedPod profile: {profile.Name}");
            // Name, device type and ID come straight from the managed profile. The ToDictionary
            // call below throws ArgumentException if two settings share a UniqueKey, which aborts
            // the whole parse.
            var result = new Profile(profile.Name, profile.DeviceType, profile.UniqueID);

            // Convert the collection of settings into a dictionary for easy key-based lookup
            var settingsDict = profile.Definition.Settings.ToDictionary(setting => setting.UniqueKey, setting => setting.Value);


            // Mapping specific settings to relevant fields in Profile class
            var keyToMeasurementMapping = new Dictionary<DynamicSettingInfo.Key, string>
{
        { Key.ClosingSpeed, "ClosingSpeed" },
        { Key.WindowDisplacement, "WindowDisplacement" },
        { Key.DoorAngle, "DoorAngle" },
        { Key.Hingetip, "Hingetip" },
        { Key.Friction, "Friction" },
        { Key.DoorRadius, "DoorRadius" },
        { Key.WindowRadius, "WindowRadius" },
        { Key.Spring, "Spring" }
    };
            // A key missing from the settings, or present with a null value, leaves settingValue
            // null and is skipped. Settings whose keys are not in the mapping are ignored.
            foreach (var key in keyToMeasurementMapping.Keys)
            {
                object settingValue = null;
                if (settingsDict.TryGetValue(key, out var value))
                {
                    settingValue = value;
                }
                if (settingValue != null)
                {
                    // The mapped name decides the path. A name that parses as a MeasurementType
                    // member is treated as an on/off flag, and any other name goes to the radius
                    // switch.
                    var propertyName = keyToMeasurementMapping[key];

                    // Check if the property is a MeasurementType (like ClosingSpeed or WindowDisplacement)
                    if (Enum.TryParse<MeasurementType>(propertyName, out var measurementType))
                    {
                        // Add the MeasurementType to RequiredMeasurements when its flag is set
                        if (settingValue is bool measurementFlag && measurementFlag)
                        {
                            // Only a boxed bool true adds the type. False, or a value of another
                            // type such as the string "true", adds nothing.
                            result.AddMeasurementTypeToRequiredMeasurements(measurementType);
                        }
                    }
                    else
                    {
                        // For other properties (DoorRadius, WindowRadius), assign them directly
                        switch (propertyName)
                        {
                            
                            case "DoorRadius":
                                // The pattern needs a boxed float. A value stored as a double,
                                // such as 0.75d, fails the test, and Radius keeps whatever the
                                // Profile constructor gave it.
                                if (settingValue is float doorRadiusValue)
                                {
                                    result.Radius = doorRadiusValue;
                                }
                                break;
                            case "WindowRadius":
                                if (settingValue is float windowRadiusValue)
                                {
                                    result.WindowRadius = windowRadiusValue;
                                }
                                break;

                            default:
                                // Reached by a mapped name that is neither a MeasurementType
                                // member nor a radius; the setting is logged and dropped.
                                Console.WriteLine($"Unhandled property type '{propertyName}' for key: {key}");
                                break;
                        }
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// Follows the same steps as HandleSpeedPodProfile, with Energy and Push added to the
        /// mapping. They take the same route: a flag if the name parses as a MeasurementType,
        /// otherwise the unhandled-property log.
        /// </summary>
        private Profile HandleEnergyPodProfile(ManagedProfile profile)
        {
            Console.WriteLine($"Processing EnergyPod profile: {profile.Name}");
            var result = new Profile(profile.Name, profile.DeviceType, profile.UniqueID);

            // Convert the collection of settings into a dictionary for easy key-based lookup
            var settingsDict = profile.Definition.Settings.ToDictionary(setting => setting.UniqueKey, setting => setting.Value);


            // Mapping specific settings to relevant fields in Profile class
            var keyToMeasurementMapping = new Dictionary<DynamicSettingInfo.Key, string>
{
        { Key.ClosingSpeed, "ClosingSpeed" },
        { Key.WindowDisplacement, "WindowDisplacement" },
        { Key.DoorAngle, "DoorAngle" },
        { Key.Hingetip, "Hingetip" },
        { Key.Friction, "Friction" },
        { Key.DoorRadius, "DoorRadius" },
        { Key.WindowRadius, "WindowRadius" },
        { Key.Spring, "Spring" },
        { Key.Energy, "Energy" },
        {Key.Push, "Push"}
    };
            // As in the SpeedPod builder, duplicate UniqueKeys have already thrown in ToDictionary
            // before this loop runs, and missing or null settings are skipped.
            foreach (var key in keyToMeasurementMapping.Keys)
            {
                object settingValue = null;
                if (settingsDict.TryGetValue(key, out var value))
                {
                    settingValue = value;
                }
                if (settingValue != null)
                {
                    var propertyName = keyToMeasurementMapping[key];

                    // Check if the property is a MeasurementType (like ClosingSpeed or WindowDisplacement)
                    if (Enum.TryParse<MeasurementType>(propertyName, out var measurementType))
                    {
                        // Add the MeasurementType to RequiredMeasurements when its flag is set
                        if (settingValue is bool measurementFlag && measurementFlag)
                        {
                            // Each type is added once per true flag found in this pass over the
                            // mapping.
                            result.AddMeasurementTypeToRequiredMeasurements(measurementType);
                        }
                    }
                    else
                    {
                        // For other properties (DoorRadius, WindowRadius), assign them directly
                        switch (propertyName)
                        {

                            case "DoorRadius":
                                if (settingValue is float doorRadiusValue)
                                {
                                    result.Radius = doorRadiusValue;
                                }
                                break;
                            // A boxed float such as 1.2f sets WindowRadius; any other value type
                            // leaves it unchanged.
                            case "WindowRadius":
                                if (settingValue is float windowRadiusValue)
                                {
                                    result.WindowRadius = windowRadiusValue;
                                }
                                break;

                            default:
                                Console.WriteLine($"Unhandled property type '{propertyName}' for key: {key}");
                                break;
                        }
                    }
                }
            }

            // If no setting matched, the Profile carries only the name, device type and ID.
            return result;
        }
    }
}
