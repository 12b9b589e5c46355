/*
 * Reads and writes a file forwarding setting as a fixed 96-byte block. The forwarding type is an
 * IA5 string at offset 0 and the parameter count is at offset 32. From offset 64 there is one
 * 4-byte entry per parameter, holding its Name and Datatype as 16-bit values. A leading byte of 0
 * or 0xff reads back as no forwarding with no parameters, and so does data too short for the
 * stated count.
 */
using System;

namespace Valnenix.digiDevice
{
    public class FileForwarding
    {
        public FileForwarding()
        {
            ForwardingType = null;
            FileForwardingParameters = new Parameters(0);
        }

        /// <summary>
        /// Only 20 bytes are read for the type. Parameter i sits at 64 + i * 4, so parameter 2 has
        /// its Name at 72 and its Datatype at 74. The count byte is taken as given, and an entry
        /// past the end of data lands in the catch.
        /// </summary>
        internal FileForwarding(byte[] data)
        {
            if (data[0] == 0 || data[0] == 0xff)
            {
                ForwardingType = null;
                FileForwardingParameters = new Parameters(0);
            }
            else
            {
                try
                {
                    ForwardingType = Valnenix.System.ByteArray.ToIA5String(data, 0, 20);
                    FileForwardingParameters = new Parameters(data[32]);
                    for (byte i = 0; i < FileForwardingParameters.Length; i++)
                    {
                        FileForwardingParameters[i].Name = Valnenix.System.ByteArray.ToUInt16(data, 64 + i * 4);
                        FileForwardingParameters[i].Datatype = (Datatypes)(Valnenix.System.ByteArray.ToUInt16(data, 66 + i * 4));
                    }
                }
                catch (IndexOutOfRangeException)
                {
                    ForwardingType = null;
                    FileForwardingParameters = new Parameters(0);
                }
            }
        }

        public string ForwardingType
        {
            get;
            set;
        }

        public Parameters FileForwardingParameters
        {
            get;
            set;
        }

        /// <summary>
        /// With a null or empty ForwardingType nothing is written into the 96-byte buffer, so the
        /// parameters are left out as well. Only Name and Datatype are written, not Value. The
        /// Datatype goes out as its enum number: URL 0, Alphanumeric 1, EmailAddress 2, Numeric 3.
        /// </summary>
        internal byte[] ToBytes()
        {
            Valnenix.System.ByteArray data = new Valnenix.System.ByteArray(96);
            if (!string.IsNullOrEmpty(ForwardingType))
            {
                data.SetRange(0, Valnenix.System.ByteArray.FromIA5String(ForwardingType));
                data[32] = (byte)FileForwardingParameters.Length;
                for (byte i = 0; i < FileForwardingParameters.Length; i++)
                {
                    data.SetRange(64 + i * 4, Valnenix.System.ByteArray.FromUInt16(FileForwardingParameters[i].Name));
                    data.SetRange(66 + i * 4, Valnenix.System.ByteArray.FromUInt16((ushort)FileForwardingParameters[i].Datatype));
                }
            }
            return data.ToBytes();
        }

        public class Parameter : ICloneable
        {
            public ushort Name
            {
                get;
                set;
            }

            public Datatypes Datatype
            {
                get;
                set;
            }

            public string Value
            {
                get; set;
            }

            // Shallow copy
            public Parameter Clone()
            {
                return (Parameter)MemberwiseClone();
            }

            // Explicit interface implementation required.
            object ICloneable.Clone()
            {
                return MemberwiseClone();
            }
        }

        public class Parameters
        {
            private Parameter[] list;

            /// <summary>
            /// Every slot gets its own Parameter, so the indexer returns an object, not null, until
            /// a caller replaces one. With a byte count and a byte index there are at most 255
            /// entries.
            /// </summary>
            public Parameters(byte count)
            {
                list = new Parameter[count];
                for (int i = 0; i < count; i++)
                {
                    list[i] = new Parameter();
                }
            }

            public Parameter this[byte index]
            {
                get
                {
                    return list[index];
                }
                set
                {
                    list[index] = value;
                }
            }

            public int Length
            {
                get
                {
                    return list.Length;
                }
            }
        }

        public enum Datatypes
        {
            URL,
            Alphanumeric,
            EmailAddress,
            Numeric
        }
    }
}
