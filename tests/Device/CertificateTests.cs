/*
 * Builds a second-generation card certificate by hand from nested BER-TLV elements. It creates the
 * internal Certificate_G2 parser through its non-public constructor, checks that each public field
 * is filled from its tag, and checks that ToBytes writes the same bytes back. Most field values
 * are fill patterns, so each one can be told apart from the others in the assertions.
 */
using System;
using System.Linq;
using Valnenix.digiDevice;
using Valnenix.System;
using Xunit;

namespace digiCentral.Tests.Device
{
    public class CertificateTests
    {
        private static byte[] Tlv(int tag, params byte[][] content)
        {
            var value = ByteArray.Concat(content);
            // Tags above 0xFF are written as two bytes with the high byte first, for example
            // 0x7F4E as 7F 4E; smaller tags take one byte.
            var tagBytes = tag > 0xFF ? new[] { (byte)(tag >> 8), (byte)tag } : new[] { (byte)tag };
            // Lengths below 0x80 fit in one byte; longer values use the 0x81 form with a single
            // length byte, so this builder covers values of up to 255 bytes.
            var length = value.Length < 0x80 ? new[] { (byte)value.Length } : new byte[] { 0x81, (byte)value.Length };
            return ByteArray.Concat(tagBytes, length, value);
        }

        private static byte[] Fill(int length, byte value)
        {
            return Enumerable.Repeat(value, length).ToArray();
        }

        /// <summary>
        /// A second-generation card certificate (BER-TLV, as read from the card's certificate EFs);
        /// its parser is internal to the card reading, so the test reaches it by reflection.
        /// </summary>
        [Fact]
        public void G2CertificateFieldsAreReadFromItsTlv()
        {
            var body = Tlv(0x7F4E,
                Tlv(0x5F29, new byte[] { 0x00 }),
                Tlv(0x42, Fill(8, 0x11)),
                Tlv(0x5F4C, Fill(7, 0x22)),
                Tlv(0x7F49,
                    Tlv(0x06, new byte[] { 0x2B, 0x24, 0x03, 0x03, 0x02, 0x08, 0x01, 0x01, 0x07 }),
                    Tlv(0x86, Fill(65, 0x04))),
                Tlv(0x5F20, Fill(8, 0x33)),
                Tlv(0x5F25, ByteArray.FromUInt32(1600000000)),
                Tlv(0x5F24, ByteArray.FromUInt32(1700000000)));
            var certificate = Tlv(0x7F21, body, Tlv(0x5F37, Fill(64, 0x55)));
            // The body's content is longer than 127 bytes, so its two tag bytes are followed by
            // the 0x81 long-form length; this keeps the parser's long-length path under test.
            Assert.Equal(0x81, body[2]);

            var type = typeof(NamingConventions).Assembly.GetType("Valnenix.digiDevice.Certificate_G2");
            // The constructor is non-public, so CreateInstance is given the NonPublic binding
            // flags and the raw certificate bytes as its one argument.
            var parsed = Activator.CreateInstance(type, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null, new object[] { certificate }, null);
            Func<string, object> field = name => type.GetField(name).GetValue(parsed);

            Assert.Equal(0u, field("certificateProfileIdentifier"));
            Assert.Equal(Fill(8, 0x11), field("certificateAuthorityReference"));
            Assert.Equal(Fill(7, 0x22), field("certificateHolderAuthorisation"));
            Assert.Equal("1.3.36.3.3.2.8.1.1.7", field("domainParameters"));
            Assert.Equal(Fill(65, 0x04), field("publicPoint"));
            Assert.Equal(Fill(8, 0x33), field("certificateHolderReference"));
            Assert.Equal(new TimeReal(1600000000), field("certificateEffectiveDate"));
            Assert.Equal(new TimeReal(1700000000), field("certificateExpirationDate"));
            // certificateBody holds the whole 7F4E element, tag and length included, and not just
            // its content.
            Assert.Equal(body, field("certificateBody"));
            Assert.Equal(Fill(64, 0x55), field("certificateSignature"));
            Assert.Equal(certificate, type.GetMethod("ToBytes").Invoke(parsed, null));
        }
    }
}
