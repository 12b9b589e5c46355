/*
 * Builds tachograph downloads in memory with TachographFileBuilder and checks what TachographFile
 * reads from them: card holders and numbers, generation 1 and 2 vehicle units with their TREPs and
 * record models, file names under three naming conventions, and how truncated or corrupt files are
 * reported. The last test makes a three-level brainpoolP256r1 key chain with BouncyCastle (root,
 * member state, vehicle unit), so signature checking can be traced up to the root key and down to
 * a single changed byte.
 */
using System;
using System.IO;
using System.Linq;
using Org.BouncyCastle.Asn1.TeleTrust;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities;
using Valnenix.Files;
using Xunit;
using static digiCentral.Tests.Files.TachographFileBuilder;

namespace digiCentral.Tests.Files
{
    /// <summary>
    /// Valnenix.Files.TachographFile as the service, the XML plug-in and the device library read
    /// it: card holders, vehicle units and their TREPs, file names and unreadable files.
    /// </summary>
    public class TachographFileTests
    {
        /// <summary>
        /// Card type 1 with identification, surname, first names, four date bytes and language; the
        /// licence number adds the Driving_Licence_Info EF.
        /// </summary>
        private static byte[] DriverCardFile() =>
            Card(1, Bytes(CardIdentification("D123456789012301"), Name("Examplesson"), Name("Testa Maria"), Bytes(0x19, 0x80, 0x01, 0x01), Ia5("en", 2)), "LIC-0001-TEST");

        [Fact]
        public void DriverCardIsReadToItsHolderCardAndLicence()
        {
            var file = new TachographFile(DriverCardFile());

            Assert.True(file.IsFileParseSuccessful);
            Assert.Equal(Types.DownloadableDriverData, file.Type);
            Assert.Equal("Examplesson", file.DriverCard.CardHolderSurname.TrimEnd());
            Assert.Equal("Testa Maria", file.DriverCard.CardHolderFirstNames.TrimEnd());
            // driverIdentification is the first 14 of the 16 card-number characters; the final
            // "01" is left out.
            Assert.Equal("D1234567890123", file.DriverCard.CardNumber.driverIdentification);
            Assert.Equal("LIC-0001-TEST", file.DriverCard.DrivingLicenceNumber);
            // LastActivity is Day, the date of the single activity record that Card writes.
            Assert.Equal(Day, (DateTime)file.DriverCard.LastActivity);
            Assert.Equal(Day.AddYears(-1), (DateTime)file.DriverCard.CardValidityBegin);
        }

        [Fact]
        public void WorkshopCardIsReadToItsHolderAndCardNumber()
        {
            var identification = Bytes(CardIdentification("W123456789012345"), Name("Test Garage"), Name("1 Test Road"),
                Name("Fixwell"), Name("Otto"), Ia5("en", 2));
            var file = new TachographFile(Card(2, identification));

            Assert.True(file.IsFileParseSuccessful);
            Assert.Equal(Types.WorkshopCard, file.Type);
            Assert.Equal("Fixwell", file.WorkshopCard.CardHolderSurname.TrimEnd());
            Assert.Equal("Otto", file.WorkshopCard.CardHolderFirstNames.TrimEnd());
            // The 16 characters split into 13 owner characters and then the consecutive index "3";
            // ToString rebuilds all 16.
            Assert.Equal("W123456789012", file.WorkshopCard.CardNumber.ownerIdentification);
            Assert.Equal("3", file.WorkshopCard.CardNumber.cardConsecutiveIndex);
            Assert.Equal("W123456789012345", file.WorkshopCard.CardNumber.ToString());
        }

