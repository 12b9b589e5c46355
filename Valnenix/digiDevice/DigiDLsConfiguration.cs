using System;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Valnenix.System;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// Configuration of DIGIPW253-S
    /// </summary>
    public class digidlsConfiguration : DeviceConfiguration, IXmlSerializable
    {
        private static int maxSize = 24;

        /// <summary>
        /// Used by the XML serializer. The 255 fill gives the getters below their default readings.
        /// </summary>
        private digidlsConfiguration()
            : this(new byte[digidlsConfiguration.maxSize])  //we have to initialize the data with something.
        {
            for (int i = 0; i < digidlsConfiguration.maxSize; i++)
                this.data[i] = 255;

        }
        
        /// <summary>
        /// The wrappers below share this array by reference.
        /// </summary>
        internal digidlsConfiguration(byte[] data)
            : base(data)
        {
        }


        /// <summary>
        /// Gets or sets the wrapped command feature.
        /// </summary>
        /// <value>
        /// The wrapped command flag.
        /// </value>
        public Bit WrappedCommand
        {
            get
            {
                // Only bit 0x01 of byte 0 is used. The setter keeps the other bits.
                return (((data[0] & 0x01) == 0x01) ? (Bit)true : (Bit)false);
            }
            set
            {
                data[0] = ((bool)value) ? (byte)(data[0] | 0x01) : (byte)(data[0] & ~0x01);
            }
        }

        /// <summary>
        /// Gets or sets the baud rate.
        /// </summary>
        /// <value>
        /// 250  (250 Baud)
        ///  
        ///500  (500 Baud)
        ///  
        ///1000 (1 kBaud)
        ///  
        ///2000 (2 kBaud)
        /// </value>
        public UInt16 BaudRate
        {
            get
            {
                // Little-endian in bytes 2 and 3. For example, 0xE8, 0x03 is 1000. There is no
                // unset default, so the 255 fill reads as 65535.
                return (UInt16)((UInt16)data[2]+ (UInt16)(data[3]*256));
            }
            set
            {
                // Low byte first. For example, 2000 is stored as 0xD0, 0x07.
                data[2] = (byte)(value &0x00FF);
                data[3] = (byte)((value & 0xFF00)>>8);
            }
        }

        DataBundleControlS dataControl;
        /// <summary>
        /// Gets or sets the data bundle control.
        /// </summary>
        /// <value>
        /// The data bundle control.
        /// </value>
        public DataBundleControlS DataBundleControl
        {
            get
            {
                if (dataControl == null)
                {
                    dataControl = new DataBundleControlS(ref data);
                }
                return dataControl;
            }
            set
            {
                dataControl = null;
                // Copies bytes 4 and 5 at the same offsets from the value's array.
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
        /// CAN address of the device (0-250)
        /// </summary>
        /// <value>
        /// The can address.
        /// </value>
        public byte CANAddress
        {
            get
            {
                // 255 means unset and reads as address 250.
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
        /// Gets or sets the can terminator.
        /// </summary>
        /// <value>
        /// The can terminator.
        /// </value>
        public Bit CANTerminator
        {
            get
            {
                // Bit 0x80 of byte 9. It shares the byte with UseCANTachographSource, so each
                // setter keeps the other bits.
                return (((data[9] & 0x80) == 0x80) ? (Bit)true : (Bit)false);
            }
            set
            {
                data[9] = ((bool)value) ? (byte)(data[9] | 0x80) : (byte)(data[9] & ~0x80);
            }
        }


        /// <summary>
        /// Gets or sets the use of the CAN Tachograph source.
        /// </summary>
        /// <value>
        /// Bluebox version 2.8.0 or higher is needed to be able to use this setting.
        /// </value>
        public Bit UseCANTachographSource
        {
            get
            {
                // Bit 0x20 of byte 9, next to the terminator bit.
                return (((data[9] & 0x20) == 0x20) ? (Bit)true : (Bit)false);
            }
            set
            {
                data[9] = ((bool)value) ? (byte)(data[9] | 0x20) : (byte)(data[9] & ~0x20);
            }
        }
        



        /// <summary>
        /// DigitalInputControl
        /// </summary>
        private DigitalInputControlS digitalInputControl;
        public DigitalInputControlS DigitalInputControl
        {
            get
            {
                if (digitalInputControl == null)
                {
                    digitalInputControl = new DigitalInputControlS(ref this.data);
                }
                return digitalInputControl;
            }
            set
            {
                digitalInputControl = null;
                // Bytes 12 to 14 are copied at the same offsets.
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
        private AnalogueInputControlS analogueInputControl;
        public AnalogueInputControlS AnalogueInputControl
        {
            get
            {
                if (analogueInputControl == null)
                {
                    analogueInputControl = new AnalogueInputControlS(ref data);
                }
                return analogueInputControl;
            }
            set
            {
                analogueInputControl = null;
                // Bytes 16 and 17 are copied at the same offsets.
                Array.Copy(value.ToBytes(), 16, data, 16, 2);
            }
        }


        
        /// <summary>
        /// Idle times for the analogue inputs 0 and 1 and the supply voltage in seconds.
        /// </summary>
        public UInt16 SupplyVoltageInterval
        {
            get
            {
                // Little-endian in bytes 22 and 23. 0xFFFF means unset and reads as 60 s.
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

            // Replaces the whole block with the hex content of the element.
            this.data = ByteArray.FromHexString(reader.ReadElementContentAsString());
        }

        /// <summary>
        /// Converts an object into its XML representation.
        /// </summary>
        /// <param name="writer">The <see cref="T:System.Xml.XmlWriter"/> stream to which the object is serialized.</param>
        public void WriteXml(global::System.Xml.XmlWriter writer)
        {
            // Serialized as one hex string.
            writer.WriteString(ByteArray.ToHexString(this.data));
        }

    }  
}
