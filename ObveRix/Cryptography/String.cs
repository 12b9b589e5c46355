/*
 * Hides a string of up to 60 key characters inside 65 characters that are otherwise random.
 * Encrypt prefixes the text with two checksum characters. It picks a random offset character,
 * which it stores at index 64, and records the length at a slot found through pos. It scatters
 * each shifted character to slots that depend on the offset. Decrypt reads the offset and length
 * back, unshifts the characters and verifies the checksum. It returns null for an empty input or a
 * mismatch.
 */
using System;
using System.Text;

namespace ObveRix.Cryptography
{
	internal sealed class String
	{
		const string key = "QUs3PWdnzOElIgRctYrT1Ae0qLKf9h8 J2wSoD7y4jFpG5m6_HZikXCbxVuMvNBa";
		const string pos = "LiPrMmKuO0c9wI_JljNhB HdUn87pYGoVgkCvyFzTea6bq5RtDXZSxfE4s3WAQ21";

		public static string Decrypt(string code)
		{
			if (string.IsNullOrEmpty(code))
			{
				return null;
			}

			// Decrypt needs a code of at least 65 characters.
			int y = key.IndexOf(code[64]);
			int length = key.IndexOf(code[pos.IndexOf(key[y])]) + 1;
			string value = "";
			int checksum;

			for (int i = 0; i < length; i++)
			{
				// Adding 192 keeps the sum non-negative. The offset y is subtracted twice because
				// Encrypt adds both key.IndexOf(first) and x to each character.
				value += key[(key.IndexOf(code[pos.IndexOf(key[(y + i + 1) % 64])]) + 64 - y + 64 + 64 - i - y - 3) % 64].ToString();
			}

			checksum = 0;
			for (int i = 2; i < length; i++)
			{
				checksum += ASCIIEncoding.ASCII.GetBytes(value.Substring(i, 1))[0];
			}
			// Only the low 12 bits are compared. Encrypt's two prefix characters encode exactly
			// these bits: bits 0–5 in the first and bits 6–11, minus one, in the second.
			checksum &= 4095;

			if (checksum == (key.IndexOf(value[1]) + 1) * 64 + key.IndexOf(value[0]))
			{
				return value.Substring(2);
			}

			return null;
		}

		public static string Encrypt(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				// An empty input is stored as "NULL", so decrypting it gives "NULL" rather than an
				// empty string.
				value = "NULL";
			}

			if (value.Length > 60)
			{
				value = value.Substring(0, 60);
			}

			if (ContainsInvalidChar(value))
			{
				throw new InvalidCharacterException();
			}

			int checksum = 0;

			for (int i = 0; i < value.Length; i++)
			{
				checksum += (int)ASCIIEncoding.ASCII.GetBytes(value.Substring(i, 1))[0];
			}
			// For example, a sum of 200 gives key[8] and key[3-1]. Decrypt then checks (2+1)*64 +
			// 8 = 200.
			value = key[checksum & 63].ToString() + key[((checksum & 4032) / 64) - 1] + value;

			var random = new System.Random();
			char first = ' ';
			int x = 0;
			while (first == ' ')
			{
				x = random.Next(0, 64);
				first = key[x];
			}

			// The value now includes the two checksum characters, so the stored length is at most
			// 62. Decrypt adds 1 back to the index.
			char last = key[value.Length - 1];
			char[] newValue = new char[65];
			for (int i = 0; i < newValue.Length; i++)
			{
				newValue[i] = key[random.Next(0, 64)];
			}

			newValue[64] = first;
			newValue[pos.IndexOf(key[key.IndexOf(first) % 64])] = last;

			for (int i = 0; i < value.Length; i++)
			{
				newValue[pos.IndexOf(key[(key.IndexOf(first) + i + 1) % 64])] = key[(key.IndexOf(value[i]) + key.IndexOf(first) + i + x + 3) % 64];
			}

			return new string(newValue);
		}

		private static bool ContainsInvalidChar(string value)
		{
			for (int c = 0; c < value.Length; c++)
			{
				if (key.IndexOf(value[c]) == -1)
				{
					return true;
				}
			}

			return false;
		}
	}
}
