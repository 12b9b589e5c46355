/*
 * Maps a curve object identifier, given as dotted OID text, to two values needed to sign with that
 * curve: the ECDSA hash algorithm name and the byte length of the raw signature. Both methods
 * recognise the same six OIDs and throw ArgumentException for anything else. A caller can pass one
 * parameter to both and get matching answers, or an exception from either.
 */
using System;

namespace Valnenix.digiDevice
{
    internal sealed class ECDSAHelper
    {
        /// <para>Thrown when unknown <paramref name="domainParameters"/> value is specified</para>
        public static string GetSignatureHashAlgorithm(string domainParameters)
        {
            // Matching is exact and case-sensitive on the OID text, and a null value matches no
            // case, so it reaches the default branch and throws. The hash size follows the curve
            // size: 256-bit curves get SHA-256, 384-bit curves get SHA-384, and both the 512-bit
            // Brainpool curve and the 521-bit curve get SHA-512.
            switch (domainParameters)
            {
                // brainpoolP256r1
                case "1.3.36.3.3.2.8.1.1.7":
                    return "SHA-256withECDSA";

                // brainpoolP384r1
                case "1.3.36.3.3.2.8.1.1.11":
                    return "SHA-384withECDSA";

                // brainpoolP512r1
                case "1.3.36.3.3.2.8.1.1.13":
                    return "SHA-512withECDSA";

                // secp256r1
                case "1.2.840.10045.3.1.7":
                    return "SHA-256withECDSA";

                // secp384r1
                case "1.3.132.0.34":
                    return "SHA-384withECDSA";

                // secp521r1
                case "1.3.132.0.35":
                    return "SHA-512withECDSA";

                default:
                    throw new global::System.ArgumentException(string.Format("Invalid value of {0}.", domainParameters, "domainParameters"));
            }
        }

        /// <summary>
        /// Determine required raw signature length based on domain parameters.
        /// </summary>
        public static int GetSignatureLength(string domainParameters)
        {
            // The raw signature is r and s laid end to end, each as long as the curve size in
            // bytes, so a 256-bit curve gives 32 + 32 = 64.
            switch (domainParameters)
            {
                // brainpoolP256r1
                case "1.3.36.3.3.2.8.1.1.7":
                    return 64;

                // brainpoolP384r1
                case "1.3.36.3.3.2.8.1.1.11":
                    return 96;

                // brainpoolP512r1
                case "1.3.36.3.3.2.8.1.1.13":
                    return 128;

                // secp256r1
                case "1.2.840.10045.3.1.7":
                    return 64;

                // secp384r1
                case "1.3.132.0.34":
                    return 96;

                // secp521r1
                case "1.3.132.0.35":
                    // 521 bits round up to 66 bytes per half, so the result is 66 + 66 = 132
                    // rather than the 128 of the 512-bit Brainpool curve.
                    return 132;

                default:
                    throw new global::System.ArgumentException(string.Format("Invalid value of {0}.", domainParameters, "domainParameters"));
            }
        }
    }
}
