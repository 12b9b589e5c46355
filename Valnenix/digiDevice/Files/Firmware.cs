/*
 * Loads a firmware image from a path or a byte array and keeps the whole image, its first 64 bytes
 * as a header and 16 bytes at offset 65536 as a language header. Three layouts are told apart: a
 * header that starts with the bytes 000817FF, a type byte of 0xAA at offset 8, and any other
 * value. Each property reads its value from the offsets of that layout. Checksum and ProductMask
 * are read lazily and cached in fields. IsChecksumCorrect recomputes a sum and compares it with
 * Checksum, and IsMatch turns ProductMask into a regular expression for serial numbers.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ObveRix.Cryptography;
using Valnenix.System;

namespace Valnenix.digiDevice.Files
{
	public class Firmware
	{
		private TimeReal fileLastWrite;
		private byte[] fileHeader;
		private byte[] languageHeader;
		private byte[] fileContents;
		private byte fileHeaderType;

		private int checksum;
		private string productMask = "";

		internal Firmware(string filename)
		{
			// Only this constructor sets fileLastWrite, which GetDeviceFileHeader uses when the
			// stored timestamp is empty.
			fileLastWrite = (TimeReal)File.GetLastWriteTime(filename);
			using (var stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				var size = (int)stream.Length;
				var readFile = new BinaryReader(stream);
				var file = readFile.ReadBytes(size);
				readFile.Close();

				// Byte 8 selects the layout, so an image shorter than 9 bytes throws here.
				fileHeaderType = file[8];
				fileHeader = ByteArray.Subbyte(file, 0, 64);
				// Images over 64 KiB carry a language header at 65536. Otherwise 16 bytes of 0xFF
				// are used, so byte 9 is never 'V' and LanguagesVersion returns null.
				if (file.Length > 65536)
				{
					languageHeader = ByteArray.Subbyte(file, 65536, 16);
				}
				else
				{
					languageHeader = Enumerable.Repeat((byte)255, 16).ToArray();
				}
				fileContents = file;
			}
		}

		internal Firmware(byte[] file)
		{
			fileHeaderType = file[8];
			fileHeader = ByteArray.Subbyte(file, 0, 64);
			if (file.Length > 65536)
			{
				languageHeader = ByteArray.Subbyte(file, 65536, 16);
			}
			else
			{
				languageHeader = Enumerable.Repeat((byte)255, 16).ToArray();
			}
			fileContents = file;
		}

		/// <summary>
		/// This is used to obtain firmware version information.
		/// </summary>
		public byte[] GetDeviceFileHeader()
		{
			// The 000817FF layout has no device header form.
			if (ByteArray.ToHexString(fileHeader, 0, 4) == "000817FF") { throw new NotSupportedException(); }

			// Builds 60 bytes: a 4-byte timestamp followed by header bytes 8 to 63.
			var header = new ByteArray(60);
			if (ByteArray.ToTimeReal(fileHeader, 4) == TimeReal.MinValue)
			{
				header.SetRange(0, ByteArray.FromTimeReal(fileLastWrite));
			}
			else
			{
				header.SetRange(0, ByteArray.Subbyte(fileHeader, 4, 4));
			}
			header.SetRange(4, ByteArray.Subbyte(fileHeader, 8, 56));

			return header.ToBytes();
		}

		/// <summary>
		/// Decrypts 9 characters stored at header 31 (000817FF), contents 47 (0xAA) or contents
		/// 1000 (other). Zero means not yet read, so a stored value of 0 is decrypted again on
		/// every call.
		/// </summary>
		public int Checksum => checksum == 0
										? checksum = Numeric.Decrypt(ByteArray.ToHexString(fileHeader, 0, 4) == "000817FF"
											? ByteArray.ToIA5String(fileHeader, 31, 9)
											: ByteArray.ToIA5String(fileContents, fileHeaderType == 0xAA ? 47 : 1000, 9))
										: checksum;

		public bool IsChecksumCorrect()
		{
			// This local shadows the cached field.
			var checksum = 0;
			if (ByteArray.ToHexString(fileHeader, 0, 4) == "000817FF")
			{
				var appSig = ByteArray.Subbyte(fileHeader, 23, 8);
				var content = ByteArray.Subbyte(fileContents, 516, fileContents.Length - 516);

				// Each of the 8 product mask bytes is XORed with its index plus 0x55, so 0x41 at
				// index 0 adds 0x14. The sum is cut to 16 bits after every add.
				for (var i = 0; i < appSig.Length; i++)
				{
					checksum += (i + 0x55) ^ appSig[i];
					checksum &= 0xFFFF;
				}
				for (var i = 0; i < content.Length; i++)
				{
					checksum += content[i];
					checksum &= 0xFFFF;
				}
			}
			else if (fileHeaderType == 0xAA)
			{
				// Same scheme applied to bytes 56 to 63 and then to every byte from 64 on.
				for (var i = 0; i < 8; i++)
				{
					checksum += (i + 0x55) ^ fileContents[i + 56];
					checksum &= 0xFFFF;
				}
				for (var i = 64; i < fileContents.Length; i++)
				{
					checksum += fileContents[i];
					checksum &= 0xFFFF;
				}
			}
			else
			{
				// Skips bytes 1000 to 1008, the nine stored checksum characters. This sum is never
				// cut to 16 bits.
				for (var i = 0; i < fileContents.Length; i++)
				{
					if (i >= 1000 && i <= 1008) continue;
					checksum += fileContents[i];
				}
			}
			return checksum == Checksum;
		}

		public bool IsMatch(string serialNumber)
		{
			// Every underscore in the mask becomes one digit, wherever it appears. "AB12__" gives
			// ^AB12[0-9]{2}$ and "A_B_" gives ^AB[0-9]{2}$. Other mask characters are passed to
			// the regex unchanged.
			var compare = "^";
			compare += ProductMask.Replace("_", "");
			if (ProductMask.Contains("_"))
			{
				compare += "[0-9]";
				compare += "{" + Regex.Matches(ProductMask, "_").Count + "}";
			}
			compare += "$";

			return Regex.IsMatch(serialNumber, compare);
		}

		public bool IsUpgradeAllowed(string serialNumber)
		{
			if (!IsMatch(serialNumber)) { return false; }
			return true;
		}

		public bool IsPortableAllowed(string serialNumber)
		{
			// True only for a non-empty serial that the mask does not match.
			if (string.IsNullOrEmpty(serialNumber)) { return false; }
			if (IsMatch(serialNumber)) { return false; }
			return true;
		}

		public string ProductMask
		{
			get
			{
				// An empty result is not cached, so it is read again on the next call.
				if (string.IsNullOrEmpty(productMask))
				{
					if (ByteArray.ToHexString(fileHeader, 0, 4) == "000817FF")
					{
						productMask = ByteArray.ToIA5String(fileHeader, 23, 8);
					}
					else if (fileHeaderType == 0xAA)
					{
						productMask = ByteArray.ToIA5String(fileContents, 56, 8);
					}
					else
					{
						var value = ByteArray.ToIA5String(fileContents, 928, 65);
						productMask = ObveRix.Cryptography.String.Decrypt(value);
					}
				}
				return productMask;
			}
		}

		/// <summary>
		/// Text is cut at the first NUL. The 000817FF layout has no comments.
		/// </summary>
		public string Comments => ByteArray.ToHexString(fileHeader, 0, 4) == "000817FF"
										? ""
										: (fileHeaderType == 0xAA
											? TrimFromNullChar(ByteArray.ToIA5String(fileHeader, 33, 14))
											: TrimFromNullChar(ByteArray.ToIA5String(fileHeader, 33, 23)));

		public string Language => ByteArray.ToHexString(fileHeader, 0, 4) == "000817FF"
										? "Multi-lingual"
										: TrimFromNullChar(ByteArray.ToIA5String(fileHeader, 17, 16));


		public FirmwareVersion FirmwareVersion
		{
			get
			{
				// Major is read from ASCII digits at 13–14, minor from 16–17, a letter from 22 and
				// a build from 19–21. Non-digit text makes Convert throw FormatException.
				if (ByteArray.ToHexString(fileHeader, 0, 4) == "000817FF")
				{
					return new FirmwareVersion(
						Convert.ToByte(ByteArray.ToIA5String(fileHeader, 13, 2)),
						Convert.ToByte(ByteArray.ToIA5String(fileHeader, 16, 2)),
						Convert.ToChar(fileHeader[22]),
						Convert.ToUInt16(ByteArray.ToIA5String(fileHeader, 19, 3)));
				}
				// The other layouts need 'V' at byte 9, then a digit at 10, two digits at 12 and a
				// letter at 14. Otherwise the result is null.
				return fileHeader[9] == Convert.ToByte('V')
					? new FirmwareVersion(
						Convert.ToByte(ByteArray.ToIA5String(fileHeader, 10, 1)),
						Convert.ToByte(ByteArray.ToIA5String(fileHeader, 12, 2)),
						Convert.ToChar(fileHeader[14]))
					: (FirmwareVersion)null;
			}
		}

		public FirmwareVersion LanguagesVersion => languageHeader[9] == Convert.ToByte('V')
										? new FirmwareVersion(
											Convert.ToByte(ByteArray.ToIA5String(languageHeader, 10, 1)),
											Convert.ToByte(ByteArray.ToIA5String(languageHeader, 12, 2)),
											Convert.ToChar(languageHeader[14]))
										: (FirmwareVersion)null;

		#region private methods

		/// <summary>
		/// Drops the NUL and everything after it, so "EN\0\0" becomes "EN".
		/// </summary>
		private string TrimFromNullChar(string value) => value.IndexOf('\0') == -1
										? value
										: value.Substring(0, value.IndexOf('\0'));

		#endregion
	}
}
