/*
 * Checks that a connected licence dongle is genuine and holds a signed licence for the running
 * application, and prices or admits devices by serial-number prefix. CheckLicence walks the
 * connected dongles, challenges each one with random bytes and checks its ECDSA reply, then
 * verifies the ECDSA signature on each stored JSON licence. The first dongle with a matching
 * licence is kept in shared static state, which SerialNumber and UpgradeLicence read, so
 * UpgradeLicence needs a successful CheckLicence first. Connect and disconnect notifications from
 * the device manager are raised again as this class's own events.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Valnenix.digiDevice;
using Valnenix.System;
using ObveRix.Utilities;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Asn1.Sec;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;

#endregion

namespace digiCentral.DataStore.XML
{
  internal static class LicenceInfo
  {
    #region Private Members

    /// <summary>
    /// One shared generator supplies the fresh challenge bytes for every dongle check.
    /// </summary>
    private static SecureRandom secureRandom = new SecureRandom();

    /// <summary>
    /// Set only when CheckLicence finds a valid licence; null before any check, during a check, and
    /// after a failed one.
    /// </summary>
    private static LicenceDongle licenceDongle;
    /// <summary>
    /// Re-entry guard: a CheckLicence call made while another is running returns at once without
    /// checking anything.
    /// </summary>
    private static bool isCheckingLicence = false;

    #endregion

    #region Public Properties

    /// <summary>
    /// Must be set before CheckLicence, because a licence is accepted only when its
    /// ApplicationTitle equals this value.
    /// </summary>
    public static String ApplicationTitle { get; set; } = null;

    /// <summary>
    /// Filled by ConfirmLicenceSignature with the indented licence JSON, without its signature
    /// field, once the signature verifies.
    /// </summary>
    public static String LicenceText { get; private set; } = null;

    public static String SerialNumber
    {
      get
      {
        return licenceDongle?.SerialNumber;
      }
    }

    #endregion

    #region Public Events

    public static event EventHandler LicenceDongleConnected;

    public static event EventHandler LicenceDongleDisconnected;

    public static event EventHandler LicenceChanged;

    #endregion

    #region Static Constructor

    /// <summary>
    /// Runs once, on first use of the class: it applies the configured HID timeout and subscribes
    /// to the device manager's dongle connection events.
    /// </summary>
    static LicenceInfo()
    {
      Valnenix.digiDevice.DeviceManager.Settings.HIDDefaultRequestTimeout = Properties.Settings.Default.HIDDefaultRequestTimeout;

      Valnenix.digiDevice.DeviceManager.LicenceDongles.LicenceDongleConnected += new LicenceDongleConnectionEventHandler(LicenceDongles_LicenceDongleConnected);
      Valnenix.digiDevice.DeviceManager.LicenceDongles.LicenceDongleDisconnected += new LicenceDongleConnectionEventHandler(LicenceDongles_LicenceDongleDisconnected);
    }

    #endregion

    #region Event Methods

    private static void OnLicenceDongleConnected(EventArgs e)
    {
      LicenceDongleConnected?.Invoke(null, e);
    }

    private static void OnLicenceDongleDisconnected(EventArgs e)
    {
      LicenceDongleDisconnected?.Invoke(null, e);
    }

    private static void OnLicenceChanged(EventArgs e)
    {
      LicenceChanged?.Invoke(null, e);
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Returns normally only after storing a verified dongle. Otherwise it throws
    /// LicenceDongleMissingException, or lets the serial-number or signature exceptions from the
    /// checks propagate.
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
        // Cleared first so a failed or interrupted check never leaves an earlier dongle or licence
        // text in place.
        licenceDongle = null;
        LicenceText = null;

        // Read from settings again on every check, so a changed timeout takes effect without
        // restarting.
        Valnenix.digiDevice.DeviceManager.Settings.HIDDefaultRequestTimeout = Properties.Settings.Default.HIDDefaultRequestTimeout;

        foreach (LicenceDongle dongle in Valnenix.digiDevice.DeviceManager.LicenceDongles)
        {
          if (ConfirmDongleSerialNumber(dongle))
          {
            foreach (Licence licence in dongle.Licences)
            {
              dynamic json = JsonConvert.DeserializeObject(licence.ToString());

              // The licence must name both this dongle's serial number and this application, so a
              // licence copied from another dongle is skipped.
              if (json.SerialNumber == dongle.SerialNumber && json.ApplicationTitle == ApplicationTitle)
              {
                if (ConfirmLicenceSignature(json))
                {
                  licenceDongle = dongle;
                  return;
                }
              }
            }
          }
        }

        // Reached when no dongle exists or none holds a licence that matches.
        throw new LicenceDongleMissingException();
      }
      finally
      {
        isCheckingLicence = false;
      }
    }

    /// <summary>
    /// Replaces the dongle's licence for this application with the given signed licence.
    /// </summary>
    /// <param name="contents"></param>
    public static void UpgradeLicence(String contents)
    {
      // licenceDongle must be set by a successful CheckLicence, otherwise this throws
      // NullReferenceException.
      dynamic json = JsonConvert.DeserializeObject(contents);

      if (licenceDongle.SerialNumber != json.SerialNumber.Value)
      {
        throw new LicenceDongleSerialNumberMismatchException();
      }

      // ConfirmLicenceSignature either returns true or throws, so a bad signature ends the upgrade
      // with an exception.
      if (!ConfirmLicenceSignature(json))
      {
        return;
      }

      Licences licences = licenceDongle.Licences;
      // Only the first licence for this application is removed; the loop breaks at once because
      // the collection is being modified.
      foreach (Licence registeredLicence in licences)
      {
        dynamic registeredJson = JsonConvert.DeserializeObject(registeredLicence.ToString());

        if (registeredJson.ApplicationTitle == ApplicationTitle)
        {
          licences.Remove(registeredLicence);

          break;
        }
      }

      // The original contents string is stored, so the saved licence keeps the signature field
      // that the check removed from the parsed object.
      licences.Add(new Licence(contents));
      // The changed collection is passed back through the Licences setter.
      licenceDongle.Licences = licences;
    }

    /// <summary>
    /// Unknown serial numbers add zero but make the result false. For example, "6A", "8B" and "99"
    /// give a total of 6 and return false; an empty list gives 0 and returns true.
    /// </summary>
    public static Boolean GetTotalDeviceCost(List<String> list, out Int32 total)
    {
      Boolean ok = true;

      total = 0;
      foreach (String sn in list)
      {
        Int32? cost = GetDeviceCost(sn);

        if (!cost.HasValue)
        {
          ok = false;
        }

        total += cost.GetValueOrDefault();
      }

      return ok;
    }

    /// <summary>
    /// A null sn throws NullReferenceException. Examples: "4912" gives 0, "2601" gives 5, "4012"
    /// gives 1, and "31" gives null.
    /// </summary>
    public static Int32? GetDeviceCost(String sn)
    {
      if (sn.StartsWith("19") || sn.StartsWith("49"))
      {
        return 0;
      }

      if (sn.StartsWith("6") || sn.StartsWith("26"))
        return 5;
      else if (sn.StartsWith("8") || sn.StartsWith("18") || sn.StartsWith("40"))
        return 1;

      return null;
    }

    /// <summary>
    /// Accepts exactly the prefixes for which GetDeviceCost returns a value.
    /// </summary>
    public static Boolean IsDeviceTypePermitted(DeviceXML d)
    {
      if (d.SerialNumber.StartsWith("19") || d.SerialNumber.StartsWith("49"))
      {
        return true;
      }

      if (d.SerialNumber.StartsWith("6") || d.SerialNumber.StartsWith("26"))
        return true;
      else if (d.SerialNumber.StartsWith("8") || d.SerialNumber.StartsWith("18") || d.SerialNumber.StartsWith("40"))
        return true;

      return false;
    }

    #endregion

    #region Event Handlers

    /// <summary>
    /// The dongle-specific arguments are dropped; subscribers receive a null sender and empty
    /// EventArgs.
    /// </summary>
    private static void LicenceDongles_LicenceDongleConnected(Object sender, LicenceDongleConnectionEventArgs e)
    {
      OnLicenceDongleConnected(new EventArgs());
    }

    private static void LicenceDongles_LicenceDongleDisconnected(Object sender, LicenceDongleConnectionEventArgs e)
    {
      OnLicenceDongleDisconnected(new EventArgs());
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Never returns false: a failed check throws instead.
    /// </summary>
    private static Boolean ConfirmDongleSerialNumber(LicenceDongle dongle)
    {
      // Fresh random bytes make each signed reply valid only for this check.
      Byte[] randomBuffer = new Byte[8];
      secureRandom.NextBytes(randomBuffer);

      Byte[] signedSerialNumberBuffer = dongle.GetSignedSerialNumber(randomBuffer);

      // The reply starts with the serial number in its first 8 bytes, which must equal the one the
      // dongle reports.
      String signedSerialNumber = ByteArray.ToIA5String(signedSerialNumberBuffer, 0, 8);
      if (signedSerialNumber != dongle.SerialNumber)
      {
        throw new LicenceDongleSerialNumberMismatchException();
      }

      X9ECParameters ecP = ECNamedCurveTable.GetByOid(SecObjectIdentifiers.SecP256r1);
      ECDomainParameters ecSpec = new ECDomainParameters(ecP.Curve, ecP.G, ecP.N, ecP.H);

      Byte[] publicKeyBuffer = new Byte[]
      {
        0X04, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00,
        0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00,
        0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00,
        0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00,
        0X00
      };
      ECPublicKeyParameters publicKey = new ECPublicKeyParameters(ecSpec.Curve.DecodePoint(publicKeyBuffer), ecSpec);

      // The signed message is the serial number's UTF-8 bytes followed by the challenge, so with
      // an 8-character serial it is 16 bytes long.
      Byte[] dataBuffer = ByteArray.Concat(Encoding.UTF8.GetBytes(dongle.SerialNumber), randomBuffer);

      ISigner verifier = SignerUtilities.GetSigner("NoneWithECDSA");
      verifier.Init(false, publicKey);
      verifier.BlockUpdate(dataBuffer, 0, dataBuffer.Length);

      // The signature is whatever follows the signed message in the reply; with an 8-character
      // serial it starts at offset 16.
      Byte[] verifyBuffer = ByteArray.Subbyte(signedSerialNumberBuffer, dataBuffer.Length, signedSerialNumberBuffer.Length - dataBuffer.Length);
      if (verifier.VerifySignature(verifyBuffer))
      {
        return true;
      }

      throw new LicenceDongleSerialNumberInvalidException();
    }

    private static Boolean ConfirmLicenceSignature(dynamic licence)
    {
      Byte[] signatureBuffer = licence.signature;
      // The signature field is removed from the parsed licence (which also changes the caller's
      // object), so the bytes checked are the licence without it.
      licence.Remove("signature");

      X9ECParameters ecP = ECNamedCurveTable.GetByOid(SecObjectIdentifiers.SecP256r1);
      ECDomainParameters ecSpec = new ECDomainParameters(ecP.Curve, ecP.G, ecP.N, ecP.H);

      Byte[] publicKeyBuffer = new Byte[]
      {
        0X04, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00,
        0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00,
        0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00,
        0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00, 0X00,
        0X00
      };
      ECPublicKeyParameters publicKey = new ECPublicKeyParameters(ecSpec.Curve.DecodePoint(publicKeyBuffer), ecSpec);

      String text = JsonConvert.SerializeObject(licence);
      // All whitespace is stripped, including any inside string values, so the signer must have
      // signed the same compact form.
      Byte[] dataBuffer = Encoding.UTF8.GetBytes(StringHelper.RemoveWhitespace(text));

      ISigner verifier = SignerUtilities.GetSigner("NoneWithECDSA");
      verifier.Init(false, publicKey);
      verifier.BlockUpdate(dataBuffer, 0, dataBuffer.Length);

      if (verifier.VerifySignature(signatureBuffer))
      {
        // The signature field was removed earlier, so it does not appear in the displayed text.
        LicenceText = JsonConvert.SerializeObject(licence, Formatting.Indented);

        return true;
      }

      throw new LicenceSignatureInvalidException();
    }

    #endregion
  }
}
