using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Math;
using Valnenix.System;

namespace Valnenix.Files
{
    /// <summary>
    /// Verifies the signatures of a tachograph file with the certificates it carries (Annex 1B
    /// and 1C Appendix 11). Generation 2 blocks are checked with ECDSA against the card's or unit's
    /// certificate, and that certificate against the member state certificate. Every chain ends
    /// at a European root key, which this library does not hold: the last step therefore fails and
    /// the file's signatures are reported as not verified. A generation 1 chain needs the root key
    /// for its first step (the member state key is recovered from its ISO 9796-2 certificate with
    /// it), so there only the layout of certificates and signatures is checked before that step.
    /// </summary>
    internal static class SignatureVerifier
    {
        private const int Generation1CertificateLength = 194;
        private const int Generation1SignatureLength = 128;

        public static VerifyResult Verify(TachographFile file)
        {
            try
            {
                byte[] rootReference;
                switch (file.Type)
                {
                    case Types.DriverCard:
                    case Types.WorkshopCard:
                        rootReference = VerifyCard(file);
                        break;
                    case Types.VehicleUnit:
                        rootReference = VerifyVehicleUnit(file);
                        break;
                    default:
                        throw new CryptographicException("The file is no tachograph download.");
                }
                throw new CryptographicException(string.Format(
                    "The certificate chain ends at the European root key {0}, which is not available to verify it.",
                    ByteArray.ToHexString(rootReference)));
            }
            catch (Exception ex)
            {
                return new VerifyResult(ex);
            }
        }

        #region Cards

        /// <summary>
        /// Checks a card download; returns the reference of the root key its chain ends at.
        /// </summary>
        private static byte[] VerifyCard(TachographFile file)
        {
            var data = file.Data;
            var efs = file.ElementaryFiles;
            byte[] rootReference = null;

            // Generation 2: the data signatures (type 3) with the Card_Sign certificate (C101),
            // signed by the member state CA certificate (C108).
            if (efs.Exists(e => e.Type == 3))
            {
                var caCertificate = new Certificate(RequireEF(file, 0xC108, 2));
                var signCertificate = new Certificate(RequireEF(file, 0xC101, 2));
                signCertificate.VerifyWith(caCertificate);
                VerifyCardSignatures(data, efs, 3, (signed, signature) => signCertificate.VerifyData(signed, signature));
                rootReference = caCertificate.AuthorityReference;
            }

            // Generation 1: the data signatures (type 1) with the Card_Certificate (C100), signed
            // by the member state CA_Certificate (C108).
            if (efs.Exists(e => e.Type == 1))
            {
                var cardCertificate = RequireEF(file, 0xC100, 0);
                var caCertificate = RequireEF(file, 0xC108, 0);
                if (cardCertificate.Length != Generation1CertificateLength || caCertificate.Length != Generation1CertificateLength)
                    throw new CryptographicException("A card certificate is not 194 bytes long.");
                VerifyCardSignatures(data, efs, 1, (signed, signature) =>
                {
                    if (signature.Length != Generation1SignatureLength)
                        throw new CryptographicException("A signature is not 128 bytes long.");
                });
                rootReference = ByteArray.Subbyte(caCertificate, Generation1CertificateLength - 8, 8);
            }

            if (rootReference == null)
                throw new CryptographicException("The card file holds no signature.");
            return rootReference;
        }

        private static byte[] RequireEF(TachographFile file, int fid, byte type)
        {
            var ef = file.ElementaryFiles.Find(e => e.Fid == fid && e.Type == type);
            if (ef == null)
                throw new CryptographicException(string.Format("The file holds no certificate EF {0:X4}.", fid));
            return ByteArray.Subbyte(file.Data, ef.Offset, ef.Length);
        }

