/*
 * Turns a non-negative int into a 9-character code and back. Encrypt writes six base-36 digits
 * with ValueZip, jumbles them, shifts each one through shortKey and appends a shifted checksum. It
 * wraps all of this in a first and last character that together carry the seed. Decrypt reads the
 * seed from those two characters, then undoes each step in reverse order. It returns 0 when the
 * checksum does not match.
 */
namespace ObveRix.Cryptography
{
	internal sealed class Numeric
	{
		const string shortKey = "QU3PWOEIRYT1A0LK98J2SD74FG56HZXCVMNB";
		const string shortSet = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";

		public static int Decrypt(string value)
		{
			var first = value.ToCharArray()[0];
			var last = value.ToCharArray()[value.Length - 1];
			// The reverse of how Encrypt stores the seed, with the quotient as the first character
			// and the remainder as the last. For example, seed 100 is stored as shortKey[2] and
			// shortKey[28].
			var seed = shortKey.IndexOf(first) * 36 + shortKey.IndexOf(last);
			var checksumReceived = StringDecrypt(value.ToCharArray()[value.Length - 2], seed);
			// For a 9-character code this takes the six digit characters, between the first
			// character and the checksum.
			var code = value.Substring(1, value.Length - 3).ToCharArray();
			code = UnJumble(StringDecrypt(code, seed), seed);

			if (checksumReceived == GetChecksum(code))
			{
				return ValueUnzip(code);
			}
			return 0;
		}

		public static string Encrypt(int value)
		{
			// Random.Next's upper bound is exclusive, so the seed lies in 1..1295 and always fits
			// the two-character seed encoding.
			var seed = new System.Random().Next(1, 36 * 36);
			return Encrypt(value, seed);
		}

		public static string Encrypt(int value, int seed)
		{
			// Math.Abs throws OverflowException for int.MinValue. Negative values lose their sign,
			// so they decrypt as positive.
			var code = ValueZip(System.Math.Abs(value));
			var first = shortKey[(int)System.Math.Truncate(seed / 36d)];
			var last = shortKey[(int)System.Math.Truncate(seed % 36d)];
			return first + StringEncrypt(Jumble(code, seed), seed) + StringEncrypt(GetChecksum(code), seed) + last;
		}


		/// <summary>
		/// Sums the base-36 digit values and maps the total mod 36 through shortKey. The order of
		/// digits does not change the sum, so it matches before and after jumbling.
		/// </summary>
		private static char GetChecksum(char[] code)
		{
			int sum = 0;

			for (int i = 0; i < code.Length; i++)
			{
				sum += shortSet.IndexOf(code[i]);
			}

			return shortKey[sum % 36];
		}

		/// <summary>
		/// Makes seed-1 swaps of neighbouring characters at positions cycling through 0..Length-2.
		/// With seed 3, "ABCDEF" becomes "BACDEF" and then "BCADEF".
		/// </summary>
		private static char[] Jumble(char[] code, int seed)
		{
			if (seed == 1)
			{
				return code;
			}

			var jumbled = (char[])code.Clone();

			for (int s = 0; ; s++)
			{
				int x = s % (jumbled.Length - 1);

				if (s == seed - 1)
				{
					return jumbled;
				}

				var temp = jumbled[x];
				jumbled[x] = jumbled[x + 1];
				jumbled[x + 1] = temp;
			}
		}

		private static char[] UnJumble(char[] code, int seed)
		{
			if (seed == 1)
			{
				return code;
			}

			var jumbled = (char[])code.Clone();

			// Replays the same swaps in the opposite order, from s = seed-2 down to 0. With seed
			// 3, "BCADEF" first swaps at position 1 and then at 0, giving back "ABCDEF".
			for (int s = seed - 2; ; s--)
			{
				int x = s % (jumbled.Length - 1);

				if (s == -1)
				{
					return jumbled;
				}

				var temp = jumbled[x];
				jumbled[x] = jumbled[x + 1];
				jumbled[x + 1] = temp;
			}
		}

		private static char StringDecrypt(char code, int seed)
		{
			return StringDecrypt(new char[] { code }, seed)[0];
		}

		private static char[] StringDecrypt(char[] code, int seed)
		{
			var decrypted = new char[code.Length];
			var m = shortKey.Length;

			for (int i = 0; i < code.Length; i++)
			{
				// Adding m*m+m (1332) keeps the value non-negative for seeds up to 1295. The -1
				// undoes the +1 in StringEncrypt. For example, encrypting index 10 at i=2 with
				// seed 100 gives 113 % 36 = 5, and here (5-2-100+1332-1) % 36 = 10.
				decrypted[i] = shortKey[(shortKey.IndexOf(code[i]) - i - seed + m * m + m - 1) % m];
			}

			return decrypted;
		}

		private static string StringEncrypt(char code, int seed)
		{
			return StringEncrypt(new char[] { code }, seed);
		}

		private static string StringEncrypt(char[] code, int seed)
		{
			var encrypted = new char[code.Length];

			for (int i = 0; i < encrypted.Length; i++)
			{
				encrypted[i] = shortKey[(shortKey.IndexOf(code[i]) + i + seed + 1) % (shortKey.Length)];
			}

			return new string(encrypted);
		}

		private static int ValueUnzip(char[] code)
		{
			return shortSet.IndexOf(code[0]) * (int)System.Math.Pow(36, 5) +
				   shortSet.IndexOf(code[1]) * (int)System.Math.Pow(36, 4) +
				   shortSet.IndexOf(code[2]) * (int)System.Math.Pow(36, 3) +
				   shortSet.IndexOf(code[3]) * (int)System.Math.Pow(36, 2) +
				   shortSet.IndexOf(code[4]) * (int)System.Math.Pow(36, 1) +
				   shortSet.IndexOf(code[5]);
		}

		/// <summary>
		/// Writes the value as six shortSet digits, most significant first. For example, 1000 is
		/// 27*36 + 28, which gives "0000RS".
		/// </summary>
		private static char[] ValueZip(int value)
		{
			var result = new string(char.Parse("0"), 6).ToCharArray();

			var c = (int)System.Math.Truncate(value / System.Math.Pow(36, 5));
			result[0] = shortSet[c];
			value -= c * (int)System.Math.Pow(36, 5);

			c = (int)System.Math.Truncate(value / System.Math.Pow(36, 4));
			result[1] = shortSet[c];
			value -= c * (int)System.Math.Pow(36, 4);


			c = (int)System.Math.Truncate(value / System.Math.Pow(36, 3));
			result[2] = shortSet[c];
			value -= c * (int)System.Math.Pow(36, 3);

			c = (int)System.Math.Truncate(value / System.Math.Pow(36, 2));
			result[3] = shortSet[c];
			value -= c * (int)System.Math.Pow(36, 2);

			c = (int)System.Math.Truncate(value / System.Math.Pow(36, 1));
			result[4] = shortSet[c];
			value -= c * (int)System.Math.Pow(36, 1);

			c = (int)System.Math.Truncate(value / System.Math.Pow(36, 0));
			result[5] = shortSet[c];

			return result;
		}
	}
}
