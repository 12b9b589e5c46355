/*
 * Company cards are stored one per XML file. Each card's numeric ID is derived from its Key
 * through Numeric.Decrypt, and its file path is kept for deletion. CompanyCards loads every *.xml
 * file in the card folder when it is constructed and tracks the largest ID seen, so CreateKey can
 * issue the next key.
 */
using digiCentral.DataStore.XML;
using digiCentral.DataStore.XML.Properties;
using ObveRix.Cryptography;
using ObveRix.Utilities;
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace digiCentralXMLManager
{
    public class CompanyCard : CompanyCardXML
    {
        internal int ID
        {
            // Computed on every read from Key, not stored, so changing Key changes ID.
            get { return Numeric.Decrypt(this.Key); }
        }

        // Properties
        [XmlIgnore]
        public string DisplayText
        {
            get
            {
                // Falls back to Key when Description is null or empty.
                if (!string.IsNullOrEmpty(Description))
                    return Description;
                else
                    return Key;
            }
        }

        [XmlIgnore]
        public string Filename { get; set; }

        // Methods
        public void Delete()
        {
            File.Delete(Filename);
        }
    }

    class CompanyCards : ExtendedBindingList<CompanyCard>
    {
        /// <summary>
        /// Largest ID among the loaded cards; it stays 0 for an empty folder, so the first key
        /// created encodes 1.
        /// </summary>
        private int maxID;

        public CompanyCards()
        {
            // create folder
            if (!Directory.Exists(digiCentral.DataStore.XML.Properties.ApplicationSettings.Default.CompanyCardFolder))
                Directory.CreateDirectory(digiCentral.DataStore.XML.Properties.ApplicationSettings.Default.CompanyCardFolder);

            // read XML files
            string search = "*.xml";
            foreach (string filename in Directory.GetFiles(digiCentral.DataStore.XML.Properties.ApplicationSettings.Default.CompanyCardFolder, search))
            {
                try
                {
                    CompanyCard card;
                    // Files that fail to deserialize are skipped without a message; exceptions are
                    // shown and loading continues with the next file.
                    if (SerializerHelper.TryDeserialize(filename, out card))
                    {
                        this.maxID = Math.Max(this.maxID, card.ID);
                        card.Filename = filename;
                        this.Add(card);
                    }
                }
                catch (Exception e)
                {
                    ExceptionHelper.ShowException(e);
                }
            }
        }

        public string CreateKey()
        {
            // Incremented before encoding, so each call returns a new key for this list. For
            // example, with a highest loaded ID of 7, the next key encodes 8.
            this.maxID++;
            return Numeric.Encrypt(this.maxID);
        }
    }
}
