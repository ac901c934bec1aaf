// Stand-in for the device service and its devices. The service that drives the devices'
// firmware is not part of this project; this file holds only the members that the project
// calls, so that the control can run without it. Each device keeps the last effect set on it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Contract.Common
{
    public class DeviceInfo
    {
        public uint Edition_ID { get; set; }
        public string Firmware_Version { get; set; }
        public uint Handle { get; set; }
        public uint Layout { get; set; }
        public string Name { get; set; }
        public uint Product_ID { get; set; }
        public string Serial_Number { get; set; }
        public string SKU_ID { get; set; }
        public uint Type { get; set; }
        public uint Vendor_ID { get; set; }
    }

    public class Device : DeviceInfo
    {
    }

    public class Profile
    {
    }

    public class DeviceEventsClient
    {
        private static readonly DeviceEventsClient instance = new DeviceEventsClient();

        public static DeviceEventsClient getInstance()
        {
            return instance;
        }
    }

    public class PowerSwitch
    {
        public uint State { get; set; }
    }

    public class PowerSwitchClient
    {
        /// <summary>
        /// The stand-in's devices have no power switch.
        /// </summary>
        public PowerSwitch GetByDeviceHandle(uint handle)
        {
            return null;
        }
    }
}

namespace Contract.BasicLightingEffectsLib
{
    using Contract.Common;

    public class RzColor
    {
        public byte Red { get; set; }
        public byte Green { get; set; }
        public byte Blue { get; set; }
        public bool IsBlank { get; set; }
    }

    public class BasicLightingEffect
    {
        public string Effect { get; set; }
        public List<RzColor> Colors { get; set; } = new List<RzColor>();
        public bool RandomColor { get; set; }
        public string Duration { get; set; }
        public string Direction { get; set; }
    }

    public class FWBasicLightingEffect
    {
        public Profile Profile { get; set; }
        public Device Device { get; set; }
        public BasicLightingEffect BasicEffect { get; set; }
    }

    /// <summary>
    /// Plays the devices: each device handle keeps a copy of the last effect set on it, and a
    /// device that was never set shows spectrum, its start-up effect.
    /// </summary>
    public class LightingEffectsClient : IDisposable
    {
        private static readonly Dictionary<uint, FWBasicLightingEffect> deviceEffects = new Dictionary<uint, FWBasicLightingEffect>();

        public FWBasicLightingEffect GetFWBasicLighting(uint handle)
        {
            lock (deviceEffects)
            {
                FWBasicLightingEffect stored;
                if (deviceEffects.TryGetValue(handle, out stored))
                {
                    return Copy(stored);
                }
            }
            return new FWBasicLightingEffect { BasicEffect = new BasicLightingEffect { Effect = "spectrum" } };
        }

        public Task SetFWBasicLightingEffectAsync(FWBasicLightingEffect effect)
        {
            lock (deviceEffects)
            {
                deviceEffects[effect.Device.Handle] = Copy(effect);
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// The stand-in holds no connection to release.
        /// </summary>
        public void Dispose()
        {
        }

        private static FWBasicLightingEffect Copy(FWBasicLightingEffect effect)
        {
            BasicLightingEffect basic = effect.BasicEffect;
            return new FWBasicLightingEffect
            {
                Profile = effect.Profile,
                Device = effect.Device,
                BasicEffect = new BasicLightingEffect
                {
                    Effect = basic.Effect,
                    Colors = basic.Colors.Select(c => new RzColor { Red = c.Red, Green = c.Green, Blue = c.Blue, IsBlank = c.IsBlank }).ToList(),
                    RandomColor = basic.RandomColor,
                    Duration = basic.Duration,
                    Direction = basic.Direction
                }
            };
        }
    }
}
