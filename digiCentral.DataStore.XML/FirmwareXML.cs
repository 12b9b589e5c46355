using System.IO;
using System.Security.Principal;
using System.Xml;
using Valnenix.Files;
using Valnenix.System;

namespace digiCentral.DataStore.XML
{
	/// <summary>
	/// XML <see cref="FirmwareBase"/>.
	/// </summary>
	public class FirmwareXML : FirmwareBase
	{
		#region <see cref="Firmware"/> overrides
		/// <summary>
		/// Finds the Firmware file to send to the Device.
		/// </summary>
		public override bool Open(string serialNumber, FirmwareVersion deviceVersion)
		{
            // The folder is created so an admin can drop Firmware.xml into it. With no file, no
            // firmware is offered.
            string folderName = Properties.ApplicationSettings.Default.FirmwareFolder;
            if (!Directory.Exists(folderName))
            {
                Directory.CreateDirectory(folderName);
            }
            string fullPath = Path.Combine(folderName, "Firmware.xml");

            if (File.Exists(fullPath))
            {
                using (FileStream fs = new FileStream(fullPath,
                    FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    XmlReaderSettings settings = new XmlReaderSettings();
                    settings.IgnoreWhitespace = true;
                    
                    XmlReader xmlr = XmlReader.Create(fs, settings);
                    
                    //cannot just say matching serial number gets used since some of the remote firmware on
                    //submodels should not be pushed automatically. So we assume list is ordered by preference in the xml.
                    //thus firmware version is not interpreted at this level
                    while (xmlr.Read())
                    {
                        if (xmlr.IsStartElement("Device") && xmlr.GetAttribute("serialnumber") == serialNumber)
                        {
                            Filename = xmlr.GetAttribute("path");
                            return true;
                        }
                    }

                    fs.Close();
                }
            }

            // Reached when Firmware.xml is missing or has no entry for this serial number.
            // Filename is then left unchanged.
            return false;
		}

		/// <param name="serialNumber"></param>
		public override void Delivered(string serialNumber)
		{
			string folderName = Properties.ApplicationSettings.Default.FirmwareFolder;
			if (!Directory.Exists(folderName))
			{
				Directory.CreateDirectory(folderName);
			}
			string fullPath = Path.Combine(folderName, "Firmware.xml");

			if (File.Exists(fullPath))
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(fullPath);

				XmlNode rootNode = doc.DocumentElement;
				XmlNode deviceNode = null;
				// Only the first matching Device element is removed. Any later entries for the
				// same serial number stay.
				foreach (XmlNode node in doc.SelectNodes("//Device"))
				{
					if (node.Attributes?["serialnumber"]?.Value == serialNumber)
					{
						deviceNode = node;
						break;
					}
				}
				if (deviceNode != null) rootNode.RemoveChild(deviceNode);
				doc.Save(fullPath);
			}
		}
		#endregion
	}
}
