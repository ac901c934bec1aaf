using System.Collections.Generic;
using Contract.Common;

namespace Ixtelin.Synapse3.Common
{
    /// <summary>
    /// The application's current state, filled by the host: the device on show, the active
    /// profile and the devices plugged in.
    /// </summary>
    public class ApplicationSetting
    {
        public static ApplicationSetting _instance;

        public DeviceInfo CurrentDevice { get; set; }
        public Profile ActiveProfile { get; set; }
        public List<DeviceInfo> PlugedDevices { get; } = new List<DeviceInfo>();

        public static ApplicationSetting GetApplicationSettingInstance()
        {
            if (_instance == null)
            {
                _instance = new ApplicationSetting();
            }
            return _instance;
        }
    }
}
