/*
 * Turns a non-negative int into a 9-character code and back. Encrypt writes the value as six
 * base-36 digits, shuffles them with Jumble and shifts each through shortKey with StringEncrypt.
 * It then appends a shifted digit-sum checksum and wraps the result between two characters that
 * carry the seed. Decrypt reads the seed from the outer characters, undoes the shift and then the
 * shuffle, and returns the value only if the recomputed checksum matches.
 */
using System;

namespace ObveRix.Cryptography
{
    internal sealed class Numeric
    {
        private const string shortKey = "<NUMERIC_KEY_36_CHARS>";
        private const string shortSet = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";

        public static int Decrypt(string value)
        {
            // first and last chars are seed, second last is checksum
            var seedArea = value.ToCharArray()[0];
            var checkArea = value.ToCharArray()[value.Length-1];
            // The seed is rebuilt as a two-digit base-36 number: the first character's shortKey
            // index times 36 plus the last character's index, mirroring how Encrypt splits it.
            int seed = shortKey.IndexOf(seedArea) * 36 + shortKey.IndexOf(checkArea);

            // extract checkValue and data area
            var checkValue = StringDecrypt(value.ToCharArray()[value.Length - 2], seed);
            // Skips the seed characters at both ends and the checksum, leaving the six data
            // characters.
            var temp = value.Substring(1, value.Length - 3).ToCharArray();
            temp = UnJumble(StringDecrypt(temp, seed), seed);

            // if checkValue and checksum are correct return value
            if (checkValue == GetChecksum(temp)) { return ValueUnzip(temp); }

            return 0;
        }

        /// <summary>
        /// Negative values lose their sign through Math.Abs, so Decrypt returns their absolute
        /// value.
        /// </summary>
        public static string Encrypt(int value)
        {
            // assume we get a positive integer <= 2176782335

            // generate random seed
            // every good random numbers gens should work with a different seed each time
            var random = new Random();
            var seed = random.Next(1, 1296); // 1 .. 36^2 - 1

            // convert value to base 36 string
            var code = ValueZip(Math.Abs(value));

            // convert seed to base 36 chars
            var seedArea0 = shortKey[(int)Math.Truncate(seed / (double)36)];
            var seedArea1 = shortKey[(int)Math.Truncate(seed % (double)36)];

            // checksum value
            var checksum = GetChecksum(code);

            return seedArea0 + StringEncrypt(Jumble(code, seed), seed) + StringEncrypt(checksum, seed) + seedArea1;
        }

        /// <summary>
        /// Works like the random-seed overload but takes the seed from the caller, so equal inputs
        /// give equal codes. The seed must stay below 1296 for seed / 36 to index shortKey.
        /// </summary>
        public static string Encrypt(int value, int seed)
        {
            var code = ValueZip(Math.Abs(value));
            var seedArea0 = shortKey[(int)Math.Truncate(seed / (double)36)];
            var seedArea1 = shortKey[(int)Math.Truncate(seed % (double)36)];
            var checksum = GetChecksum(code);

            return seedArea0 + StringEncrypt(Jumble(code, seed), seed) + StringEncrypt(checksum, seed) + seedArea1;
        }

        private static char GetChecksum(char[] code)
        {
            int cs = 0;
            for (int i = 0; i < code.Length; i++)
            {
                cs += shortSet.IndexOf(code[i]);
            }

            // Sums the digits' shortSet indices and reduces the sum mod 36; for example, digits
            // 0000RS give 27 + 28 = 55, which selects shortKey[19].
            return shortKey[cs % 36];
        }

        /// <summary>
        /// Performs seed - 1 swaps of neighbouring characters, walking positions 0, 1, 2, 3, 4 and
        /// wrapping; for example, seed 3 turns ABCDEF into BACDEF and then BCADEF.
        /// </summary>
        private static char[] Jumble(char[] code, int seed)
        {
            if (seed == 1) { return code; }

            var result = (char[])code.Clone();
            for (int i = 0; ; i++)
            {
                var i1 = i % (result.Length - 1);

                if (i == seed - 1) { return result; }

                var temp = result[i1];
                result[i1] = result[i1 + 1];
                result[i1 + 1] = temp;
            }
        }

