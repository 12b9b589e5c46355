using System;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Valnenix.System;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// Configuration of DIGITP FMS/GPS modules
    /// </summary>
    public class FMSGPSModConfiguration : DeviceConfiguration, IXmlSerializable
    {
        /// <summary>
        /// This block is 12 bytes long.
        /// </summary>
        private static int maxSize = 12;
        FeatureControlFMSGPSMod featureControl;

         
        /// <summary>
        /// Used by the XML serializer. Filling with 255 makes each getter below return its
        /// documented default.
        /// </summary>
        private FMSGPSModConfiguration()
            : this(new byte[FMSGPSModConfiguration.maxSize])  //we have to initialize the data with something.
        {
            for (int i = 0; i < FMSGPSModConfiguration.maxSize; i++)
                data[i] = 255;

        }

        /// <summary>
        /// The wrappers below share this array by reference.
        /// </summary>
        internal FMSGPSModConfiguration(byte[] data)
            : base(data)
        {
        }

        /// <summary>
        /// Gets or sets the feature control.
        /// </summary>
        /// <value>
        /// The feature control.
        /// </value>
        public FeatureControlFMSGPSMod FeatureControl
        {
            get
            {
                if (featureControl == null)
                {
                    featureControl = new FeatureControlFMSGPSMod(ref data);
                }
                return featureControl;
            }
            set
            {
                featureControl = null;
                // Copies only byte 0 from the same offset of the value's array.
                Array.Copy(value.ToBytes(), 0, data, 0, 1);
            }
        }

        DataBundleControlFMSGPSMod dataControl;
        /// <summary>
        /// Gets or sets the data bundle control.
        /// </summary>
        /// <value>
        /// The data bundle control.
        /// </value>
        public DataBundleControlFMSGPSMod DataBundleControl
        {
            get
            {
                if (dataControl == null)
                {
                    dataControl = new DataBundleControlFMSGPSMod(ref data);
                }
                return dataControl;
            }
            set
            {
                dataControl = null;
                // Bytes 4 and 5 are copied at the same offsets. Byte 6, the delay, is not touched.
                Array.Copy(value.ToBytes(), 4, data, 4, 2);
            }
        }


        /// <summary>
        /// Gets or sets the CAN terminator.
        /// </summary>
        /// <value>
        /// The CAN terminator (1= CAN B, 0= CAN A).
        /// </value>
        public Bit CANTerminator
        {
            get
            {
                // Uses bit 0x80 of byte 9. The other bits of byte 9 are preserved by the setter.
                return (((data[9] & 0x80) == 0x80) ? (Bit)true : (Bit)false);
            }
            set
            {
                data[9] = ((bool)value) ? (byte)(data[9] | 0x80) : (byte)(data[9] & ~0x80);
            }
        }


        /// <summary>
        /// CAN baud rate in kBit/s (min= 250 kBit/s, max= 63.750 MBit/s)
        /// </summary>
        /// <value>
        /// The communication baud rate.
        /// </value>
        public uint BaudRate
        {
            get
            {
                // Byte 10 holds the rate in 250 kBit/s steps. Both 0 and 255 read as 250.
                if (data[10] == 0 || data[10] == 255)
                {
                    return 250;
                }
                else
                {
                    // Example: a stored 4 reads as 1000.
                    return (uint)data[10] * 250;
                }

            }
            set
            {
                // Integer division truncates, so 1100 is stored as 4 and reads back as 1000. The
                // cast keeps only the low 8 bits of the quotient.
                data[10] = (byte)(value / 250);
            }
        }

        /// <summary>
        /// Delay before sending the data bundle. (50 ms ticks, min 500 ms)
        /// </summary>
        public byte DataBundleDelay
        {
            get
            {
                // 255 means unset and reads as 6 ticks of 50 ms.
                if (data[6] == 255)
                {
                    return 6;
                }
                else
                {
                    return data[6];
                }
            }
            set
            {
                data[6] = value;
            }

        }

        /// <summary>
        /// GPS update interval in seconds (min 1, max 255)
        /// </summary>
        /// <value>
        /// The GPS interval.
        /// </value>
        public Byte GPSInterval
        {
            get
            {
                // A stored 0 reads as 255 s. The factory fill value 255 also reads as 255. The
                // setter accepts 0.
                if (data[11] == 0)
                {
                    return 255;
                }
                else
                {
                    return data[11];
                }
            }
            set
            {
                data[11] = value;
            }
        }


        /// <summary>
        /// This method is reserved for future use and should not be used.
        /// </summary>
        /// <returns>
        /// An <see cref="T:System.Xml.Schema.XmlSchema"/> that describes the XML representation of the object that is produced by the <see cref="M:System.Xml.Serialization.IXmlSerializable.WriteXml(System.Xml.XmlWriter)"/> method and consumed by the <see cref="M:System.Xml.Serialization.IXmlSerializable.ReadXml(System.Xml.XmlReader)"/> method.
        /// </returns>
        public XmlSchema GetSchema()
        {
            return null;
        }


        /// <summary>
        /// Generates an object from its XML representation.
        /// </summary>
        /// <param name="reader">The <see cref="T:System.Xml.XmlReader"/> stream from which the object is deserialized.</param>
        public void ReadXml(global::System.Xml.XmlReader reader)
        {

            // Replaces the whole block with the hex content of the element.
            this.data = ByteArray.FromHexString(reader.ReadElementContentAsString());
        }

        /// <summary>
        /// Converts an object into its XML representation.
        /// </summary>
        /// <param name="writer">The <see cref="T:System.Xml.XmlWriter"/> stream to which the object is serialized.</param>
        public void WriteXml(global::System.Xml.XmlWriter writer)
        {
            // Serialized as a single hex string, the form ReadXml expects.
            writer.WriteString(ByteArray.ToHexString(this.data));
        }

    }

}
