/*
 * Maintains the pending firmware upgrades kept in Firmware.xml: a root element holding Device
 * elements, each with serialnumber and path attributes. The constructor streams that file and
 * fills each entry with two versions. The installed version comes from the known devices, and the
 * offered version from the firmware file on disk. Add validates a firmware file for a serial
 * number before recording it. It updates an existing entry, appends a new one, or writes a fresh
 * file when none exists. Add changes only the file, not this list.
 */
using digiCentral.DataStore;
using digiCentral.DataStore.XML.Properties;
using ObveRix.Utilities;
using Valnenix.digiDevice.Files;
using System;
using System.IO;
using System.Xml;

namespace digiCentralXMLManager
{
    class FirmwareUpgrades : ExtendedBindingList<FirmwareUpgrade>
    {
        public FirmwareUpgrades()
        {
            // Loaded once up front so every Device entry can look up its installed firmware by
            // serial number.
            Devices devices = new Devices();

            if (!Directory.Exists(ApplicationSettings.Default.FirmwareFolder))
                Directory.CreateDirectory(ApplicationSettings.Default.FirmwareFolder);

            string pathname = Path.Combine(ApplicationSettings.Default.FirmwareFolder, "Firmware.xml");
            if (File.Exists(pathname))
            {
                using (FileStream input = new FileStream(pathname, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    XmlReaderSettings settings = new XmlReaderSettings();
                    settings.IgnoreWhitespace = true;

                    XmlReader reader = XmlReader.Create(input, settings);
                    while (reader.Read())
                    {
                        // Only Device start elements become entries; the root element is read past
                        // without adding anything.
                        if (reader.IsStartElement("Device"))
                        {
                            FirmwareUpgrade device = new FirmwareUpgrade();
                            device.SerialNumber = reader.GetAttribute("serialnumber");
                            device.Filename = reader.GetAttribute("path");

                            // A serial number with no known device leaves Current null, but the
                            // entry is still added.
                            int index = devices.IndexOf("SerialNumber", device.SerialNumber);
                            if (index >= 0)
                            {
                                Device d = devices[index];
                                // Current is the version and language joined by one space, e.g.
                                // version 2.10 with language EN gives "2.10 EN".
                                device.Current = d.FirmwareVersion + " " + d.FirmwareLanguage;
                            }

                            // Upgrade stays null when the referenced file no longer exists or is
                            // not an upgrade firmware file, so such entries still appear in the
                            // list.
                            if (File.Exists(device.Filename))
                            {
                                DeviceFile file = new DeviceFile(device.Filename);
                                if (file.Type == Types.UpgradeFirmware)
                                {
                                    Firmware firmware = file.Firmware;
                                    device.Upgrade = firmware.FirmwareVersion + " " + firmware.Language;
                                }
                            }

                            Add(device);
                        }
                    }
                    input.Close();
                }
            }
        }

        /// <summary>
        /// Validation runs before any disk access, so a rejected file leaves Firmware.xml
        /// untouched; each rejection throws FirmwareFileException with a message from the
        /// resources.
        /// </summary>
        public void Add(string serialNumber, string path)
        {
            DeviceFile file = new DeviceFile(path);
            if (file.Type == Types.UpgradeFirmware)
            {
                Firmware firmware = file.Firmware;
                if (!firmware.IsChecksumCorrect())
                    throw new FirmwareFileException(digiCentralXMLManager.Properties.Resources.FirmwareFileNotRecognised);

                // A file whose checksum is correct can still be refused if its firmware does not
                // allow an upgrade for this serial number.
                if (!firmware.IsUpgradeAllowed(serialNumber))
                    throw new FirmwareFileException(digiCentralXMLManager.Properties.Resources.FirmwareFileDeviceMismatch);
            }
            else
                throw new FirmwareFileException(digiCentralXMLManager.Properties.Resources.FirmwareFileNotRecognised);

            if (!Directory.Exists(ApplicationSettings.Default.FirmwareFolder))
                Directory.CreateDirectory(ApplicationSettings.Default.FirmwareFolder);

            string pathname = Path.Combine(ApplicationSettings.Default.FirmwareFolder, "Firmware.xml");
            if (File.Exists(pathname))
            {
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.Load(pathname);

                XmlNode root = xmlDocument.DocumentElement;

                // Re-adding a serial number that is already listed replaces only the path
                // attribute of its element, so the serial number keeps a single entry.
                XmlNode device = xmlDocument.SelectSingleNode(string.Format("//Device[@serialnumber='{0}']", serialNumber));
                if (device != null)
                    device.Attributes["path"].Value = path;
                else
                {
                    // New entries are appended at the end of the root element, after any existing
                    // ones.
                    device = xmlDocument.CreateElement("Device");

                    XmlAttribute xmlIdAttribute = xmlDocument.CreateAttribute("serialnumber");
                    xmlIdAttribute.Value = serialNumber;
                    device.Attributes.Append(xmlIdAttribute);

                    xmlIdAttribute = xmlDocument.CreateAttribute("path");
                    xmlIdAttribute.Value = path;
                    device.Attributes.Append(xmlIdAttribute);

                    root.AppendChild(device);
                }

                xmlDocument.Save(pathname);
            }
            else
            {
                // With no file yet, a new document is written holding a Firmware root with just
                // this one Device entry, in the layout the constructor reads back.
                using (FileStream output = new FileStream(pathname, FileMode.Create, FileAccess.Write, FileShare.Read))
                {
                    XmlWriterSettings settings = new XmlWriterSettings();
                    settings.Indent = true;

                    XmlWriter writer = XmlWriter.Create(output, settings);

                    writer.WriteStartDocument();
                    writer.WriteStartElement("Firmware");

                    writer.WriteStartElement("Device");

                    writer.WriteStartAttribute("serialnumber");
                    writer.WriteValue(serialNumber);
                    writer.WriteEndAttribute();

                    writer.WriteStartAttribute("path");
                    writer.WriteValue(path);
                    writer.WriteEndAttribute();

                    writer.WriteEndElement();

                    writer.WriteEndElement();

                    writer.Close();
                }
            }
        }
    }
}
