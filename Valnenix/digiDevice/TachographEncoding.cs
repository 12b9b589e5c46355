using System;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// Maps the code page byte of a tachograph string to its text encoding: n is ISO/IEC 8859-n
    /// (Windows code page 28590 + n), 80 is KOI8-R and 85 is KOI8-U. Anything else, and any code
    /// page the platform lacks, reads as Latin-1 (8859-1).
    /// </summary>
    internal static class TachographEncoding
    {
        public static global::System.Text.Encoding GetEncoding(int codepage)
        {
            try
            {
                if (codepage >= 1 && codepage <= 16 && codepage != 12)
                    return global::System.Text.Encoding.GetEncoding(28590 + codepage);
                if (codepage == 80)
                    return global::System.Text.Encoding.GetEncoding(20866);
                if (codepage == 85)
                    return global::System.Text.Encoding.GetEncoding(21866);
            }
            catch (ArgumentException)
            {
            }
            catch (NotSupportedException)
            {
            }
            return global::System.Text.Encoding.GetEncoding(28591);
        }
    }
}
