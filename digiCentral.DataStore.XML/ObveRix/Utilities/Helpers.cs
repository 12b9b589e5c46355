/*
 * Small shared helpers for showing exceptions in a message box owned by the active form, making
 * strings usable as file names, reading XML-serialized objects from disk, caching assembly
 * metadata and stripping whitespace. The archive code uses PathHelper to sanitise folder and file
 * names. The company card code uses SerializerHelper to load its records.
 */
using System;
using System.Windows.Forms;
using System.Reflection;
using System.IO;
using System.Xml.Serialization;
using System.Linq;
using Valnenix.MessageBox;

namespace ObveRix.Utilities
{
    internal sealed class ExceptionHelper
    {
        public static ExceptionMessageBoxDialogResult ShowException(Exception ex)
        {
            // Reflection wraps the real error, so one level is unwrapped and the dialog shows the
            // underlying exception.
            if (ex is TargetInvocationException)
            {
                ex = ex.InnerException;
            }
            // Cleared so the wait cursor does not stay on while the dialog is open.
            Application.UseWaitCursor = false;
            ExceptionMessageBox ExceptionMessageBox = new ExceptionMessageBox(ex);
            Form ActiveForm = Form.ActiveForm;
            // With no active form the box has no owner, so the caption falls back to the assembly
            // title.
            if (ActiveForm == null)
            {
                ExceptionMessageBox.Caption = ApplicationInfo.Title;
                return ExceptionMessageBox.Show(null);
            }
            return ExceptionMessageBox.Show(ActiveForm);
        }

        public static void ShowExceptionInfo(Exception ex)
        {
            ExceptionMessageBox ExceptionMessageBox = new ExceptionMessageBox(ex);
            // Same display as ShowException, but with the information symbol and no unwrapping.
            ExceptionMessageBox.Symbol = ExceptionMessageBoxSymbol.Information;
            Form ActiveForm = Form.ActiveForm;
            if (ActiveForm == null)
            {
                ExceptionMessageBox.Caption = ApplicationInfo.Title;
                ExceptionMessageBox.Show(null);
                return;
            }
            ExceptionMessageBox.Show(ActiveForm);
        }
    }

    internal sealed class PathHelper
    {
        public static string RemoveInvalidFileNameChars(string filename, char replace)
        {
            // Each invalid character is replaced, not removed, so the length is kept. On Windows,
            // path separators are among them, so 'AB/12' becomes 'AB_12'.
            char[] invalidChars = Path.GetInvalidFileNameChars();
            foreach (var invalidChar in invalidChars)
            {
                filename = filename.Replace(invalidChar, replace);
            }
            return filename;
        }
    }

    internal sealed class SerializerHelper
    {
        public static bool TryDeserialize<T>(string filename, out T o)
        {
            try
            {
                // A missing file returns false without touching the disk.
                if (File.Exists(filename))
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
                    using (FileStream fileStream = new FileStream(filename, FileMode.Open))
                    {
                        o = (T)xmlSerializer.Deserialize(fileStream);
                        fileStream.Close();
                    }
                    return true;
                }
            }
            catch
            {
                // Any read or parse failure deletes the file, so a damaged file is discarded
                // rather than retried, and the caller sees false.
                File.Delete(filename);
            }
            o = default;
            return false;
        }
    }

    internal sealed class ApplicationInfo
    {
        private static string title;

        private static Version version;

        private static string assemblyName;

        private static string companyName;

        private static string copyright;

        public static string Title
        {
            get
            {
                // Each value is read once from the executing assembly's attributes and cached in
                // its static field. The getters throw NullReferenceException when the attribute is
                // absent.
                if (title == null)
                {
                    title = ((AssemblyTitleAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyTitleAttribute))).Title;
                }
                return title;
            }
        }

        public static Version Version
        {
            get
            {
                if (version == null)
                {
                    version = Assembly.GetExecutingAssembly().GetName().Version;
                }
                return version;
            }
        }

        public static string AssemblyName
        {
            get
            {
                if (assemblyName == null)
                {
                    // Taken from the assembly's file path, so a Location ending in 'Store.dll'
                    // gives 'Store'.
                    assemblyName = Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().Location);
                }
                return assemblyName;
            }
        }

        public static string CompanyName
        {
            get
            {
                if (companyName == null)
                {
                    companyName = ((AssemblyCompanyAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyCompanyAttribute))).Company;
                }
                return companyName;
            }
        }

        public static string Copyright
        {
            get
            {
                if (copyright == null)
                {
                    copyright = ((AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyCopyrightAttribute))).Copyright;
                }
                return copyright;
            }
        }
    }

    internal static class StringHelper
    {
        public static string RemoveWhitespace(this string input)
        {
            // Drops every character that Char.IsWhiteSpace accepts, anywhere in the string, so 'AB
            // 12\tC' becomes 'AB12C'.
            return new string(input.ToCharArray().Where(c => !Char.IsWhiteSpace(c)).ToArray());
        }
    }
}
