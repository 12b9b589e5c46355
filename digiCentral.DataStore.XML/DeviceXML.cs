using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using ObveRix.Utilities;
using digiCentral.DataStore.XML.Properties;
using System.Security.Principal;
using System.Linq;

namespace digiCentral.DataStore.XML
{
	/// <summary>
	/// XML <see cref="Device"/>.
	/// </summary>
	[XmlRoot("Device")]
	public class DeviceXML : DeviceBase
	{
		#region Constructors
		public DeviceXML() : base()
		{
		}

		/// <summary>
		/// Builds the one serializer shared by all instances. The three properties are set to
		/// XmlIgnore so they never appear in a device file.
		/// </summary>
		static DeviceXML()
		{
			attributes = new XmlAttributes();
			attributes.XmlIgnore = true;

			overrides = new XmlAttributeOverrides();
			overrides.Add(typeof(DeviceBase), "CardUploadInterval", attributes);
			overrides.Add(typeof(DeviceBase), "ClockingEnabled", attributes);
			overrides.Add(typeof(DeviceBase), "ClockingAdjust", attributes);
			serializer = new XmlSerializer(typeof(DeviceXML), overrides);
		}
		#endregion
		#region Member Variables
		static object listLock = new object();
		static List<string> list = new List<string>();
		private static XmlAttributes attributes;
		static XmlAttributeOverrides overrides;
		private static XmlSerializer serializer;
		#endregion

		/// <summary>
		/// Loads a device file without touching the licence or the roster. Save uses it to scan
		/// other devices' files. If the file cannot be read, every property stays at its default.
		/// </summary>
		internal DeviceXML(string filename)
		{
			DeviceXML deviceInfo;
			if (SerializerHelper.TryDeserialize<DeviceXML>(filename, out deviceInfo))
			{
				SerialNumber = deviceInfo.SerialNumber;
				IPAddress = deviceInfo.IPAddress;
				FirmwareVersion = deviceInfo.FirmwareVersion;
				FirmwareLanguage = deviceInfo.FirmwareLanguage;
				GroupName = deviceInfo.GroupName;
				FirstUse = deviceInfo.FirstUse;
				ConnectedAt = deviceInfo.ConnectedAt;
				// Reading a device counts as an access, so LastAccessed is the load time and not
				// the stored value.
				LastAccessed = DateTime.UtcNow;
				UseSecureConnection = deviceInfo.UseSecureConnection;
				IMEINumber = deviceInfo.IMEINumber;
				SIMNumber = deviceInfo.SIMNumber;
				NetworkInfo = deviceInfo.NetworkInfo;
				Authorised = deviceInfo.Authorised;

				Slot1CardNumber = deviceInfo.Slot1CardNumber;
				Slot2CardNumber = deviceInfo.Slot2CardNumber;
				Registration = deviceInfo.Registration;

				//These properties have a current value of 0 or false. This ensures that even if the xml layer is
				//replaced, these values won't be included in the json form. Ultimately if these values are removable
				//without breaking compatibility that should be done instead.
				CardUploadInterval = 0;
				ClockingEnabled = false;
				ClockingAdjust = ClockAdjust.Disabled;
			}
		}

		#region <see cref="Device"/> overrides
		/// <summary>
		/// Opens the device with the specified serial number.
		/// </summary>
		/// <param name="serialNumber"></param>
		/// <remarks>
		/// If the device is not found, this method will silently succeed.
		/// </remarks>
		public override void Open(string serialNumber)
		{
			// The path check in GetDeviceFilePath throws before anything is read if the serial
			// number would point outside the devices folder.
			string filename = GetDeviceFilePath(ApplicationSettings.Default.DevicesFolder, serialNumber);
			DeviceXML deviceInfo;
			if (SerializerHelper.TryDeserialize<DeviceXML>(filename, out deviceInfo))
			{
				SerialNumber = deviceInfo.SerialNumber;
				IPAddress = deviceInfo.IPAddress;
				FirmwareVersion = deviceInfo.FirmwareVersion;
				FirmwareLanguage = deviceInfo.FirmwareLanguage;
				GroupName = deviceInfo.GroupName;
				FirstUse = deviceInfo.FirstUse;
				ConnectedAt = deviceInfo.ConnectedAt;
				LastAccessed = DateTime.UtcNow;
				UseSecureConnection = deviceInfo.UseSecureConnection;
				IMEINumber = deviceInfo.IMEINumber;
				SIMNumber = deviceInfo.SIMNumber;
				NetworkInfo = deviceInfo.NetworkInfo;
				Slot1CardNumber = deviceInfo.Slot1CardNumber;
				Slot2CardNumber = deviceInfo.Slot2CardNumber;
				Registration = deviceInfo.Registration;

				//These properties have a current value of 0 or false. This ensures that even if the xml layer is
				//replaced, these values won't be included in the json form. Ultimately if these values are removable
				//without breaking compatibility that should be done instead.
				CardUploadInterval = 0;
				ClockingEnabled = false;
				ClockingAdjust = ClockAdjust.Disabled;

				//If we managed to deserialise the xml, device is in our fleet
				Authorised = true;
			}
			else
			{
				// The device is unknown, so a new record starts in the unallocated group with
				// secure connection on. Save below creates its file.
				SerialNumber = serialNumber;
				GroupName = Resources.UnallocatedGroupName;

				FirstUse = DateTime.UtcNow;
				ConnectedAt = DateTime.UtcNow;
				LastAccessed = DateTime.UtcNow;
				UseSecureConnection = true;

				//For consistency with the original behaviour of this adapter
				Authorised = true;
			}

			// The licence is checked once per serial number for the life of the process. The lock
			// keeps two Opens from both passing the token check against the same total.
			lock (listLock)
			{
				if (!list.Contains(SerialNumber))
				{
					LicenceInfo.CheckLicence();

					if (!LicenceInfo.IsDeviceTypePermitted(this))
					{
						//We don't expect this exception to be homed in on but if this check has been bypassed then we
						//should handle it here.
						throw new ApplicationException(Properties.Resources.LicenceNotPermitDeviceType);
					}

					// The token limit compares licence Tokens with the cost of the devices already
					// listed plus this one. For example, 10 tokens, 8 in use and a cost of 3
					// throws. If GetDeviceCost returns null, the nullable comparison is false and
					// no limit applies.
					dynamic licenceInfo = Newtonsoft.Json.JsonConvert.DeserializeObject(LicenceInfo.LicenceText);
					LicenceInfo.GetTotalDeviceCost(list, out int totalCost);

					int? deviceCost = LicenceInfo.GetDeviceCost(SerialNumber);
					if (Convert.ToInt32(licenceInfo.Tokens) < totalCost + deviceCost)
					{
						throw new ApplicationException(Properties.Resources.LicenceTokenLimitReached);
					}

					// The serial number is added only after both checks pass, so a rejected device
					// is checked again on its next Open.
					list.Add(SerialNumber);
				}
			}

			// Saved even when nothing changed, so a first Open always leaves a file and clears
			// other devices' clashes.
			Save();
		}

