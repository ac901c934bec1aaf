using System;
using System.IO;
using System.Linq;
using System.Windows;
using Contract.Common;

namespace Ixtelin.Synapse3.Common
{
    public static class UtilityFunctions
    {
        private static Uri languageSource;

        /// <summary>
        /// Raised after the UI language has changed.
        /// </summary>
        public static event Action LanguageChange;

        /// <summary>
        /// Puts the strings dictionary of the language (such as "en-US") from CommonResources into
        /// the application's resources, in place of the one before, and raises LanguageChange.
        /// </summary>
        public static void SetLanguage(string language)
        {
            Uri source = new Uri("/Ixtelin.Synapse3.CommonResources;component/Resources/Strings/StringResources." + language + ".xaml", UriKind.Relative);
            var dictionaries = Application.Current.Resources.MergedDictionaries;
            if (languageSource != null)
            {
                dictionaries.Remove(dictionaries.FirstOrDefault(d => d.Source == languageSource));
            }
            dictionaries.Add(new ResourceDictionary { Source = source });
            languageSource = source;
            LanguageChange?.Invoke();
        }

        /// <summary>
        /// The folder beside the program that holds the UI settings files.
        /// </summary>
        public static string GetUISettingsPath()
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UISettings");
        }

        public static Device ConvertDevice(DeviceInfo deviceInfo)
        {
            return new Device
            {
                Edition_ID = deviceInfo.Edition_ID,
                Firmware_Version = deviceInfo.Firmware_Version,
                Handle = deviceInfo.Handle,
                Layout = deviceInfo.Layout,
                Name = deviceInfo.Name,
                Product_ID = deviceInfo.Product_ID,
                Serial_Number = deviceInfo.Serial_Number,
                SKU_ID = deviceInfo.SKU_ID,
                Type = deviceInfo.Type,
                Vendor_ID = deviceInfo.Vendor_ID
            };
        }

        public static string UppercaseFirst(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            return char.ToUpperInvariant(value[0]) + value.Substring(1);
        }

        /// <summary>
        /// The effect's name in the current UI language: the string resource under its name.
        /// </summary>
        public static string GetLocalizedValue(EffectType effectType)
        {
            return (string)Application.Current.TryFindResource(effectType.ToString());
        }
    }
}
