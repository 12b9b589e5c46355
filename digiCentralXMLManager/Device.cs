/*
 * Devices are stored one per XML file, named after the serial number. A shared serializer drops
 * three inherited DeviceBase properties from what Save writes. Devices reads every *.xml file in
 * the devices folder when it is constructed and builds a sorted list of the distinct group names
 * found.
 */
using digiCentral.DataStore.XML;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace digiCentralXMLManager
{
    public class Device : DeviceXML
    {
        // Fields
        private static XmlAttributes attributes;
        /// <summary>
        /// Marks CardUploadInterval, ClockingEnabled and ClockingAdjust on DeviceBase as ignored
        /// for this serializer only, so files written by Save leave them out.
        /// </summary>
        private static XmlAttributeOverrides overrides;
        private static XmlSerializer serializer;

        // Constructors
        static Device()
        {
            attributes = new XmlAttributes()
            {
                XmlIgnore = true
            };

            overrides = new XmlAttributeOverrides();
            overrides.Add(typeof(digiCentral.DataStore.DeviceBase), "CardUploadInterval", attributes);
            overrides.Add(typeof(digiCentral.DataStore.DeviceBase), "ClockingEnabled", attributes);
            overrides.Add(typeof(digiCentral.DataStore.DeviceBase), "ClockingAdjust", attributes);

            // Built once in the static constructor; an XmlSerializer created with overrides is not
            // cached by the framework, and each new one generates a fresh serialization assembly.
            serializer = new XmlSerializer(typeof(Device), overrides);
        }

        // Properties
        [XmlIgnore]
        public string Filename { get; set; }

        // Methods
        public void Delete()
        {
            File.Delete(Filename);
        }

        public override void Save()
        {
            // The setting is read on every save, so a changed folder takes effect for the next
            // save.
            string folder = digiCentral.DataStore.XML.Properties.ApplicationSettings.Default.DevicesFolder;

            // create folder
            if (!Directory.Exists(folder))
                Directory.CreateDirectory(folder);

            // write file
            using (StreamWriter writer = new StreamWriter(Path.Combine(folder, this.SerialNumber + ".xml"), false))
            {
                // The target path comes from SerialNumber rather than Filename, and the writer
                // opens with append false, so an existing file for the same serial is overwritten.
                serializer.Serialize(writer, this);
                writer.Close();
            }
        }
    }

    class Devices : ExtendedBindingList<Device>
    {
        public Devices()
        {
            // create folder
            if (!Directory.Exists(digiCentral.DataStore.XML.Properties.ApplicationSettings.Default.DevicesFolder))
                Directory.CreateDirectory(digiCentral.DataStore.XML.Properties.ApplicationSettings.Default.DevicesFolder);

            this.GroupNames = new List<string>();

            // read XML files
            string search = "*.xml";
            foreach (string filename in Directory.GetFiles(digiCentral.DataStore.XML.Properties.ApplicationSettings.Default.DevicesFolder, search))
            {
                try
                {
                    Device item;
                    // Files that fail to deserialize are skipped; exceptions are shown and loading
                    // continues.
                    if (ObveRix.Utilities.SerializerHelper.TryDeserialize(filename, out item))
                    {
                        // Each group name is added once; a null GroupName is added once as well
                        // and sorts first.
                        if (!this.GroupNames.Contains(item.GroupName))
                            this.GroupNames.Add(item.GroupName);
                        item.Filename = filename;
                        this.Add(item);
                    }
                }
                catch (Exception e)
                {
                    ObveRix.Utilities.ExceptionHelper.ShowException(e);
                }
            }

            // Sorted once, after all files are read; names added to GroupNames later are not
            // re-sorted.
            this.GroupNames.Sort();
        }

        public List<string> GroupNames { get; set; }
    }
}
