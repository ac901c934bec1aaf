/*
 * Tests DeviceHelper.GetDeviceInstance against the DeviceDefinitions.xml in the test run's base
 * directory, with one product that file lists and one it doesn't.
 */
using System.Collections.Generic;
using Contract.Common;
using Ixtelin.Synapse3.Common;
using Xunit;

namespace Ixtelin.Synapse3.Tests
{
    public class DeviceHelperTests
    {
        private static DeviceInstance Lookup(uint productId)
        {
            DeviceInfo device = new DeviceInfo { Handle = 1, Name = "Keyboard", Product_ID = productId };
            // The lookup takes a Device and matches on Product_ID alone, so the other fields only
            // need to be set.
            return DeviceHelper.GetDeviceInstance(UtilityFunctions.ConvertDevice(device));
        }

        [Fact]
        public void ListedProductGivesItsEffectsAndWaveDirection()
        {
            DeviceInstance instance = Lookup(550);

            Assert.NotNull(instance);
            // Assert.Equal compares these lists item by item, so the file must list the effects in
            // this order.
            Assert.Equal(new List<string> { "spectrum", "breathing", "static", "ripple", "reactive", "starlight", "wave", "none" }, instance.SupportedEffects);
            Assert.Equal(WaveDirection.LeftRight, instance.WaveDirection);
        }

        [Fact]
        public void UnlistedProductGivesNull()
        {
            // Product 551 is not in the definitions, so FirstOrDefault returns null instead of
            // throwing.
            Assert.Null(Lookup(551));
        }
    }
}
