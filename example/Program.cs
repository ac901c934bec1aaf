using System;
using System.Windows;
using Contract.Common;
using Ixtelin.Synapse3.Common;

namespace Ixtelin.Synapse3.BTEffects.Example
{
    /// <summary>
    /// Plays the host application: sets the UI language and the current device, then shows the
    /// quick-effects panel in a window.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            Application application = new Application();
            UtilityFunctions.SetLanguage("en-US");

            // A keyboard that DeviceDefinitions.xml lists.
            DeviceInfo keyboard = new DeviceInfo
            {
                Handle = 1,
                Name = "Example Keyboard",
                Product_ID = 550,
                Serial_Number = "EX0000000001",
                Firmware_Version = "1.0"
            };
            ApplicationSetting settings = ApplicationSetting.GetApplicationSettingInstance();
            settings.ActiveProfile = new Profile();
            settings.CurrentDevice = keyboard;
            settings.PlugedDevices.Add(keyboard);

            Effects effects = new Effects();
            Window window = new Window { Title = "Quick effects", Width = 360, Height = 320, Content = effects };
            window.Loaded += async (sender, e) => await effects.OnLoad();
            application.Run(window);
        }
    }
}