		public override void PacketInfo(string serialNumber, int packetsIn, int bytesIn, int packetsOut, int bytesOut)
		{
			//nothing to do
		}

		public override void Save()
		{
			string folderName = ApplicationSettings.Default.DevicesFolder;
			if (!Directory.Exists(folderName))
			{
				Directory.CreateDirectory(folderName);
			}

			// The scan runs only when at least one of registration, slot 1 card or slot 2 card is
			// set. An unassigned device cannot clash.
			if (!(string.IsNullOrEmpty(Registration) && string.IsNullOrEmpty(Slot1CardNumber) && string.IsNullOrEmpty(Slot2CardNumber)))
			{
				string wildcard = "*.xml";
				string[] paths = Directory.GetFiles(folderName, wildcard, SearchOption.AllDirectories);
				foreach (string path in paths)
				{
					bool save = false;
					DeviceXML deviceInfo = new DeviceXML(path);

					// A registration or card can belong to one device only, so any other device
					// holding the same value loses it.
					if (SerialNumber != deviceInfo.SerialNumber)
					{
						if (!string.IsNullOrEmpty(Registration))
						{
							if (deviceInfo.Registration == this.Registration)
							{
								deviceInfo.Registration = null;
								save = true;
							}
						}

						if (!string.IsNullOrEmpty(Slot1CardNumber))
						{
							if (deviceInfo.Slot1CardNumber == this.Slot1CardNumber)
							{
								deviceInfo.Slot1CardNumber = null;
								save = true;
							}
						}

						if (!string.IsNullOrEmpty(Slot2CardNumber))
						{
							if (deviceInfo.Slot2CardNumber == this.Slot2CardNumber)
							{
								deviceInfo.Slot2CardNumber = null;
								save = true;
							}
						}
					}

					//irrespective of SerialNumber compare, vehicle can only be
					//in one slot at a time
					if (!string.IsNullOrEmpty(Slot1CardNumber))
					{
						if (deviceInfo.Slot2CardNumber == this.Slot1CardNumber)
						{
							deviceInfo.Slot2CardNumber = null;
							save = true;
						}
					}

					//irrespective of SerialNumber compare, vehicle can only be
					//in one slot at a time
					if (!string.IsNullOrEmpty(Slot2CardNumber))
					{
						if (deviceInfo.Slot1CardNumber == this.Slot2CardNumber)
						{
							deviceInfo.Slot1CardNumber = null;
							save = true;
						}
					}

					if (save)
					{
						deviceInfo.Save();
					}
				}
			}

			//check whether this device vehicle/driver combination needs another vehicle/driver pair removing from
			//scheduled tasks
			if (!string.IsNullOrEmpty(Registration))
			{
				// Each assignment is checked against scheduled tasks so downloads move to the
				// device that now holds the vehicle or card.
				SchedulesXML.CheckScheduledTaskOnCorrectDevice(SerialNumber, Registration);
			}

			if (!string.IsNullOrEmpty(Slot1CardNumber))
			{
				SchedulesXML.CheckScheduledTaskOnCorrectDevice(SerialNumber, Slot1CardNumber, DownloadType.Slot1);
			}

			if (!string.IsNullOrEmpty(Slot2CardNumber))
			{
				SchedulesXML.CheckScheduledTaskOnCorrectDevice(SerialNumber, Slot2CardNumber, DownloadType.Slot2);
			}

			// Written last, so this record wins over anything the scan saved for the same serial
			// number.
			using (StreamWriter streamWriter = new StreamWriter(GetDeviceFilePath(folderName, SerialNumber), false))
			{
				serializer.Serialize(streamWriter, this);
				streamWriter.Close();
			}
		}
		#endregion

		/// <summary>
		/// Throws ArgumentException when the serial number resolves outside the folder, for example
		/// one containing "..\". A null or empty folder means the current directory.
		/// </summary>
		private static string GetDeviceFilePath(string folderName, string serialNumber)
		{
			string filename = Path.Combine(folderName ?? string.Empty, serialNumber + ".xml");
			string basePath = Path.GetFullPath(string.IsNullOrEmpty(folderName) ? "." : folderName);
			if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
			{
				basePath += Path.DirectorySeparatorChar;
			}
			string fullPath = Path.GetFullPath(Path.Combine(basePath, serialNumber + ".xml"));
			if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
			{
				throw new ArgumentException("Invalid device serial number.", nameof(serialNumber));
			}
			return filename;
		}
	}
}
