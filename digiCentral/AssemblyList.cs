using System;
using System.Collections.Generic;
using System.Reflection;
using ObveRix.Utilities;

namespace digiCentral
{
    /// <summary>
    /// Name, version and location of one assembly, as the D0 reply lists it.
    /// </summary>
    internal struct AssemblyInfo
    {
        public readonly Assembly Assembly;
        public readonly string Name;
        public readonly string Version;
        public readonly string Location;

        public AssemblyInfo(Assembly assembly)
        {
            Assembly = assembly;
            Location = assembly.Location;
            AssemblyName name = assembly.GetName();
            Name = name.Name;
            Version = String.Format("{0}.{1:00}.{2}.{3}", name.Version.Major, name.Version.Minor, name.Version.Build, name.Version.Revision);
        }
    }

    internal static class AssemblyList
    {
        /// <summary>
        /// Gets the root assembly and the assemblies it uses. References of assemblies whose names
        /// start with the application or company name are followed; others are listed only.
        /// </summary>
        public static List<AssemblyInfo> GetUsedAssemblyList(Assembly root)
        {
            var found = new HashSet<string>();
            var assemblyCollection = new List<AssemblyInfo>();
            var stack = new Stack<AssemblyInfo>();
            stack.Push(new AssemblyInfo(root));
            while (stack.Count > 0)
            {
                AssemblyInfo current = stack.Pop();
                if (found.Contains(current.Name))
                    continue;
                found.Add(current.Name);
                assemblyCollection.Add(current);
                if (current.Name.StartsWith(ApplicationInfo.AssemblyName) || current.Name.StartsWith(ApplicationInfo.CompanyName))
                {
                    foreach (AssemblyName referencedName in current.Assembly.GetReferencedAssemblies())
                    {
                        try
                        {
                            stack.Push(new AssemblyInfo(Assembly.Load(referencedName)));
                        }
                        catch
                        {
                        }
                    }
                }
            }
            return assemblyCollection;
        }
    }
}
