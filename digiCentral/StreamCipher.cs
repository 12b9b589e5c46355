namespace digiCentral
{
    /// <summary>
    /// The stream cipher of the encrypted device session (encryption choice 1). The code does not
    /// name the algorithm; RC4 is assumed: the 255-byte key and the session's seed byte make a
    /// 256-byte RC4 key. Each direction runs its own key stream from the start of the session:
    /// Encrypt covers the packets sent, Decrypt the packets received, so the device mirrors them.
    /// </summary>
    internal class StreamCipher
    {
        private readonly KeyStream encryptStream;
        private readonly KeyStream decryptStream;

        public StreamCipher(byte[] key, byte seed)
        {
            byte[] sessionKey = new byte[key.Length + 1];
            key.CopyTo(sessionKey, 0);
            sessionKey[key.Length] = seed;
            encryptStream = new KeyStream(sessionKey);
            decryptStream = new KeyStream(sessionKey);
        }

        public byte[] Encrypt(byte[] data)
        {
            return encryptStream.Apply(data);
        }

        public byte[] Decrypt(byte[] data)
        {
            return decryptStream.Apply(data);
        }

        private class KeyStream
        {
            private readonly byte[] s = new byte[256];
            private int i;
            private int j;

            public KeyStream(byte[] key)
            {
                for (int n = 0; n < 256; n++)
                    s[n] = (byte)n;
                int k = 0;
                for (int n = 0; n < 256; n++)
                {
                    k = (k + s[n] + key[n % key.Length]) & 0xFF;
                    Swap(n, k);
                }
            }

            public byte[] Apply(byte[] data)
            {
                byte[] result = new byte[data.Length];
                lock (s)
                {
                    for (int n = 0; n < data.Length; n++)
                    {
                        i = (i + 1) & 0xFF;
                        j = (j + s[i]) & 0xFF;
                        Swap(i, j);
                        result[n] = (byte)(data[n] ^ s[(s[i] + s[j]) & 0xFF]);
                    }
                }
                return result;
            }

            private void Swap(int a, int b)
            {
                byte t = s[a];
                s[a] = s[b];
                s[b] = t;
            }
        }
    }
}
