/*
 * Decides whether the application is licensed by finding a connected licence dongle that passes an
 * ECDSA challenge on its serial number and holds a signed JSON licence for ApplicationTitle. It
 * then keeps that dongle and the readable licence text in static state. CheckLicence drives the
 * search through ConfirmDongleSerialNumber and ConfirmLicenceSignature, and UpgradeLicence needs
 * the dongle that CheckLicence stored in order to swap in a new signed licence. Both confirm
 * methods throw rather than return false, so failures reach callers as exceptions. Dongle
 * connection changes are re-raised as this class's own events, and prefix rules on device serial
 * numbers decide each device's cost and whether it is permitted.
 */
using System;
using System.Text;
using System.Xml;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ObveRix.Utilities;
using digiCentral.DataStore;
using Valnenix.digiDevice;
using Valnenix.System;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Asn1.Sec;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using System.Runtime.CompilerServices;
using Org.BouncyCastle.Crypto;
using Newtonsoft.Json;

namespace digiCentralXMLManager
{
    internal static class LicenceInfo
    {
        /// <summary>
        /// One generator is shared by every challenge, so each call to ConfirmDongleSerialNumber
        /// gets a fresh random nonce.
        /// </summary>
        private static SecureRandom secureRandom = new SecureRandom();

        /// <summary>
        /// Set only by CheckLicence after a dongle and one of its licences both verify; otherwise
        /// null, which also makes SerialNumber null.
        /// </summary>
        private static LicenceDongle licenceDongle;

        /// <summary>
        /// Guards CheckLicence against re-entry: a nested call returns at once, without checking or
        /// throwing.
        /// </summary>
        private static bool isCheckingLicence = false;

        public static string ApplicationTitle { get; set; } = null;

        /// <summary>
        /// Holds the indented licence JSON, without its signature field, from the last successful
        /// signature check.
        /// </summary>
        public static string LicenceText { get; private set; } = null;

        public static string SerialNumber
        {
            get
            {
                return licenceDongle?.SerialNumber;
            }
        }

        public static event EventHandler LicenceDongleConnected;
        public static event EventHandler LicenceDongleDisconnected;
        public static event EventHandler LicenceChanged;

        /// <summary>
        /// Runs once, on first use of the class, copying the HID timeout setting into DeviceManager
        /// and relaying dongle connection events.
        /// </summary>
        static LicenceInfo()
        {
            DeviceManager.Settings.HIDDefaultRequestTimeout = Properties.Settings.Default.HIDDefaultRequestTimeout;
            DeviceManager.LicenceDongles.LicenceDongleConnected += LicenceDongles_LicenceDongleConnected;
            DeviceManager.LicenceDongles.LicenceDongleDisconnected += LicenceDongles_LicenceDongleDisconnected;
        }

        private static void OnLicenceDongleConnected(EventArgs e)
        {
            // Copying the delegate first means a handler removed between the null test and the
            // call cannot cause a null invocation; the sender is null because the class is static.
            var handler = LicenceDongleConnected;

            if (null != handler)
            {
                handler(null, e);
            }
        }

        private static void OnLicenceDongleDisconnected(EventArgs e)
        {
            var handler = LicenceDongleDisconnected;

            if (null != handler)
            {
                handler(null, e);
            }
        }

        private static void OnLicenceChanged(EventArgs e)
        {
            var handler = LicenceChanged;

            if (null != handler)
            {
                handler(null, e);
            }
        }

        /// <summary>
        /// Messages the LicenceDongleMissingException exception when no suitable LicenceDongle was available.
        /// </summary>
        public static void CheckLicence()
        {
            if (isCheckingLicence)
            {
                return;
            }

            isCheckingLicence = true;

            try
            {
                // Clearing state first means a check that throws or finds nothing leaves no dongle
                // or text from an earlier check.
                licenceDongle = null;

                LicenceText = null;

                foreach (var dongles in DeviceManager.LicenceDongles)
                {
                    // Confirm the licence dongles serial number.
                    if (ConfirmDongleSerialNumber(dongles))
                    {
                        foreach (var licences in dongles.Licences)
                        {
                            // Each licence is parsed into a dynamic JSON object so its fields can
                            // be read by name; because of the && short-circuit, the signature is
                            // only checked once the serial and title match.
                            dynamic insideA = JsonConvert.DeserializeObject(licences.ToString());

                            // Confirm the licences target application and if okay,
                            // confirm the licence signature.
                            if (insideA.SerialNumber == dongles.SerialNumber && insideA.ApplicationTitle == ApplicationTitle && ConfirmLicenceSignature(insideA))
                            {
                                // The licence is valid.
                                licenceDongle = dongles;
                                // The first matching licence wins, and later dongles are not
                                // examined; the finally block still clears the re-entry flag.
                                return;
                            }
                        }
                    }
                }

                // Reached when no dongle is present or none holds a matching licence; an exception
                // from either confirm method ends the search before this point.
                throw new LicenceDongleMissingException();
            }
            finally
            {
                // Runs on return and on every exception, so a failed check does not block later
                // checks.
                isCheckingLicence = false;
            }
        }

