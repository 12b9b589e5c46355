using System.Reflection;
using System.IO;
using System;

namespace ObveRix.Utilities
{
	#region Class(es)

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
				// A value is cached only when it is not null. If the attribute is missing,
				// GetCustomAttribute returns null and reading .Title throws.
				return ApplicationInfo.title ?? (ApplicationInfo.title = ((AssemblyTitleAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyTitleAttribute))).Title);
			}
		}

		public static Version Version
		{
			get
			{
				return ApplicationInfo.version ?? (ApplicationInfo.version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version);
			}
		}

		public static string AssemblyName
		{
			get
			{
				// Takes the name from the file path on disk, not from the assembly identity, so a
				// renamed file changes it.
				return ApplicationInfo.assemblyName ?? (ApplicationInfo.assemblyName = Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().Location));
			}
		}

		public static string CompanyName
		{
			get
			{
				return ApplicationInfo.companyName ?? (ApplicationInfo.companyName = ((AssemblyCompanyAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyCompanyAttribute))).Company);
			}
		}

		public static string Copyright
		{
			get
			{
				return ApplicationInfo.copyright ?? (ApplicationInfo.copyright = ((AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyCopyrightAttribute))).Copyright);
			}
		}
	}

	#endregion

	#region Extension(s)

	internal static class StringHelper
	{
		public static string Left(this string value, int length)
		{
			// Clamping lets a length beyond the end return the whole string, so "abc".Left(5)
			// gives "abc". A negative length still throws in Substring.
			length = System.Math.Min(value.Length, length);
			return value.Substring(0, length);
		}
	}

	#endregion
}