        /// <summary>
        /// Checks each signature tag against the data tag of the same EF just before it.
        /// </summary>
        private static void VerifyCardSignatures(byte[] data, List<ElementaryFile> efs, byte signatureType, Action<byte[], byte[]> verify)
        {
            for (int i = 0; i < efs.Count; i++)
            {
                var signature = efs[i];
                if (signature.Type != signatureType)
                    continue;
                var signed = i > 0 ? efs[i - 1] : null;
                if (signed == null || signed.Fid != signature.Fid || signed.Type != signatureType - 1)
                    throw new CryptographicException(string.Format("The signature of EF {0:X4} follows no data of that EF.", signature.Fid));
                try
                {
                    verify(ByteArray.Subbyte(data, signed.Offset, signed.Length), ByteArray.Subbyte(data, signature.Offset, signature.Length));
                }
                catch (CryptographicException ex)
                {
                    throw new CryptographicException(string.Format("The signature of EF {0:X4} is not valid.", signature.Fid), ex);
                }
            }
        }

        #endregion Cards

        #region Vehicle units

        /// <summary>
        /// Checks a vehicle-unit download; returns the reference of the root key its chain ends at.
        /// The certificates are in the Overview TREP of the file.
        /// </summary>
        private static byte[] VerifyVehicleUnit(TachographFile file)
        {
            var data = file.Data;
            var blocks = file.VehicleUnit.Blocks;
            byte[] rootReference = null;

            // Generation 2: member state and VU certificates are the Overview's first record arrays.
            if (blocks.Exists(b => b.IsGeneration2))
            {
                var overview = blocks.Find(b => b.Trep == 0x21 || b.Trep == 0x31);
                if (overview == null)
                    throw new CryptographicException("The file holds no generation 2 Overview with the unit's certificates.");
                var memberStateCertificate = new Certificate(GetRecordArray(data, overview, 0x04));
                var vuCertificate = new Certificate(GetRecordArray(data, overview, 0x0F));
                vuCertificate.VerifyWith(memberStateCertificate);
                foreach (var block in blocks.FindAll(b => b.IsGeneration2))
                    VerifyBlock(data, block, (signed, signature) => vuCertificate.VerifyData(signed, signature));
                rootReference = memberStateCertificate.AuthorityReference;
            }

            // Generation 1: member state and VU certificates (194 bytes each) open the Overview.
            if (blocks.Exists(b => !b.IsGeneration2 && b.SignatureLength > 0))
            {
                var overview = blocks.Find(b => b.Trep == 0x01);
                if (overview == null)
                    throw new CryptographicException("The file holds no generation 1 Overview with the unit's certificates.");
                foreach (var block in blocks.FindAll(b => !b.IsGeneration2 && b.SignatureLength > 0))
                    VerifyBlock(data, block, (signed, signature) =>
                    {
                        if (signature.Length != Generation1SignatureLength)
                            throw new CryptographicException("A signature is not 128 bytes long.");
                    });
                rootReference = ByteArray.Subbyte(data, overview.DataOffset + Generation1CertificateLength - 8, 8);
            }

            if (rootReference == null)
                throw new CryptographicException("The vehicle-unit file holds no signature.");
            return rootReference;
        }

        /// <summary>
        /// The signed data of a block runs from its SignedOffset to the signature; generation 2
        /// leaves out the SignatureRecordArray header.
        /// </summary>
        private static void VerifyBlock(byte[] data, TREPBlock block, Action<byte[], byte[]> verify)
        {
            int end = block.IsGeneration2 ? block.SignatureOffset - 5 : block.SignatureOffset;
            try
            {
                verify(ByteArray.Subbyte(data, block.SignedOffset, end - block.SignedOffset), ByteArray.Subbyte(data, block.SignatureOffset, block.SignatureLength));
            }
            catch (CryptographicException ex)
            {
                throw new CryptographicException(string.Format("The signature of TREP {0:X2} at offset {1} is not valid.", block.Trep, block.Offset), ex);
            }
        }

        private static byte[] GetRecordArray(byte[] data, TREPBlock block, byte recordType)
        {
            int index = block.FindRecord(data, recordType);
            if (index < 0)
                throw new CryptographicException(string.Format("The Overview holds no certificate record {0:X2}.", recordType));
            return ByteArray.Subbyte(data, index, ByteArray.ToUInt16(data, index - 4));
        }

        #endregion Vehicle units

        #region Generation 2 certificates