        private static char[] UnJumble(char[] code, int seed)
        {
            if (seed == 1) { return code; }

            var result = (char[])code.Clone();
            // Replays Jumble's swaps in reverse order: with seed 3 it swaps at 1 and then at 0,
            // turning BCADEF back into ABCDEF. The -1 check runs before any swap.
            for (int i = seed - 2; ; i--)
            {
                var i1 = i % (result.Length - 1);

                if (i == -1) { return result; }

                var temp = result[i1];
                result[i1] = result[i1 + 1];
                result[i1 + 1] = temp;
            }
        }

        private static char StringDecrypt(char code, int seed)
        {
            return StringDecrypt(new char[] { code }, seed)[0];
        }

        private static char[] StringDecrypt(char[] code, int seed)
        {
            char[] result = new char[code.Length];
            for (int i = 0; i < code.Length; i++)
            {
                // Reverses StringEncrypt; adding 1296 + 36 keeps the sum non-negative before the
                // modulo for any seed below 1296. For example, index 5 at i 2 with seed 100 gives
                // (5 - 2 - 100 + 1331) % 36 = 10.
                result[i] = shortKey[(shortKey.IndexOf(code[i]) - i - seed + 1296 + 36 - 1) % 36];
            }

            return result;
        }

        private static string StringEncrypt(char code, int seed)
        {
            return StringEncrypt(new char[] { code }, seed);
        }

        private static string StringEncrypt(char[] code, int seed)
        {
            char[] result = new char[code.Length];
            for (int i = 0; i < code.Length; i++)
            {
                // Shifts each character's shortKey index by its position, the seed and one; for
                // example, index 10 at i 2 with seed 100 gives (10 + 2 + 100 + 1) % 36 = 5.
                // Round-tripping needs each digit character to occur exactly once in shortKey.
                result[i] = shortKey[(shortKey.IndexOf(code[i]) + i + seed + 1) % 36];
            }

            return new string(result);
        }

        private static int ValueUnzip(char[] code)
        {
            return shortSet.IndexOf(code[0]) * (int)Math.Pow(36, 5) +
                shortSet.IndexOf(code[1]) * (int)Math.Pow(36, 4) +
                shortSet.IndexOf(code[2]) * (int)Math.Pow(36, 3) +
                shortSet.IndexOf(code[3]) * (int)Math.Pow(36, 2) +
                shortSet.IndexOf(code[4]) * (int)Math.Pow(36, 1) +
                shortSet.IndexOf(code[5]) * (int)Math.Pow(36, 0);
        }

        /// <summary>
        /// Writes value as six base-36 digits from shortSet, most significant first; for example,
        /// 1000 = 27 * 36 + 28 gives 0000RS. Six digits reach 36^6 - 1, which is above
        /// int.MaxValue, so any non-negative int fits.
        /// </summary>
        private static char[] ValueZip(int value)
        {
            var result = new string('0', 6).ToCharArray();
            int i;

            // digit 0 (36^5)
            i = (int)Math.Truncate(value / Math.Pow(36, 5));
            result[0] = shortSet[i];
            value -= i * (int)Math.Pow(36, 5);

            // digit 1 (36^4)
            i = (int)Math.Truncate(value / Math.Pow(36, 4));
            result[1] = shortSet[i];
            value -= i * (int)Math.Pow(36, 4);

            // digit 2 (36^3)
            i = (int)Math.Truncate(value / Math.Pow(36, 3));
            result[2] = shortSet[i];
            value -= i * (int)Math.Pow(36, 3);

            // digit 3 (36^2)
            i = (int)Math.Truncate(value / Math.Pow(36, 2));
            result[3] = shortSet[i];
            value -= i * (int)Math.Pow(36, 2);

            // digit 4 (36^1)
            i = (int)Math.Truncate(value / Math.Pow(36, 1));
            result[4] = shortSet[i];
            value -= i * (int)Math.Pow(36, 1);

            // digit 5 (36^0)
            i = (int)Math.Truncate(value / Math.Pow(36, 0));
            result[5] = shortSet[i];

            return result;
        }
    }
}
