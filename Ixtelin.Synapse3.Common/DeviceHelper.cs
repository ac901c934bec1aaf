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
        private static readonly XmlSerializer definitionsSerializer = new XmlSerializer(typeof(List<DeviceInstance>), new XmlRootAttribute("DeviceDefinitions"));

        /// <summary>
        /// Reads the device definitions shipped beside the program; a product they don't list
        /// gives null.
        /// </summary>
        public static DeviceInstance GetDeviceInstance(Device device)
        {
            using (XmlReader xmlReader = XmlReader.Create(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DeviceDefinitions.xml")))
            {
                List<DeviceInstance> definitions = (List<DeviceInstance>)definitionsSerializer.Deserialize(xmlReader);
                return definitions.FirstOrDefault(d => d.Product_ID == device.Product_ID);
            }
        }
    }
}
