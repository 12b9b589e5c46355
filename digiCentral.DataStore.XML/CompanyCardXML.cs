/*
 * Keeps each company card's state as an XML file named after its key, serialized from this
 * object's public properties. Each handler with a body first calls Open, which loads and refreshes
 * the stored record, or builds an unauthorised blank one for an unknown key. The handler then
 * updates fields and calls Save only when the card is authorised. Busy and Failure record nothing.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using digiCentral.DataStore.XML.Properties;
using ObveRix.Utilities;
using Valnenix.System;

namespace digiCentral.DataStore.XML
{
    [XmlRoot("CompanyCard")]
    public class CompanyCardXML : CompanyCardBase
    {
        public string ErrorMessage { get; set; }
        public string HostInfo { get; set; }

        public string CardNumber { get; set; }
        public DateTime CardExpiryDate { get; set; }

        public string CompanyName { get; set; }
        public override void Open(string ID, string key, string hostInfo)
        {
            CompanyCardXML result;
            var companyCardFolder = ApplicationSettings.Default.CompanyCardFolder;
            var filename = GetCompanyCardFilePath(companyCardFolder, key);
            // On a failed read the helper deletes the file, so a corrupt record ends up in the
            // blank branch below.
            if (SerializerHelper.TryDeserialize(filename, out result))
            {
                Key = result.Key;
                Description = result.Description;
                CardNumber = result.CardNumber;
                CardExpiryDate = result.CardExpiryDate;
                CompanyName = result.CompanyName;
                FirstUse = result.FirstUse;
                // Loading an existing record also stamps LastAccessed and saves at once, whether
                // or not the card is authorised.
                LastAccessed = DateTime.UtcNow;
                Authorised = result.Authorised;
                // A null hostInfo, as passed by Available and Identification, keeps the stored
                // value.
                HostInfo = hostInfo ?? result.HostInfo;
                ErrorMessage = result.ErrorMessage;
                Save();
            }
            else
            {
                // For an unknown key the blank record stays in memory only. With Authorised false,
                // none of the handlers saves it, so no file is created.
                base.Key = key;
                Description = "";
                CardNumber = "";
                CardExpiryDate = TimeReal.MinValue;
                CompanyName = "";
                FirstUse = DateTime.UtcNow;
                LastAccessed = DateTime.UtcNow;
                Authorised = false;
            }
        }

        public override void Available(string ID, string key)
        {
            Open(ID, key, null);
            if (Authorised)
            {
                // An available authorised card has its last error cleared.
                ErrorMessage = "";
                Save();
            }
        }

        public override void Busy(string ID, string key, string serialNumber, string registration)
        {
        }

        public override void Error(string ID, string key, string error, string hostInfo)
        {
            Open(ID, key, hostInfo);
            if (Authorised)
            {
                HostInfo = hostInfo;
                ErrorMessage = error;
                Save();
            }
        }

        public override void Failure(string ID, string key, byte[] errorCode, byte[] stage, string serialNumber, string registration)
        {
        }

        public override void Identification(string ID, string key, string cardNumber, DateTime cardExpiryDate, string companyName)
        {
            Open(ID, key, null);
            if (Authorised)
            {
                CardNumber = cardNumber;
                CardExpiryDate = cardExpiryDate;
                CompanyName = companyName;
                Save();
            }
        }

        public void Save()
        {
            var companyCardFolder = ApplicationSettings.Default.CompanyCardFolder;
            // GetType gives the runtime type, so a derived class would be serialized with its own
            // properties.
            XmlSerializer xmlSerializer = new XmlSerializer(GetType());
            if (!Directory.Exists(companyCardFolder))
            {
                Directory.CreateDirectory(companyCardFolder);
            }

            // With append set to false, the whole file is truncated and rewritten each time.
            using (StreamWriter streamWriter = new StreamWriter(GetCompanyCardFilePath(companyCardFolder, Key), false))
            {
                xmlSerializer.Serialize(streamWriter, this);
                streamWriter.Close();
            }
        }

        private static string GetCompanyCardFilePath(string folder, string key)
        {
            var fileName = key + ".xml";
            // For example, key 'a\b' gives 'b.xml' from GetFileName, which differs from 'a\b.xml',
            // so the key is rejected.
            if (fileName != Path.GetFileName(fileName))
                throw new ArgumentException("Key must not contain a path.", nameof(key));
            return Path.Combine(folder, fileName);
        }
    }
}
