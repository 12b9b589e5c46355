using System;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Valnenix.System;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// Configuration of DIGIPW253-H
    /// </summary>
    public class digidlhConfiguration : DeviceConfiguration, IXmlSerializable
    {
        private static int maxSize = 24;
        FeatureControlH  featureControl;

        /// <summary>
        /// Used only by the XML serializer, which needs a parameterless constructor. Every byte
        /// starts at 255 so that each getter below returns its documented default until real data
        /// is loaded.
        /// </summary>
        private digidlhConfiguration()
            : this(new byte[digidlhConfiguration.maxSize])  //we have to initialize the data with something.
        {
            for (int i = 0; i < digidlhConfiguration.maxSize; i++)
                this.data[i] = 255;

        }
        
        /// <summary>
        /// The wrapper objects created below hold a reference to this array, not a copy. Changes
        /// made through them therefore go straight into the configuration bytes.
        /// </summary>
        internal digidlhConfiguration(byte[] data)
            : base(data)
        {
        }



        /// <summary>
        /// Gets or sets the feature control.
        /// </summary>
        /// <value>
        /// The feature control.
        /// </value>
        public FeatureControlH FeatureControl
        {
            get
            {
                // The wrapper is created on first use and cached. Reads and writes made through it
                // go to the same array as this object's own properties.
                if (featureControl == null)
                {
                    featureControl = new FeatureControlH(ref data);
                }
                return featureControl;
            }
            set
            {
                // The cached wrapper is dropped so the next get builds a new one over the current
                // array.
                featureControl = null;
                // Only byte 0 is taken from the value, at the same offset, so the value must wrap
                // an array with this class's layout.
                Array.Copy(value.ToBytes(), 0, data, 0, 1);
            }
        }

        /// <summary>
        /// Gets or sets the Bluetooth access point channel.
        /// </summary>
        /// <value>
        /// The access point channel.
        /// </value>
        public byte AccessPointChannel
        {
            get
            {
                // A value of 255 marks an unset byte. For example, the factory-filled block reads
                // as channel 1.
                if (data[3] == 255)
                {
                    return 1;
                }
                else
                {
                    return data[3];
                }
            }
            set
            {
                data[3] = value;
            }

        }


        DataBundleControlH dataControl;
        /// <summary>
        /// Gets or sets the data bundle control.
        /// </summary>
        /// <value>
        /// The data bundle control.
        /// </value>
        public DataBundleControlH DataBundleControl
        {
            get
            {
                if (dataControl == null)
                {
                    dataControl = new DataBundleControlH(ref data);
                }
                return dataControl;
            }
            set
            {
                dataControl = null;
                // Bytes 4 and 5 are copied from the same offsets of the value's array. Byte 6, the
                // delay, is left untouched.
                Array.Copy(value.ToBytes(), 4, data, 4, 2);
            }
        }


        /// <summary>
        /// Delay before sending the data bundle. (50 ms ticks, min 500 ms)
        /// </summary>
        public byte DataBundleDelay
        {
            get
            {
                // 255 means unset and reads as 6 ticks. At 50 ms per tick that is 300 ms. The
                // setter does not enforce the 500 ms minimum in the summary.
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
        /// CAN address of the device (0-250)
        /// </summary>
        /// <value>
        /// The CAN address.
        /// </value>
        public byte CANAddress
        {
            get
            {
                // 255 means unset and reads as address 250. The setter stores any byte, including
                // 251 to 254.
                if (data[8] == 255)
                {
                    return 250;
                }
                else
                {
                    return data[8];
                }
            }
            set
            {
                data[8] = value;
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
                // Only bit 0x80 of byte 9 is used. The setter keeps the other bits of that byte.
                return (((data[9] & 0x80) == 0x80) ? (Bit)true : (Bit)false);
            }
            set
            {
                data[9] = ((bool)value) ? (byte)(data[9] | 0x80) : (byte)(data[9] & ~0x80);
            }
        }




        /// <summary>
        /// DigitalInputControl
        /// </summary>
        private DigitalInputControl digitalInputControl;
        /// <summary>
        /// Gets or sets the digital input control.
        /// </summary>
        /// <value>
        /// The digital input control.
        /// </value>
        public DigitalInputControl DigitalInputControl
        {
            get
            {
                if (digitalInputControl == null)
                {
                    digitalInputControl = new DigitalInputControl(ref this.data);
                }
                return digitalInputControl;
            }
            set
            {
                digitalInputControl = null;
                // Bytes 12 to 14 (inputs, logging and ignition) are taken from the value at the
                // same offsets.
                Array.Copy(value.ToBytes(), 12, data, 12, 3);
            }
        }

        /// <summary>
        /// DigitalOutputControl
        /// </summary>
        private DigitalOutputControl digitalOutputControl;
        public DigitalOutputControl DigitalOutputControl
        {
            get
            {
                if (digitalOutputControl == null)
                {
                    digitalOutputControl = new DigitalOutputControl(ref data);
                }
                return digitalOutputControl;
            }
            set
            {
                digitalOutputControl = null;
                // Only byte 15 is copied.
                Array.Copy(value.ToBytes(), 15, data, 15, 1);
            }
        }


        /// <summary>
        /// AnalogueInputControl
        /// </summary>
        private AnalogueInputControl analogueInputControl;
        public AnalogueInputControl AnalogueInputControl
        {
            get
            {
                if (analogueInputControl == null)
                {
                    analogueInputControl = new AnalogueInputControl(ref data);
                }
                return analogueInputControl;
            }
            set
            {
                analogueInputControl = null;
                // Bytes 16 and 17 are copied from the same offsets of the value's array.
                Array.Copy(value.ToBytes(), 16, data, 16, 2);
            }
        }




        /// <summary>
        /// Idle times for the analogue inputs 0 and 1 and the supply voltage in seconds.
        /// </summary>
        public UInt16 Analogue0Interval
        {
            get
            {
                // The interval is stored little-endian in bytes 18 and 19. For example, 0x3C, 0x00
                // is 60 s. 0xFFFF means unset and reads as 60.
                UInt16 time = ByteArray.ToLittleEndianUInt16(data, 18);
                if (time == 0xFFFF)
                {
                    return 60;
                }
                else
                {
                    return time;
                }
            }
            set
            {
                Array.Copy(ByteArray.FromLittleEndianUInt16(value), 0, data, 18, 2);

            }
        }
        /// <summary>
        /// Idle times for the analogue inputs 0 and 1 and the supply voltage in seconds.
        /// </summary>
        public UInt16 Analogue1Interval
        {
            get
            {
                // Same encoding as Analogue0Interval, using bytes 20 and 21.
                UInt16 time = ByteArray.ToLittleEndianUInt16(data, 20);
                if (time == 0xFFFF)
                {
                    return 60;
                }
                else
                {
                    return time;
                }
            }
            set
            {
                Array.Copy(ByteArray.FromLittleEndianUInt16(value), 0, data, 20, 2);

            }
        }
        /// <summary>
        /// Idle times for the analogue inputs 0 and 1 and the supply voltage in seconds.
        /// </summary>
        public UInt16 SupplyVoltageInterval
        {
            get
            {
                // Same encoding, using bytes 22 and 23, the last two bytes of the 24-byte block.
                UInt16 time = ByteArray.ToLittleEndianUInt16(data, 22);
                if (time == 0xFFFF)
                {
                    return 60;
                }
                else
                {
                    return time;
                }
            }
            set
            {
                Array.Copy(ByteArray.FromLittleEndianUInt16(value), 0, data, 22, 2);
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

            // The whole block is replaced with the hex text of the element. Its length follows the
            // text, not maxSize.
            this.data = ByteArray.FromHexString(reader.ReadElementContentAsString());
        }

        /// <summary>
        /// Converts an object into its XML representation.
        /// </summary>
        /// <param name="writer">The <see cref="T:System.Xml.XmlWriter"/> stream to which the object is serialized.</param>
        public void WriteXml(global::System.Xml.XmlWriter writer)
        {
            // Writes the raw block as one hex string. ReadXml reads back exactly this format.
            writer.WriteString(ByteArray.ToHexString(this.data));
        }

    }  
}
