/*
 * Scrambles and restores 256-byte blocks using two static 256-entry byte tables and a one-byte
 * seed. Encrypt picks each output slot and value through key, offset by key[seed]. Decrypt uses
 * reversekey to compute the slot and value back.
 */
namespace ObveRix.Cryptography
{
	internal sealed class Data
	{
		// placeholder: 256-byte substitution table
		private static readonly byte[] key = new byte[256];
		// placeholder: inverse of the substitution table
		private static readonly byte[] reversekey = new byte[256];

		/// <summary>
		/// Reads exactly data[0..255], so data must hold at least 256 bytes. The result is always a
		/// new 256-byte array, and each slot is written only when some i maps to it.
		/// </summary>
		public static byte[] Encrypt(byte[] data, byte seed)
		{
			int cipher;
			var result = new byte[256];

			for (int i = 0; i < 256; i++)
			{
				cipher = key[(i + key[seed]) % 256];
				result[cipher] = key[(key[data[i]] + cipher + key[seed]) % 256];
			}

			return result;
		}

		public static byte[] Decrypt(byte[] data, byte seed)
		{
			int code;
			var result = new byte[256];

			for (int i = 0; i < 256; i++)
			{
				// Adding 512 and 256 keeps the left operand of % non-negative after subtracting i
				// and key[seed], which are each at most 255.
				code = reversekey[(reversekey[data[i]] + 512 - i - key[seed]) % 256];
				result[(reversekey[i] + 256 - key[seed]) % 256] = (byte)code;
			}

			return result;
		}
	}
}
