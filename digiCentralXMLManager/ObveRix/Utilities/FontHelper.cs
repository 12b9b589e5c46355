/*
 * Applies preferred fonts to controls. UseStandardFont walks a control collection and every nested
 * collection, setting 8.25 pt Segoe UI or else the first of Tahoma, Microsoft Sans Serif or the
 * generic sans-serif that exists. UseMonospaceFont sets 9 pt Consolas, Andale Mono or the generic
 * monospace on a single control.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ObveRix.Utilities
{
    internal sealed class FontHelper
    {
        public static void UseStandardFont(Control.ControlCollection cc)
        {
            FontFamily fontFamily;
            if (FontFamilyExists("Segoe UI"))
            {
                fontFamily = new FontFamily("Segoe UI");
            }
            else if (FontFamilyExists("Tahoma"))
            {
                fontFamily = new FontFamily("Tahoma");
            }
            else if (FontFamilyExists("Microsoft Sans Serif"))
            {
                fontFamily = new FontFamily("Microsoft Sans Serif");
            }
            else
            {
                fontFamily = FontFamily.GenericSansSerif;
            }

            using (Font font = new Font(fontFamily, 8.25f, GraphicsUnit.Point))
            {
                foreach (Control c in cc)
                {
                    // Each control gets its own Font built from the template with its current
                    // style, so bold or italic is kept; the recursion reaches every nested child.
                    c.Font = new Font(font, c.Font.Style);
                    UseStandardFont(c.Controls);
                }
            }
        }

        public static void UseMonospaceFont(Control c)
        {
            FontFamily fontFamily;
            if (FontFamilyExists("Consolas"))
            {
                fontFamily = new FontFamily("Consolas");
            }
            else if (FontFamilyExists("Andale Mono"))
            {
                fontFamily = new FontFamily("Andale Mono");
            }
            else
            {
                fontFamily = FontFamily.GenericMonospace;
            }

            using (Font font = new Font(fontFamily, 9f, GraphicsUnit.Point))
            {
                c.Font = new Font(font, c.Font.Style);
            }
        }

        /// <summary>
        /// A family counts as present when its constructor does not throw; FontFamily raises
        /// ArgumentException for names that are not installed.
        /// </summary>
        private static bool FontFamilyExists(string name)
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
