using System;
using System.Reflection;

namespace digiCentralConfigurationManager {
	struct AssemblyInfo {
		public readonly Assembly Assembly;
		public readonly string Name;
		public readonly string Version;
		public readonly string Location;
		public readonly int Level;
		public AssemblyInfo(Assembly assembly, int level) {
			this.Level = level;
			this.Assembly = assembly;
			this.Location = assembly.Location;
			AssemblyName name = assembly.GetName();
			this.Name = name.Name;
			this.Version = String.Format("{0}.{1:00}.{2}.{3}", name.Version.Major, name.Version.Minor, name.Version.Build, name.Version.Revision);
		}
		public AssemblyInfo(string Name, string Version, string Location) {
			this.Level = 0;
			this.Assembly = null;
			this.Location = Location;
			this.Name = Name;
			this.Version = Version;
		}
	}
}
