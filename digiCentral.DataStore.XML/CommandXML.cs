/*
 * Exchanges device commands through one XML file per serial number in the command folder. Open
 * scans the file for the first Command element with no reply and loads its id and hex-encoded
 * bytes into the base class. Response later writes the device's reply onto the element with that
 * same id. Open must therefore succeed on the same instance before Response is called, since
 * Response looks up base.ID.
 */
using System;
using System.IO;
using System.Xml;
using digiCentral.DataStore.XML.Properties;
using Valnenix.System;

namespace digiCentral.DataStore.XML
{
    public class CommandXML : CommandBase
    {
        public override bool Open(string serialNumber)
        {
            var commandFolder = ApplicationSettings.Default.CommandFolder;
            // Both methods create the command folder if it is missing, so a first call does not
            // fail on the directory.
            if (!Directory.Exists(commandFolder))
            {
                Directory.CreateDirectory(commandFolder);
            }

            var filename = GetCommandFilePath(commandFolder, serialNumber);
            if (File.Exists(filename))
            {
                using (var fileStream = new System.IO.FileStream(filename, System.IO.FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    var settings = new XmlReaderSettings();
                    settings.IgnoreWhitespace = true;
                    var reader = XmlReader.Create(fileStream, settings);
                    // Elements are read in document order, so earlier pending commands are served
                    // first. An element whose reply attribute is empty also counts as pending.
                    while (reader.Read())
                    {
                        if (reader.IsStartElement("Command"))
                        {
                            if (string.IsNullOrEmpty(reader.GetAttribute("reply")))
                            {
                                // Convert.ToInt32 gives 0 for a missing id attribute and throws
                                // for non-numeric text.
                                base.ID = Convert.ToInt32(reader.GetAttribute("id"));
                                base.Command = ByteArray.FromHexString(reader.GetAttribute("command"));
                                return true;
                            }
                        }
                    }
                    fileStream.Close();
                }
            }
            // No file, or every command already answered, means there is nothing to send.
            return false;
        }

        public override void Response(string serialNumber, byte[] response)
        {
            var commandFolder = ApplicationSettings.Default.CommandFolder;
            if (!Directory.Exists(commandFolder))
            {
                Directory.CreateDirectory(commandFolder);
            }

            var filename = GetCommandFilePath(commandFolder, serialNumber);
            if (File.Exists(filename))
            {
                var xmlDocument = new XmlDocument();
                xmlDocument.Load(filename);
                var xmlNode = xmlDocument.SelectSingleNode(String.Format("//Command[@id='{0}']", base.ID));
                // Throws if the command is missing; a command without a reply attribute, which Open
                // also selects, gets one.
                ((XmlElement)xmlNode).SetAttribute("reply", ByteArray.ToHexString(response));
                xmlDocument.Save(filename);
            }
        }

        private static string GetCommandFilePath(string folder, string serialNumber)
        {
            var fileName = serialNumber + ".xml";
            // A serial number with a directory part changes the name. For example, '..\x.xml'
            // gives 'x.xml' from GetFileName, the two differ, and the serial number is rejected.
            if (fileName != Path.GetFileName(fileName))
                throw new ArgumentException("Serial number must not contain a path.", nameof(serialNumber));
            return Path.Combine(folder, fileName);
        }
    }
}