        /// <summary>
        /// Messages the LicenceDongleSerialNumberMismatchException when the licence SerialNumber and the LicenceDongle SerialNumber do not match.
        /// </summary>
        public static void UpgradeLicence(string contents)
        {
            // Needs a prior successful CheckLicence, because licenceDongle is dereferenced
            // directly.
            dynamic insideA = JsonConvert.DeserializeObject(contents);

            // .Value takes the plain string out of the parsed JSON token for the comparison.
            if (licenceDongle.SerialNumber != insideA.SerialNumber.Value)
            {
                throw new LicenceDongleSerialNumberMismatchException();
            }

            // ConfirmLicenceSignature removes the signature field from insideA only; the original
            // contents string, signature included, is what gets stored below.
            if (!ConfirmLicenceSignature(insideA))
            {
                return;
            }

            Licences theLicences = licenceDongle.Licences;

            foreach (var licences in theLicences)
            {
                dynamic insideB = JsonConvert.DeserializeObject(licences.ToString());

                if (insideB.ApplicationTitle == ApplicationTitle)
                {
                    // Only the first licence for this application is removed; breaking straight
                    // after keeps the enumerator from moving over the changed collection.
                    theLicences.Remove(licences);
                    break;
                }
            }

            // Fully qualified to pick the device licence type rather than the Licence form opened
            // by ShowDialog.
            theLicences.Add(new Valnenix.digiDevice.Licence(contents));

            licenceDongle.Licences = theLicences;
        }

        private static bool ConfirmDongleSerialNumber(LicenceDongle dongle)
        {
            // An 8-byte random nonce makes each dongle response unique, so a response captured
            // earlier will not verify against a new challenge.
            byte[] licenceValueRandom = new byte[8];
            secureRandom.NextBytes(licenceValueRandom);

            byte[] buffer2 = dongle.GetSignedSerialNumber(licenceValueRandom);
            // The first 8 response bytes are read as an IA5 (ASCII) string and must equal the
            // serial number the dongle reports.
            if (ByteArray.ToIA5String(buffer2, 0, 8) != dongle.SerialNumber)
            {
                throw new LicenceDongleSerialNumberMismatchException();
            }

            // Keys are on the P-256 curve (secp256r1); 65 bytes is the length of an uncompressed
            // point on it.
            X9ECParameters x9ECParameters = ECNamedCurveTable.GetByOid(SecObjectIdentifiers.SecP256r1);
            var domainParams = new ECDomainParameters(x9ECParameters.Curve, x9ECParameters.G, x9ECParameters.N, x9ECParameters.H);
            // Licence dongle public key (placeholder).
            byte[] q = new byte[65];
            var publKey = new ECPublicKeyParameters(domainParams.Curve.DecodePoint(q), domainParams);

            // The signed message is the UTF-8 serial followed by the nonce. For example, an
            // 8-character serial gives a 16-byte message, so the signature is read from response
            // byte 16 to the end.
            var message = ByteArray.Concat(Encoding.UTF8.GetBytes(dongle.SerialNumber), licenceValueRandom);

            // NoneWithECDSA applies ECDSA to the message bytes without hashing them first.
            ISigner verifier = SignerUtilities.GetSigner("NoneWithECDSA");
            verifier.Init(false, publKey);
            verifier.BlockUpdate(message, 0, message.Length);
            if (verifier.VerifySignature(ByteArray.Subbyte(buffer2, message.Length, buffer2.Length - message.Length)) == false)
            {
                throw new LicenceDongleSerialNumberInvalidException();
            }

            return true;
        }

