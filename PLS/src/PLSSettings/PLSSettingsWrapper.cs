using System;
using System.Collections.Generic;
using System.Linq;
using CalvoMex.Data;
using CalvoMex.EZAnything;
using CalvoMex.EZAnything.Data;
using CalvoMex.EZAnything.Data.DynamicSettings;
using CalvoMex.EZAnything.Data.Models;
using CalvoMex.EZAnything.Data.SettingProfiles;
using CalvoMex.EZAnything.Data.SettingProfiles.Persistence;

namespace PLS.PLSSettings
{
    /// <summary>
    /// Wraps a loaded settings file and applies device defaults and saved profiles to a Model's
    /// door locations.
    /// </summary>
    public class PLSSettingsWrapper
    {
        // Dont not change the following constants!
        // If you alter these constants existing users' settings will be incompatible.

        private const uint EMPTY_PROFILE_ID = 0xFFFFFFFF;
        private const string EMPTY_PROFILE_NAME = "PLS Empty Profile";
        private static readonly DateTimeOffset EMPTY_PROFILE_DATE = new DateTime(2022, 05, 12, 13, 12, 0, DateTimeKind.Utc);

        /// <summary>
        /// Created once on first read and shared by every instance, so all callers see the same
        /// profile object with a fixed ID, date and name.
        /// </summary>
        private static Lazy<SettingProfile> _emptyProfile = new Lazy<SettingProfile>(() => new SettingProfile((SettingProfile.ID)EMPTY_PROFILE_ID, EMPTY_PROFILE_DATE, EMPTY_PROFILE_NAME, null));

        public SettingProfile EmptyProfile
        {
            get
            {
                return _emptyProfile.Value;
            }
        }

        public CalvoMex.Data.Settings LoadedSettingsFile { get; set; }

        public Connect EZAConnect { get; set; }

        public ProfileManager PLSInstance { get; set; }

        public PLSSettingsWrapper(CalvoMex.Data.Settings settingsFile) => LoadedSettingsFile = settingsFile;

        public T GetSetting<T>(string settingName, T defaultSetting) =>
        LoadedSettingsFile.GetSetting(settingName, defaultSetting);

        public List<T> GetSettingList<T>(string settingName, List<T> defaultSetting) =>
            LoadedSettingsFile.GetSettingList(settingName, defaultSetting);

        public void SetSetting<T>(string settingName, T setSetting) => LoadedSettingsFile.SetSetting(settingName, setSetting);

        public void SaveSettings() => LoadedSettingsFile.SaveSettings();

        /// <summary>
        /// For each distinct profile name, every location that uses it is first reset to the device
        /// defaults and then overlaid with the profile's own settings, so profile values win. A
        /// name with no matching stored profile still resets its locations to defaults.
        /// </summary>
        public Model OverwriteModelWithProfiles(List<string> profileNames, Model newModel, DynamicSettingSet deviceSettings)
        {
            // Distinct stops a repeated name from resetting and reapplying the same locations
            // twice.
            foreach (var profile in profileNames.Distinct())
            {
                var p = PLSInstance[DeviceType.EZAnythingDoors].FirstOrDefault(x => x.Name == profile);

                foreach (var location in (DoorLocation[])Enum.GetValues(typeof(DoorLocation)))
                {
                    if (newModel.UsesProfileAtLocation(profile, location))
                    {
                        // Defaults must come before the profile settings; reversing the order
                        // would let defaults overwrite saved values.
                        ApplyDefaultSettingsToModel(deviceSettings, newModel, location);

                        if (p != null)
                            foreach (var setting in p.Definition.Settings)
                                ApplyModelProfileSettingToModel(setting, newModel, location);
                    }
                }
            }

            return newModel;
        }

        /// <summary>
        /// Applies the default value to the model based on the key
        /// </summary>
        /// <param name="settingSet">The DynamicSettingSet for the door</param>
        /// <param name="newModel">The model to apply the settings to</param>
        /// <param name="location">The location to apply the settings to (e.g. DoorLocation.LHFR)</param>
        public void ApplyDefaultSettingsToModel(DynamicSettingSet settingSet, Model newModel, DoorLocation location)
        {
            if (settingSet.TryGetValue((DynamicSettingInfo.Key)SettingUniqueKeyValues.Radius, out var radiusInfo))
            {
                // Raw value is thousandths of an inch, so a default of 1500 becomes a radius of
                // 1.5 inches.
                double radiusInInches = (float)radiusInfo.Default; // the raw unit is thousandths of an inch, must convert to inches
                radiusInInches /= 1000;

                newModel.SetRadius(location, radiusInInches);
            }

            if (settingSet.TryGetValue((DynamicSettingInfo.Key)SettingUniqueKeyValues.LowerPerimeterTolerance, out var perimLowerTolInfo))
            {
                // Tolerances and warnings are always written to profile index 0.
                newModel.OverwriteLowerTolerance(location: location, tolerance: (float)perimLowerTolInfo.Default, profileIndex: 0);
            }

            if (settingSet.TryGetValue((DynamicSettingInfo.Key)SettingUniqueKeyValues.UpperPerimeterTolerance, out var perimUpperTolInfo))
            {
                newModel.OverwriteUpperTolerance(location: location, tolerance: (float)perimUpperTolInfo.Default, profileIndex: 0);
            }

            if (settingSet.TryGetValue((DynamicSettingInfo.Key)SettingUniqueKeyValues.UpperWarning, out var uWarningInfo))
            {
                newModel.OverwriteUpperWarning(location: location, warning: ((float)uWarningInfo.Default), profileIndex: 0);
            }

            if (settingSet.TryGetValue((DynamicSettingInfo.Key)SettingUniqueKeyValues.LowerWarning, out var lWarningInfo))
            {
                newModel.OverwriteLowerWarning(location: location, warning: ((float)lWarningInfo.Default), profileIndex: 0);
            }

            if (settingSet.TryGetValue((DynamicSettingInfo.Key)SettingUniqueKeyValues.DeviceSpeedUnits, out var deviceSpeedUnits))
            {
                // Units are stored in the shared settings file rather than on the model, so the
                // last location processed sets them for the whole application.
                LoadedSettingsFile.SetSetting("SpeedUnits", (Enum)deviceSpeedUnits.Default);
            }
            if (settingSet.TryGetValue((DynamicSettingInfo.Key)SettingUniqueKeyValues.DevicePositionUnits, out var devicePositionUnits))
            {
                LoadedSettingsFile.SetSetting("PositionUnits", (Enum)devicePositionUnits.Default);
            }

            // Only a true value is applied, and only to an enabled location; a false default never
            // turns a window off.
            if (settingSet.TryGetValue((DynamicSettingInfo.Key)SettingUniqueKeyValues.WindowEnabled, out var windowEnabled))
            {
                // If the doorinfo I got was for windows and windows are enabled and this door is enabled then enable windows

                if ((bool)windowEnabled.Default)
                    if (newModel.HasLocationEnabled(location))
                        newModel.OverwriteWindowEnabled(location, (bool)windowEnabled.Default);
            }

            if (settingSet.TryGetValue((DynamicSettingInfo.Key)SettingUniqueKeyValues.WindowRadius, out var windowRadius))
            {
                // Same thousandths-of-an-inch scaling as the door radius: 2500 becomes 2.5 inches.
                double windowRadiusInInches = (float)windowRadius.Default;
                windowRadiusInInches /= 1000;
                newModel.SetWindowRadius(location, windowRadiusInInches);
            }
        }

