/*
 * Applies fixed 8.25-point fonts to Windows Forms controls. It picks the first installed family
 * from a preference list and keeps each control's own style, such as bold or italic.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ObveRix.Utilities
{
    internal sealed class FontHelper
    {
        /// <summary>
        /// Recurses through the whole control tree, so every nested control gets the family, not
        /// just the top level.
        /// </summary>
        public static void UseStandardFont(Control.ControlCollection cc)
        {
            FontFamily ff;
            if (FontFamilyExists("Segoe UI"))
            {
                ff = new FontFamily("Segoe UI");
            }
            else if (FontFamilyExists("Tahoma"))
            {
                ff = new FontFamily("Tahoma");
            }
            else if (FontFamilyExists("Microsoft Sans Serif"))
            {
                ff = new FontFamily("Microsoft Sans Serif");
            }
            else
            {
                ff = FontFamily.GenericSansSerif;
            }
            // The template only supplies family and size. Each control gets its own new Font built
            // from it, so the template is disposed once the loop ends.
            var stdFont = new Font(ff, 8.25f, GraphicsUnit.Point);
            foreach (Control c in cc)
            {
                c.Font = new Font(stdFont, c.Font.Style);
                UseStandardFont(c.Controls);
            }
            stdFont.Dispose();
        }

        /// <summary>
        /// Changes only this control's font, not its children's.
        /// </summary>
        public static void UseMonospaceFont(Control c)
        {
            FontFamily ff;
            if (FontFamilyExists("Consolas"))
            {
                ff = new FontFamily("Consolas");
            }
            else if (FontFamilyExists("Andale Mono"))
            {
                ff = new FontFamily("Andale Mono");
            }
            else
            {
                ff = FontFamily.GenericMonospace;
            }
            var stdFont = new Font(ff, 8.25f, GraphicsUnit.Point);
            c.Font = new Font(stdFont, c.Font.Style);
            stdFont.Dispose();
        }

        /// <summary>
        /// FontFamily's constructor throws ArgumentException for a family that is not installed,
        /// and the catch turns that into false.
        /// </summary>
        static private bool FontFamilyExists(string name)
        {
            try
            {
                new FontFamily(name);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
