using System;
using System.IO;
using System.Reflection;

namespace ObveRix.Utilities
{
    internal sealed class ApplicationInfo
    {
        private static string title;
        public static string Title
        {
            get
            {
                // If the attribute's Title is null, the field stays null, so the lookup repeats on
                // every call.
                if (title == null)
                {
                    title = ((AssemblyTitleAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyTitleAttribute))).Title;
                }
                return title;
            }
        }

        private static Version version;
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

        private static string assemblyName;
        public static string AssemblyName
        {
            get
            {
                if (assemblyName == null)
                {
                    // Gives the file name of the loaded assembly without its extension, which can
                    // differ from the assembly's identity name.
                    assemblyName = Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().Location);
                }
                return assemblyName;
            }
        }

        private static string companyName;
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

        private static string copyright;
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
}
