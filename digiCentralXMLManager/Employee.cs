/*
 * Adds the source file path to an employee record so the record can delete its own file.
 */
using digiCentral.DataStore.XML;
using ObveRix.Utilities;
using System.IO;
using System.Xml.Serialization;

namespace digiCentralXMLManager
{
    public class Employee : EmployeeXML
    {
        [XmlIgnore]
        public string Filename { get; set; }

        public void Delete()
        {
            File.Delete(Filename);
        }

    }
}