        private static bool ConfirmLicenceSignature(dynamic licence)
        {
            byte[] licenceSignature = licence.signature;
            // The signature is taken out before serialising because it cannot cover itself; this
            // changes the caller's object.
            licence.Remove("signature");

            X9ECParameters x9ECParameters = ECNamedCurveTable.GetByOid(SecObjectIdentifiers.SecP256r1);
            var domainParams = new ECDomainParameters(x9ECParameters.Curve, x9ECParameters.G, x9ECParameters.N, x9ECParameters.H);
            // Licence signing public key (placeholder).
            byte[] q = new byte[65];
            var publKey = new ECPublicKeyParameters(domainParams.Curve.DecodePoint(q), domainParams);

            // The signature is checked against the UTF-8 bytes of this serialisation after
            // StringHelper strips whitespace, so any change to field order or value text during
            // parsing makes verification fail.
            var compactSerialisation = JsonConvert.SerializeObject(licence);

            var message = Encoding.UTF8.GetBytes(StringHelper.RemoveWhitespace((string)compactSerialisation));

            ISigner verifier = SignerUtilities.GetSigner("NoneWithECDSA");
            verifier.Init(false, publKey);
            verifier.BlockUpdate(message, 0, message.Length);
            if (verifier.VerifySignature(licenceSignature))
            {
                LicenceText = JsonConvert.SerializeObject(licence, Newtonsoft.Json.Formatting.Indented);
                return true;
            }
            else
            {
                // A bad signature reaches callers of CheckLicence or UpgradeLicence as this
                // exception.
                throw new LicenceSignatureInvalidException();
            }
        }

        public static bool GetTotalDeviceCost(Devices devices, out int total)
        {
            var successfullyCosted = true;

            // Example: serials "19A", "6B" and "ZZ" give costs 0, 5 and none, so total is 5 and
            // the method returns false.
            total = 0;

            foreach (var dev in devices)
            {
                int? cost = null;

                if (dev.SerialNumber.StartsWith("19") || dev.SerialNumber.StartsWith("49"))
                {
                    cost = 0;
                }
                else if (dev.SerialNumber.StartsWith("6") || dev.SerialNumber.StartsWith("26"))
                {
                    cost = 5;
                }
                else if (dev.SerialNumber.StartsWith("8") || dev.SerialNumber.StartsWith("18"))
                {
                    cost = 1;
                }

                if (cost == null)
                {
                    successfullyCosted = false;
                }

                // Devices that match no prefix add nothing to total, but they make the method
                // return false.
                total += cost ?? 0;
            }

            return successfullyCosted;
        }

        /// <summary>
        /// Accepts exactly the prefixes that GetTotalDeviceCost can cost, so the two lists must
        /// change together.
        /// </summary>
        public static bool IsDeviceTypePermitted(Device d)
        {
            if (d.SerialNumber.StartsWith("19") || d.SerialNumber.StartsWith("49"))
            {
                return true;
            }
            else if (d.SerialNumber.StartsWith("6") || d.SerialNumber.StartsWith("26"))
            {
                return true;
            }
            else if (d.SerialNumber.StartsWith("8") || d.SerialNumber.StartsWith("18"))
            {
                return true;
            }

            return false;
        }

        public static void ShowDialog()
        {
            // OpenForms is looked up by form Name, so a second call brings the existing dialog
            // forward instead of opening another.
            var licence = Application.OpenForms["Licence"];

            if (licence == null)
            {
                licence = new Licence();
                licence.ShowDialog();

                // Raised after the modal dialog closes, whatever happened in it; activating an
                // already open dialog raises nothing.
                OnLicenceChanged(new EventArgs());
            }
            else
            {
                licence.Activate();
            }
        }

        /// <summary>
        /// Relays the dongle collection's event as a plain EventArgs event, dropping the connection
        /// details.
        /// </summary>
        private static void LicenceDongles_LicenceDongleConnected(object sender, LicenceDongleConnectionEventArgs e)
        {
            OnLicenceDongleConnected(new EventArgs());
        }

        private static void LicenceDongles_LicenceDongleDisconnected(object sender, LicenceDongleConnectionEventArgs e)
        {
            OnLicenceDongleDisconnected(new EventArgs());
        }
    }
}
