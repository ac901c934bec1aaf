using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Contract.Common;

namespace Ixtelin.Synapse3.Common
{
    /// <summary>
    /// What a product supports, as listed in DeviceDefinitions.xml.
    /// </summary>
    public class DeviceInstance
    {
        [XmlAttribute]
        public uint Product_ID { get; set; }

        [XmlArrayItem("Effect")]
        public List<string> SupportedEffects { get; set; }

        public WaveDirection WaveDirection { get; set; }
    }

    public static class DeviceHelper
    {
        private static readonly Lazy<List<DeviceInstance>> definitions = new Lazy<List<DeviceInstance>>(ReadDefinitions);

        /// <summary>
        /// Looks the product up in the device definitions shipped beside the program; a product
        /// they don't list gives null.
        /// </summary>
        public static DeviceInstance GetDeviceInstance(Device device)
        {
            return definitions.Value.FirstOrDefault(d => d.Product_ID == device.Product_ID);
        }

        private static List<DeviceInstance> ReadDefinitions()
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(List<DeviceInstance>), new XmlRootAttribute("DeviceDefinitions"));
            using (XmlReader xmlReader = XmlReader.Create(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DeviceDefinitions.xml")))
            {
                return (List<DeviceInstance>)xmlSerializer.Deserialize(xmlReader);
            }
        }
    }
}
