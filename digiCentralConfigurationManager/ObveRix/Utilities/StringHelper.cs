/*
 * Shortens text to fit a pixel width using TextRenderer's in-place ModifyString on a copy, so the
 * caller's string stays unchanged.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ObveRix.Utilities
{
    internal sealed class StringHelper
    {
        public static string CompactString(string value, int width, Font font, TextFormatFlags flags)
        {
            var copy = string.Copy(value);
            TextRenderer.MeasureText(copy, font, new Size(width, 0), flags | TextFormatFlags.ModifyString);

            // A shortened result is ended by a null character, and everything from it on is
            // dropped.
            if (copy.IndexOf('\0') == -1)
            {
                return copy;
            }
            return copy.Substring(0, copy.IndexOf('\0'));
        }
    }
}