        /// <summary>
        /// A generation 2 ECC certificate (BER-TLV): 7F21 { 7F4E body { 5F29 profile, 42 CAR,
        /// 5F4C CHA, 7F49 { 06 curve, 86 public point }, 5F20 CHR, 5F25, 5F24 }, 5F37 signature }.
        /// </summary>
        private class Certificate
        {
            public byte[] Body;
            public byte[] AuthorityReference;
            public byte[] HolderReference;
            public string Curve;
            public byte[] PublicPoint;
            public byte[] Signature;

            public Certificate(byte[] data)
            {
                int index = 0;
                while (index < data.Length)
                {
                    int start = index;
                    int tag = data[index++];
                    if ((tag & 0x1F) == 0x1F)
                        tag = tag << 8 | data[index++];
                    int length = data[index++];
                    if ((length & 0x80) != 0)
                    {
                        int count = length & 0x7F;
                        length = (int)ByteArray.ToUInt32(data, index, count);
                        index += count;
                    }
                    if (index + length > data.Length)
                        throw new CryptographicException("A certificate is truncated.");
                    switch (tag)
                    {
                        case 0x7F21:
                        case 0x7F49:
                            // Constructed: read on into the content.
                            continue;
                        case 0x7F4E:
                            Body = ByteArray.Subbyte(data, start, index + length - start);
                            continue;
                        case 0x42:
                            AuthorityReference = ByteArray.Subbyte(data, index, length);
                            break;
                        case 0x5F20:
                            HolderReference = ByteArray.Subbyte(data, index, length);
                            break;
                        case 0x06:
                            Curve = data.ToObjectIdentifier(index, length);
                            break;
                        case 0x86:
                            PublicPoint = ByteArray.Subbyte(data, index, length);
                            break;
                        case 0x5F37:
                            Signature = ByteArray.Subbyte(data, index, length);
                            break;
                    }
                    index += length;
                }
                if (Body == null || AuthorityReference == null || HolderReference == null || Curve == null || PublicPoint == null || Signature == null)
                    throw new CryptographicException("A certificate lacks one of its parts.");
            }

            /// <summary>
            /// Checks this certificate's signature with the public key of its issuer.
            /// </summary>
            public void VerifyWith(Certificate issuer)
            {
                if (!ByteArray.ToHexString(AuthorityReference).Equals(ByteArray.ToHexString(issuer.HolderReference)))
                    throw new CryptographicException(string.Format("The certificate {0} is not issued by {1}.",
                        ByteArray.ToHexString(HolderReference), ByteArray.ToHexString(issuer.HolderReference)));
                try
                {
                    issuer.VerifyData(Body, Signature);
                }
                catch (CryptographicException ex)
                {
                    throw new CryptographicException(string.Format("The certificate {0} is not valid.", ByteArray.ToHexString(HolderReference)), ex);
                }
            }

            /// <summary>
            /// Checks a plain (r || s) ECDSA signature of data with this certificate's key; the
            /// hash follows the key size (SHA-256, SHA-384 or SHA-512).
            /// </summary>
            public void VerifyData(byte[] data, byte[] signature)
            {
                var parameters = ECNamedCurveTable.GetByOid(new DerObjectIdentifier(Curve));
                if (parameters == null)
                    throw new CryptographicException(string.Format("The curve {0} is not known.", Curve));
                var domain = new ECDomainParameters(parameters.Curve, parameters.G, parameters.N, parameters.H);
                var key = new ECPublicKeyParameters(parameters.Curve.DecodePoint(PublicPoint), domain);

                int size = parameters.Curve.FieldSize;
                Org.BouncyCastle.Crypto.IDigest digest = size <= 256 ? new Sha256Digest() : size <= 384 ? (Org.BouncyCastle.Crypto.IDigest)new Sha384Digest() : new Sha512Digest();
                var hash = new byte[digest.GetDigestSize()];
                digest.BlockUpdate(data, 0, data.Length);
                digest.DoFinal(hash, 0);

                if (signature.Length == 0 || signature.Length % 2 != 0)
                    throw new CryptographicException("The signature length is not valid.");
                int half = signature.Length / 2;
                var signer = new ECDsaSigner();
                signer.Init(false, key);
                if (!signer.VerifySignature(hash, new BigInteger(1, signature, 0, half), new BigInteger(1, signature, half, half)))
                    throw new CryptographicException("The ECDSA signature does not match.");
            }
        }

        #endregion Generation 2 certificates
    }
}
