using System;
using System.IO;
using System.Xml.Serialization;

namespace Velbebex.Automotive.OBD.J2534
{
    /// <summary>
    /// Represents a single config parameter/value pair.
    /// </summary>
    public readonly struct SConfig
    {
        /// <summary>
        /// Field order and width decide the native layout that the array marshaller copies, so they
        /// must match the native parameter struct.
        /// </summary>
        private readonly uint _parameter, _value;

        /// <inheritdoc/>
        public SConfig(uint parameter, uint value)
        {
            _parameter = parameter;
            _value = value;
        }

        /// <summary>
        /// Constructs an SConfig from its XML form.
        /// </summary>
        public static SConfig FromXml(string xml)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(SConfigSerializable));

            using (StringReader reader = new StringReader(xml))
            {
                // Throws if the XML root is not "SConfig".
                SConfigSerializable serializableObject = (SConfigSerializable)(serializer.Deserialize(reader));

                return new SConfig(serializableObject.Parameter, serializableObject.Value);
            }
        }

        /// <summary>
        /// Serializes an SConfig to its XML form.
        /// </summary>
        public string ToXml()
        {
            var serializableObject = new SConfigSerializable()
            {
                Parameter   = _parameter,
                Value       = _value
            };

            XmlSerializer serializer = new XmlSerializer(typeof(SConfigSerializable));

            using (StringWriter writer = new StringWriter())
            {
                serializer.Serialize(writer, serializableObject);
                return writer.ToString();
            }
        }

        /// <summary>
        /// Serializable version of SConfig.
        /// </summary>
        [Serializable]
        [XmlRoot("SConfig")]
        public class SConfigSerializable
        {
            /// <summary>
            /// Config parameter.
            /// </summary>
            public uint Parameter { get; set; }

            /// <summary>
            /// Config value.
            /// </summary>
            public uint Value { get; set; }
        }
    }
}
