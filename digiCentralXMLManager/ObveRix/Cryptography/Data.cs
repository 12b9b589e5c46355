/*
 * Scrambles and unscrambles fixed 256-byte blocks using a substitution table and its inverse. A
 * one-byte seed shifts both where each byte lands and what it becomes.
 */
namespace ObveRix.Cryptography
{
    internal sealed class Data
    {
        // supply the 256-byte substitution table
        private static readonly byte[] key = new byte[256];

        // supply the inverse of the 256-byte substitution table
        private static readonly byte[] reversekey = new byte[256];

        #region Public Methods

        public static byte[] Encrypt(byte[] data, byte seed)
        {
            int right;
            var result = new byte[256];

            for (int i = 0; i < 256; i++)
            {
                // Each input position i moves to index key[(i + key[seed]) % 256], and the byte
                // written there mixes that index and the seed into its substitution. data needs at
                // least 256 bytes, and only the first 256 are read.
                right = key[(i + key[(int)seed]) % 256];

                result[right] = key[(key[(int)data[i]] + right + key[(int)seed]) % 256];
            }

            return result;
        }

        public static byte[] Decrypt(byte[] data, byte seed)
        {
            int left;
            var result = new byte[256];

            for (int i = 0; i < 256; i++)
            {
                left = reversekey[(reversekey[(int)data[i]] + 512 - i - key[(int)seed]) % 256];

                result[(reversekey[i] + 256 - key[(int)seed]) % 256] = (byte)left;
            }

            return result;
        }

        #endregion
    }
}
