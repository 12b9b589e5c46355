/*
 * Hides a text of up to 60 key characters inside a 65-character string of random key characters.
 * Encrypt prefixes two checksum characters, then scatters the text, its length and a random seed
 * character to positions chosen through pos. Decrypt reads the seed at index 64, finds the length,
 * reverses the character shift and returns the text only when the checksum still matches.
 */
using System;
using System.Text;

namespace ObveRix.Cryptography
{
    internal sealed class String
    {
        private const string key =
            "<STRING_KEY_64_CHARS>";

        private const string pos =
            "<STRING_POSITION_KEY_64_CHARS>";

        /// <summary>
        /// Main Decryption algorithm.
        /// All step are inversed in order.
        /// There is no check: input string to be valid.
        /// </summary>
        /// <param name="code">Source indecipherable text</param>
        /// <returns>clear text</returns>
        public static string Decrypt(string code)
        {
            if (string.IsNullOrEmpty(code)) { return null; }

            int keyPos = key.IndexOf(code[64]);
            int stepLength = key.IndexOf(code[pos.IndexOf(key[keyPos])]) + 1;

            // read chars
            string result = "";
            for (int i = 0; i < stepLength; i++)
            {
                // Undoes Encrypt's shift of character index + seed index + i + keyPos + 3, and the
                // three added 64s keep the sum positive before the modulo. Decoding assumes key's
                // characters are distinct, so that key.IndexOf returns the keyPos Encrypt used.
                result += key[((key.IndexOf(code[pos.IndexOf(key[(keyPos + (i + 1)) % 64])])) + 64 - keyPos + 64 + 64 - i - keyPos - 3) % 64];
            }

            // calc checksum
            int check = 0;
            for (int i = 2; i < stepLength; i++)
            {
                check += Encoding.ASCII.GetBytes(result.Substring(i, 1))[0];
            }
            // Keeps the low 12 bits, the same span the two prefix characters encode.
            check = check & (2048 + 1024 + 512 + 256 + 128 + 64 + 32 + 16 + 8 + 4 + 2 + 1);

            // if checksum ok returns result
            if (check == ((key.IndexOf(result[1]) + 1) * 64 + key.IndexOf(result[0])))
            {
                return result.Substring(2);
            }

            return null;
        }

        public static string Encrypt(string value)
        {
            // Empty or null input is stored as the text NULL, which Decrypt returns as that text.
            if (string.IsNullOrEmpty(value)) { value = "NULL"; }
            if (value.Length > 60) { value = value.Substring(0, 60); }
            if (ContainsInvalidChar(value)) { throw new InvalidCharacterException(); }

            // calc checksum
            int check = 0;
            for (int i = 0; i < value.Length; i++)
            {
                check += Encoding.ASCII.GetBytes(value.Substring(i, 1))[0];
            }

            // The prefix is the key index of the checksum's low six bits, followed by its next six
            // bits minus one, which Decrypt adds back.
            value = key[check & (32 + 16 + 8 + 4 + 2 + 1)].ToString() + key[((check & (2048 + 1024 + 512 + 256 + 128 + 64)) / 64) - 1] + value;

            var seed = new Random();
            char seedKey = ' ';
            int keyPos = 0;
            while (seedKey == ' ')
            {
                keyPos = seed.Next(0, 64);
                seedKey = key[keyPos];
            }

            // The character at key index length - 1 records the prefixed length, from 3 to 62,
            // which Decrypt reads back as stepLength.
            var check2 = key[value.Length - 1];

            var result = new char[65];

            // random key chars
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = key[seed.Next(0, 64)];
            }

            result[pos.IndexOf(key[key.IndexOf(seedKey) % 64])] = check2;

            result[64] = seedKey;

            // write chars
            for (int i = 0; i < value.Length; i++)
            {
                result[pos.IndexOf(key[(key.IndexOf(seedKey) + i + 1) % 64])] = key[(key.IndexOf(value[i]) + key.IndexOf(seedKey) + i + keyPos + 3) % 64];
            }

            return new string(result);
        }

        private static bool ContainsInvalidChar(string value)
        {
            for (int i = 0; i < value.Length; i++)
            {
                if (key.IndexOf(value[i]) == -1) { return true; }
            }

            return false;
        }
    }
}
