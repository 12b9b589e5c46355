/*
 * Reads and writes one employee record as an XML file named after the card number in the
 * configured employees folder. Open loads an existing file, or fills in a new record from its
 * arguments if the file cannot be read. Save writes the record back without ClockState, using a
 * serializer that is cached per runtime type. Both methods build the file path through
 * GetEmployeeFilePath, which throws for card numbers that resolve outside the folder.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using ObveRix.Utilities;
using digiCentral.DataStore.XML.Properties;

namespace digiCentral.DataStore.XML
{
	/// <summary>
	/// XML <see cref="Employee"/>.
	/// </summary>
	[XmlRoot("Employee")]
	public class EmployeeXML : EmployeeBase
	{
		#region <see cref="Employee"/> overrides
		public override void Open(string groupName, string cardNumber)
		{
			// Passing null means a newly created record gets no driving licence number.
			Open(groupName, cardNumber, null);
		}

        public override void Open(string groupName, string cardNumber, string licenceNumber)
		{
			string filename = GetEmployeeFilePath(ApplicationSettings.Default.EmployeesFolder, cardNumber);
			EmployeeXML employeeInfo;
			// When the file loads, groupName and licenceNumber are ignored and every value comes
			// from the file, except LastAccessed, which is set to now.
			if (SerializerHelper.TryDeserialize<EmployeeXML>(filename, out employeeInfo))
			{
				GroupName = employeeInfo.GroupName;
				CardNumber = employeeInfo.CardNumber;
				DrivingLicenceNumber = employeeInfo.DrivingLicenceNumber;
				Name = employeeInfo.Name;
				Forename = employeeInfo.Forename;
				Surname = employeeInfo.Surname;
				FirstUse = employeeInfo.FirstUse;
				LastAccessed = DateTime.UtcNow;
				LastUpload = employeeInfo.LastUpload;

				// ClockState is never written to the file, so a loaded record always starts as
				// Undefined.
				ClockState = ClockStates.Undefined;
			}
			else
			{
				GroupName = groupName;
				CardNumber = cardNumber;
				DrivingLicenceNumber = licenceNumber;

				FirstUse = DateTime.UtcNow;
				LastAccessed = DateTime.UtcNow;
			}
		}
		
		private static readonly Dictionary<Type, XmlSerializer> serialisers = new Dictionary<Type, XmlSerializer>();

		public override void Save()
		{
			string folderName = ApplicationSettings.Default.EmployeesFolder;
			
			// ClockState is left out of the file. The serializer is built once per type and reused.
			XmlSerializer serialiser;
			lock (serialisers)
			{
				// The key is the runtime type, so each subclass gets its own serializer, and the
				// lock lets concurrent saves share the dictionary.
				if (!serialisers.TryGetValue(GetType(), out serialiser))
				{
					XmlAttributes attrs = new XmlAttributes();
					attrs.XmlIgnore = true;

					XmlAttributeOverrides overrides = new XmlAttributeOverrides();
					overrides.Add(typeof(EmployeeBase), "ClockState", attrs);
					serialiser = new XmlSerializer(GetType(), overrides);
					serialisers[GetType()] = serialiser;
				}
			}

            if (!Directory.Exists(folderName))
			{
				Directory.CreateDirectory(folderName);
			}

			// Passing false overwrites any existing file for this card number.
			using (StreamWriter streamWriter = new StreamWriter(GetEmployeeFilePath(folderName, CardNumber), false))
			{
				serialiser.Serialize(streamWriter, this);
				streamWriter.Close();
			}
		}
		#endregion

		private static string GetEmployeeFilePath(string folderName, string cardNumber)
		{
			string filename = Path.Combine(folderName ?? string.Empty, cardNumber + ".xml");
			string basePath = Path.GetFullPath(string.IsNullOrEmpty(folderName) ? "." : folderName);
			if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
			{
				basePath += Path.DirectorySeparatorChar;
			}
			string fullPath = Path.GetFullPath(Path.Combine(basePath, cardNumber + ".xml"));
			// For example, the card number "..\x" resolves to a file in the folder's parent, fails
			// this prefix test and throws.
			if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
			{
				throw new ArgumentException("Invalid card number.", nameof(cardNumber));
			}
			return filename;
		}
	}
}
