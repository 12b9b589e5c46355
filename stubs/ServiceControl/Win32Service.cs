// Stand-in for the Windows service control manager as WMI's Win32_Service shows it (part of the
// System.Management stand-in, see ManagementObjectSearcher.cs). Here a service is a program in
// the configuration manager's folder that mono-service hosts:
//   installed  = <ServiceName>.exe is in the program folder;
//   state      = Running while a mono-service process of that exe, started with this
//                configuration manager's settings folder (-c, default as the service's), is
//                alive and its lock file holds its process id; Start Pending while its lock file
//                does not yet; Stopped otherwise;
//   start mode = Manual (mono-service starts nothing by itself); account = the process owner,
//                or the user who would start it;
//   StartService removes the lock file a stopped one left, launches "mono-service --debug
//                -l:<settings>/<name>.lock <exe> -c <settings>" with TMPDIR <settings>/Temp and
//                fails (Unknown Failure) when it ends within a second; StopService sends SIGTERM.
// Changing the start mode or the account is not supported by mono-service (return value 1).

using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace System.Management
{
	internal static class Win32Service
	{
		private const int SIGTERM = 15;

		[DllImport("libc", SetLastError = true)]
		private static extern int kill(int pid, int sig);

		[DllImport("libc", SetLastError = true)]
		private static extern int readlink(string path, byte[] buffer, int size);

		/// <summary>
		/// One Win32_Service object for each program in the program folder.
		/// </summary>
		internal static List<ManagementObject> GetServices()
		{
			List<ManagementObject> services = new List<ManagementObject>();
			string folder = AppDomain.CurrentDomain.BaseDirectory;
			string settingsFolder = FullPath(digiCentral.Properties.ApplicationSettings.PathAppData);
			foreach (string exe in Directory.GetFiles(folder, "*.exe"))
			{
				string name = Path.GetFileNameWithoutExtension(exe);
				ManagementObject service = null;
				service = new ManagementObject((method, args) => Invoke(service, exe, settingsFolder, method));
				int pid = FindProcess(exe, settingsFolder);
				string state = "Stopped";
				if (pid != 0)
				{
					string lockFile = GetArgument(pid, "-l:") ?? Path.Combine("/tmp", Path.GetFileName(exe) + ".lock");
					state = ReadLockFile(FullPath(lockFile, GetCurrentDirectory(pid))) == pid ? "Running" : "Start Pending";
				}
				service["Name"] = name;
				service["DisplayName"] = name;
				service["State"] = state;
				service["Started"] = pid != 0;
				service["ProcessId"] = (uint)pid;
				service["StartMode"] = "Manual";
				service["StartName"] = pid != 0 ? GetUserName(pid) : Environment.UserName;
				services.Add(service);
			}
			return services;
		}

		private static object Invoke(ManagementObject service, string exe, string settingsFolder, string method)
		{
			int pid = (int)(uint)service["ProcessId"];
			switch (method)
			{
				case "StartService":
					if (FindProcess(exe, settingsFolder) != 0)
					{
						return 10u; // Service Already Running
					}
					string temp = Path.Combine(settingsFolder, "Temp");
					Directory.CreateDirectory(temp);
					// No mono-service runs exe with this settings folder, so its lock file is stale.
					string lockFile = Path.Combine(settingsFolder, Path.GetFileNameWithoutExtension(exe) + ".lock");
					File.Delete(lockFile);
					ProcessStartInfo start = new ProcessStartInfo("mono-service",
						String.Format("--debug -l:\"{0}\" \"{1}\" -c \"{2}\"", lockFile, exe, settingsFolder));
					start.UseShellExecute = false;
					start.EnvironmentVariables["TMPDIR"] = temp;
					// --debug keeps mono-service in the launched process, so one that cannot start is seen.
					using (Process process = Process.Start(start))
					{
						return process.WaitForExit(1000) ? 8u : 0u; // Unknown Failure
					}
				case "StopService":
					if (pid == 0 || FindProcess(exe, settingsFolder) != pid)
					{
						return 5u; // The service is not running
					}
					return kill(pid, SIGTERM) == 0 ? 0u : 2u;
				default:
					return 1u; // Not Supported
			}
		}

		/// <summary>
		/// The id of the mono-service process that runs exe with the settings folder, or 0.
		/// </summary>
		private static int FindProcess(string exe, string settingsFolder)
		{
			foreach (string dir in Directory.GetDirectories("/proc"))
			{
				int pid;
				if (!Int32.TryParse(Path.GetFileName(dir), out pid))
				{
					continue;
				}
				string[] args = GetCommandLine(pid);
				int i = Array.FindIndex(args, a => a.EndsWith("mono-service.exe"));
				if (i < 0)
				{
					continue;
				}
				string cwd = GetCurrentDirectory(pid);
				// The first argument after mono-service.exe's own options is the service program;
				// the service's -c option follows it.
				int j = Array.FindIndex(args, i + 1, a => !a.StartsWith("-"));
				if (j < 0 || FullPath(args[j], cwd) != FullPath(exe))
				{
					continue;
				}
				int c = Array.IndexOf(args, "-c", j + 1);
				string folder = (c > 0 && c + 1 < args.Length) ? FullPath(args[c + 1], cwd) :
					FullPath(Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ObveRix.Utilities.ApplicationInfo.CompanyName), Path.GetFileNameWithoutExtension(exe)));
				if (folder == settingsFolder)
				{
					return pid;
				}
			}
			return 0;
		}

		private static string[] GetCommandLine(int pid)
		{
			try
			{
				return File.ReadAllText(String.Format("/proc/{0}/cmdline", pid)).TrimEnd('\0').Split('\0');
			}
			catch
			{
				return new string[0];
			}
		}

		private static string GetArgument(int pid, string option)
		{
			string argument = Array.Find(GetCommandLine(pid), a => a.StartsWith(option));
			return argument == null ? null : argument.Substring(option.Length);
		}

		private static string GetCurrentDirectory(int pid)
		{
			byte[] buffer = new byte[4096];
			int length = readlink(String.Format("/proc/{0}/cwd", pid), buffer, buffer.Length);
			return length > 0 ? Encoding.UTF8.GetString(buffer, 0, length) : "/";
		}

		private static int ReadLockFile(string lockFile)
		{
			try
			{
				int pid;
				using (FileStream stream = new FileStream(lockFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
				using (StreamReader reader = new StreamReader(stream))
				{
					return Int32.TryParse(reader.ReadToEnd().Trim(), out pid) ? pid : 0;
				}
			}
			catch
			{
				return 0;
			}
		}

		private static string GetUserName(int pid)
		{
			try
			{
				string uid = null;
				foreach (string line in File.ReadAllLines(String.Format("/proc/{0}/status", pid)))
				{
					if (line.StartsWith("Uid:"))
					{
						uid = line.Split(new char[] { '\t', ' ' }, StringSplitOptions.RemoveEmptyEntries)[1];
					}
				}
				foreach (string line in File.ReadAllLines("/etc/passwd"))
				{
					string[] fields = line.Split(':');
					if (fields.Length > 2 && fields[2] == uid)
					{
						return fields[0];
					}
				}
				return uid;
			}
			catch
			{
				return Environment.UserName;
			}
		}

		private static string FullPath(string path)
		{
			return FullPath(path, Environment.CurrentDirectory);
		}

		private static string FullPath(string path, string currentDirectory)
		{
			return Path.GetFullPath(Path.Combine(currentDirectory, path)).TrimEnd(Path.DirectorySeparatorChar);
		}
	}
}