        /// <summary>
        /// Applies a single profile setting to the model based on the setting's key
        /// </summary>
        /// <param name="setting">The profile setting to apply</param>
        /// <param name="newModel">The model to apply the setting to</param>
        /// <param name="location">The location to apply the setting to (e.g. DoorLocation.LHFR)</param>
        public void ApplyModelProfileSettingToModel(DynamicSetting setting, Model newModel, DoorLocation location)
        {
            // The key is narrowed to ushort before the enum cast, so only keys that fit in 16 bits
            // can match a case; any key with no case is ignored.
            switch ((SettingUniqueKeyValues)(ushort)setting.UniqueKey)
            {
                case SettingUniqueKeyValues.Radius:
                    {
                        // Divided by 1000 as for defaults, so a profile value of 1250 gives 1.25
                        // inches.
                        double radiusInInches = (float)setting.Value; // the raw unit is thousandths of an inch, must convert to inches
                        radiusInInches /= 1000;
                        newModel.SetRadius(location, radiusInInches);
                        break;
                    }

                case SettingUniqueKeyValues.LowerPerimeterTolerance:
                    newModel.OverwriteLowerTolerance(location: location, tolerance: (float)setting.Value, profileIndex: 0);
                    break;

                case SettingUniqueKeyValues.UpperPerimeterTolerance:
                    newModel.OverwriteUpperTolerance(location: location, tolerance: (float)setting.Value, profileIndex: 0);
                    break;

                case SettingUniqueKeyValues.UpperWarning:
                    newModel.OverwriteUpperWarning(location: location, warning: (float)setting.Value, profileIndex: 0);
                    break;

                case SettingUniqueKeyValues.LowerWarning:
                    newModel.OverwriteLowerWarning(location: location, warning: (float)setting.Value, profileIndex: 0);
                    break;

                case SettingUniqueKeyValues.DeviceSpeedUnits:
                    LoadedSettingsFile.SetSetting("SpeedUnits", (Enum)setting.Value);
                    break;

                case SettingUniqueKeyValues.DevicePositionUnits:
                    LoadedSettingsFile.SetSetting("PositionUnits", (Enum)setting.Value);
                    break;

                case SettingUniqueKeyValues.WindowEnabled:
                    // As with defaults, a false profile value leaves the current window state
                    // unchanged.
                    if ((bool)setting.Value)
                        if (newModel.HasLocationEnabled(location))
                            newModel.OverwriteWindowEnabled(location, (bool)setting.Value);
                    break;

                case SettingUniqueKeyValues.WindowRadius:
                    {
                        double windowRadiusInInches = (float)setting.Value;
                        windowRadiusInInches /= 1000;
                        newModel.SetWindowRadius(location, windowRadiusInInches);
                        break;
                    }
            }
        }

        /// <summary>
        /// Maps 0 and 1 to display names; any other value yields an empty string.
        /// </summary>
        private string ConTypeToStringConverter(double type)
        {
            if (type == 0)
                return "Wi-Fi";

            if (type == 1)
                return "BlueTooth";

            return "";
        }

        private void SetDoorActive(byte fromDevice, Model newModel)
        {
            // The device byte is read as DoorLocation flags, so each bit enables or disables one
            // door; a zero byte disables every door listed below.
            var activeDoors = (DoorLocation)fromDevice;

            // values come as a bitflag that will either 'and' with the value to re-enable the door or not depending on state.
            newModel.IsTrunkEnabled = activeDoors.HasFlag(DoorLocation.Trunk);
            newModel.IsRHRREnabled = activeDoors.HasFlag(DoorLocation.RHRR);
            newModel.IsRHFREnabled = activeDoors.HasFlag(DoorLocation.RHFR);
            newModel.IsLHRREnabled = activeDoors.HasFlag(DoorLocation.LHRR);
            newModel.IsLHFREnabled = activeDoors.HasFlag(DoorLocation.LHFR);
            newModel.IsHoodEnabled = activeDoors.HasFlag(DoorLocation.Hood);
        }
    }
}
