using System;
using System.IO;
using System.Xml.Serialization;
using ObveRix.Utilities;
using digiCentral.DataStore.XML.Properties;

namespace digiCentral.DataStore.XML
{
	/// <summary>
	/// XML <see cref="VehicleBase"/>: one file per registration in the vehicles folder.
	/// </summary>
	[XmlRoot("Vehicle")]
	public class VehicleXML : VehicleBase
	{
		#region <see cref="Vehicle"/> overrides
		/// <summary>
		/// Loads the stored vehicle or sets up a new one in the given group. Nothing is written
		/// until Save. An empty registration (no vehicle known yet) gives a blank record.
		/// </summary>
		public override void Open(string groupName, string registration)
		{
			VehicleXML vehicleInfo;
			if (!string.IsNullOrEmpty(registration) && SerializerHelper.TryDeserialize<VehicleXML>(GetVehicleFilePath(ApplicationSettings.Default.VehiclesFolder, registration), out vehicleInfo))
			{
				Registration = vehicleInfo.Registration;
				GroupName = vehicleInfo.GroupName;
				CompanyCard = vehicleInfo.CompanyCard;
				FirstUse = vehicleInfo.FirstUse;
				LastAccessed = DateTime.UtcNow;
				LastUpload = vehicleInfo.LastUpload;
				LastVUAccessed = vehicleInfo.LastVUAccessed;
				LastAuthenticated = vehicleInfo.LastAuthenticated;
			}
			else
			{
				Registration = registration;
				GroupName = groupName;

				FirstUse = DateTime.UtcNow;
				LastAccessed = DateTime.UtcNow;
			}
		}

		/// <summary>
		/// Overwrites the vehicle's file; a record without a registration is not kept.
		/// </summary>
		public override void Save()
		{
			if (string.IsNullOrEmpty(Registration))
			{
				return;
			}

			string folderName = ApplicationSettings.Default.VehiclesFolder;
			if (!Directory.Exists(folderName))
			{
				Directory.CreateDirectory(folderName);
			}

			XmlSerializer serializer = new XmlSerializer(GetType());
			using (StreamWriter streamWriter = new StreamWriter(GetVehicleFilePath(folderName, Registration), false))
			{
				serializer.Serialize(streamWriter, this);
				streamWriter.Close();
			}
		}
		#endregion

		/// <summary>
		/// The file name is the registration with characters a file name cannot hold replaced by
		/// '_', so it always stays in the vehicles folder.
		/// </summary>
		private static string GetVehicleFilePath(string folderName, string registration)
		{
			return Path.Combine(folderName ?? string.Empty, PathHelper.RemoveInvalidFileNameChars(registration, '_') + ".xml");
		}
	}
}
