/*
 * Holds one device's firmware upgrade entry as listed in Firmware.xml, and can remove that entry
 * from the file. Delete loads the whole document, removes the Device element whose serialnumber
 * attribute matches, and saves it back. Nothing is changed when the file does not exist.
 */
using digiCentral.DataStore.XML.Properties;
using Valnenix.digiDevice.Files;
using System.IO;
using System.Xml;

namespace digiCentralXMLManager
{
    class FirmwareUpgrade
    {
        public string SerialNumber { get; set; }

        public string Filename { get; set; }

        public string Current { get; set; }

        public string Upgrade { get; set; }

        public void Delete()
        {
            // The folder is created even when there is nothing to delete.
            if (!Directory.Exists(ApplicationSettings.Default.FirmwareFolder))
                Directory.CreateDirectory(ApplicationSettings.Default.FirmwareFolder);

            string pathname = Path.Combine(ApplicationSettings.Default.FirmwareFolder, "Firmware.xml");
            if (File.Exists(pathname))
            {
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.Load(pathname);

                XmlNode root = xmlDocument.DocumentElement;

                XmlNode device = xmlDocument.SelectSingleNode(string.Format("//Device[@serialnumber='{0}']", SerialNumber));
                root.RemoveChild(device);

                xmlDocument.Save(pathname);
            }
        }

    }
}
