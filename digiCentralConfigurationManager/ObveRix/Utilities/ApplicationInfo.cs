using System;
using System.IO;
using System.Reflection;

namespace ObveRix.Utilities
{
    internal sealed class ApplicationInfo
    {
        /// <summary>
        /// A null field means the value has not been read yet, so each lookup runs once, provided
        /// it returns non-null.
        /// </summary>
        static string title;
        static Version version;
        static string assemblyName;
        static string companyName;
        static string copyright;

        public static string Title
        {
            get
            {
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
                    // The version is taken from the assembly name, not from a file or
                    // informational version attribute.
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
                    // Built from the assembly file's path, so a file named X.exe gives X whatever
                    // the title attribute says.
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
}