        [Fact]
        public void VehicleUnitIsReadToItsRegistrationAndTreps()
        {
            var now = Day.AddHours(9);
            var overview = OverviewG1("TEST 123", now);
            var file = new TachographFile(Bytes(overview, ActivitiesG1(Day.AddDays(-1)), ActivitiesG1(Day)));

            Assert.True(file.IsFileParseSuccessful);
            Assert.Equal(Types.VehicleUnit, file.Type);
            var vu = file.VehicleUnit;
            Assert.Equal("TEST 123", vu.VehicleRegistrationNumber.Trim());
            Assert.Equal(now, (DateTime)vu.CurrentDateTime);
            Assert.False(vu.IsSpecial);
            Assert.True(vu.TREPs.Contains(1));
            Assert.False(vu.TREPs.Contains(3));
            Assert.Equal(2, vu.TREPs[2].Occurrences);
            Assert.Equal(new byte[] { 1, 2 }, vu.TREPs.GetTREPsIncluded());
            // There is one 4-byte big-endian offset per distinct TREP, at its first occurrence: 0
            // for the overview, and 623 for the first Activities TREP, which is the overview's
            // length (2 + 388 + 17 + 1 + 14 + 12 + 1 + 4 + 54 + 2 + 128).
            Assert.Equal(Bytes(UInt(0, 4), UInt((uint)overview.Length, 4)), vu.TREPs.GetTREPSOffsets());
            var period = (VUDownloadablePeriod)vu.GetDataModel("7601", "VuDownloadablePeriod");
            Assert.Equal(Day.AddDays(-30), (DateTime)period.minDownloadableTime);
            Assert.Equal(now.AddDays(-7), (DateTime)((VUDownloadActivityData_G1)vu.GetDataModel("7601", "VuDownloadActivityData")).downloadingTime);
            // Asking for the generation 2 overview tag in this generation 1 file gives null rather
            // than throwing.
            Assert.Null(vu.GetDataModel("7621", RecordType.VUDownloadablePeriod));
        }

        [Fact]
        public void Generation2VehicleUnitGivesItsRecordsByRecordType()
        {
            var now = Day.AddHours(9);
            // An unsigned generation 2 overview (64 zero signature bytes), followed by TREP 0x12
            // with ten zero bytes.
            var file = new TachographFile(Bytes(OverviewG2("TEST 456", now, Day.AddDays(-3)), 0x76, 0x12, Zeros(10)));

            Assert.True(file.IsFileParseSuccessful);
            var vu = file.VehicleUnit;
            Assert.Equal("TEST 456", vu.VehicleRegistrationNumber.Trim());
            Assert.Equal(now, (DateTime)vu.CurrentDateTime);
            Assert.True(vu.IsSpecial);
            // TREPs are listed in file order, 0x21 before 0x12, not sorted.
            Assert.Equal(new byte[] { 0x21, 0x12 }, vu.TREPs.GetTREPsIncluded());
            Assert.Equal(now, (DateTime)((VUDownloadablePeriod)vu.GetDataModel("7621", RecordType.VUDownloadablePeriod)).maxDownloadableTime);
            Assert.Equal(Day.AddDays(-3), (DateTime)((VUDownloadActivityData_G2)vu.GetDataModel("7621", RecordType.VUDownloadActivityData)).downloadingTime);
        }

        [Fact]
        public void FileNameFollowsEachNamingConvention()
        {
            // The seconds (9) appear only under convention 2.
            var date = new DateTime(2026, 3, 2, 14, 5, 9);
            var card = new TachographFile(DriverCardFile());
            var vu = new TachographFile(OverviewG1("TEST 123", Day));

            // Convention 0 joins a C_ prefix, date and minute, T_, the surname and the full card
            // number; 1 uses the names and a dashed date; 2 uses the card number and the time to
            // the second. A vehicle unit uses its registration and the prefix M_ instead.
            Assert.Equal("C_20260302_1405_T_Examplesson_D123456789012301.DDD", card.GetFileName(date, 0));
            Assert.Equal("Examplesson Testa Maria 2026-03-02 14-05.DDD", card.GetFileName(date, 1));
            Assert.Equal("D123456789012301_20260302140509.DDD", card.GetFileName(date, 2));
            Assert.Equal("M_20260302_1405_TEST 123.DDD", vu.GetFileName(date, 0));
            Assert.Equal("TEST 123 2026-03-02 14-05.DDD", vu.GetFileName(date, 1));
            Assert.Equal("TEST 123_20260302140509.DDD", vu.GetFileName(date, 2));
        }

        [Fact]
        public void TruncatedOrCorruptFileIsReportedAsNotParsed()
        {
            var path = Path.Combine(Path.GetTempPath(), "digiCentral.Tests.Files." + Guid.NewGuid().ToString("N") + ".DDD");
            var card = DriverCardFile();
            // Dropping 40 bytes ends the file inside the 128-byte signature of the last EF.
            File.WriteAllBytes(path, card.Take(card.Length - 40).ToArray());
            try
            {
                var truncated = new TachographFile(path);
                // The constructor does not throw: the failure is kept in FileParseException, Type
                // falls back to Unknown and signature checking reports an exception as well.
                Assert.False(truncated.IsFileParseSuccessful);
                Assert.IsType<FormatException>(truncated.FileParseException);
                Assert.Equal(Types.Unknown, truncated.Type);
                Assert.False(truncated.IsVerifySignaturesSuccessful);
                Assert.NotNull(truncated.VerifySignatures().Exception);
            }
            finally
            {
                File.Delete(path);
            }

            var overview = OverviewG1("TEST 123", Day);
            // A TREP byte 0x7E after a valid overview still fails the whole file.
            var corrupt = new TachographFile(Bytes(overview, 0x76, 0x7E, Zeros(4)));
            Assert.False(corrupt.IsFileParseSuccessful);
            Assert.IsType<FormatException>(corrupt.FileParseException);
        }

        /// <summary>
        /// A brainpoolP256r1 key pair: its public point and a signer of plain r || s over SHA-256.
        /// </summary>
        private static (byte[] Point, Func<byte[], byte[]> Sign) NewKey()
        {
            var curve = TeleTrusTNamedCurves.GetByName("brainpoolP256r1");
            var generator = new ECKeyPairGenerator();
            generator.Init(new ECKeyGenerationParameters(new ECDomainParameters(curve.Curve, curve.G, curve.N, curve.H), new SecureRandom()));
            var pair = generator.GenerateKeyPair();
            return (((ECPublicKeyParameters)pair.Public).Q.GetEncoded(false), data =>
            {
                var digest = new Sha256Digest();
                var hash = new byte[32];
                digest.BlockUpdate(data, 0, data.Length);
                digest.DoFinal(hash, 0);
                var signer = new ECDsaSigner();
                signer.Init(true, pair.Private);
                var rs = signer.GenerateSignature(hash);
                // Hashes with SHA-256 and returns r then s, each left-padded to 32 bytes, which
                // matches the 64 zero bytes OverviewG2 writes when it has no signer.
                return Bytes(BigIntegers.AsUnsignedByteArray(32, rs[0]), BigIntegers.AsUnsignedByteArray(32, rs[1]));
            });
        }

        [Fact]
        public void SignaturesAreCheckedUpToTheRootKeyNotHeld()
        {
            var root = NewKey();
            var memberState = NewKey();
            var unit = NewKey();
            var rootReference = Ia5("ROOTKEY1", 8);
            // The root signs the member-state certificate, the member state signs the VU
            // certificate, and the VU key signs the overview's record arrays.
            var memberStateCertificate = EccCertificate(rootReference, Ia5("MSCA0001", 8), memberState.Point, root.Sign);
            var vuCertificate = EccCertificate(Ia5("MSCA0001", 8), Ia5("VU000001", 8), unit.Point, memberState.Sign);
            var overview = OverviewG2("TEST 456", Day, Day, memberStateCertificate, vuCertificate, unit.Sign);

            var signed = new TachographFile(overview);
            Assert.True(signed.IsFileParseSuccessful);
            Assert.False(signed.IsVerifySignaturesSuccessful);
            // Checking stops at the root, and the message gives rootReference as the hex of its
            // eight bytes.
            Assert.Contains("root key 524F4F544B455931", signed.VerifySignatures().Exception.Message);

            // The last 79 bytes are the 69-byte signature array and two empty 5-byte arrays, so
            // this byte lies among the 0x14 record's zero bytes, inside the signed data: the file
            // still parses, but the TREP 21 signature no longer matches.
            overview[overview.Length - 100] ^= 1;
            var tampered = new TachographFile(overview);
            Assert.True(tampered.IsFileParseSuccessful);
            Assert.Contains("TREP 21", tampered.VerifySignatures().Exception.Message);
        }
    }
}
