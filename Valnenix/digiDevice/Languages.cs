/*
 * Language and Languages hold a list of device languages by index and native name; the list can be
 * sorted by name and is read-only outside the assembly. CardReaderLanguages is built from
 * zero-separated ASCII names, where the first entry is the language in use. Setting
 * CurrentLanguage sends the new name back through the SetConfiguration delegate as a
 * zero-terminated IA5 string. Both collections implement IListSource and hand data-bound controls
 * an ArrayList copy. Each has a typed enumerator that reads the live list by index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Text;

namespace Valnenix.digiDevice
{
    public class Language
    {
        internal Language(byte index, string nativeName)
        {
            Index = index;
            NativeName = nativeName;
        }

        public byte Index
        {
            get;
            private set;
        }

        public string NativeName
        {
            get;
            private set;
        }
    }

    public class Languages : ReadOnlyCollectionBase, IListSource
    {
        internal Languages()
        {
        }

        internal void Add(Language language)
        {
            InnerList.Add(language);
        }

        /// <summary>
        /// Orders entries by NativeName using string.Compare, which follows the current culture's
        /// rules; a null name sorts before any other.
        /// </summary>
        internal void Sort()
        {
            InnerList.Sort(new Comparer());
        }

        public Language this[int index]
        {
            get
            {
                return (Language)InnerList[index];
            }
        }

        public Enumerator GetEnumerator()
        {
            return new Enumerator(this);
        }

        public bool ContainsListCollection
        {
            get
            {
                return false;
            }
        }

        #region IListSource Members

        /// <summary>
        /// Builds a new ArrayList on each call, so later Add or Sort calls do not show up in a list
        /// a control already holds.
        /// </summary>
        public IList GetList()
        {
            return new ArrayList(InnerList);
        }

        #endregion

        class Comparer : IComparer
        {
            public int Compare(object x, object y)
            {
                return string.Compare((x as Language).NativeName, (y as Language).NativeName);
            }
        }

        public class Enumerator : IEnumerator
        {
            private int index = -1;
            private Language current;
            private Languages collection;

            internal Enumerator(Languages collection)
            {
                index = -1;
                this.collection = collection;
            }

            object IEnumerator.Current
            {
                get
                {
                    return Current;
                }
            }

            public Language Current
            {
                get
                {
                    // Kein aktuelles Element vorhanden, da MoveNext noch nicht aufgerufen oder die Enumeration abgeschlossen wurde.
                    if (index == -1 || index >= collection.Count)
                        throw (new IndexOutOfRangeException("Enumerator not started."));
                    return current;
                }
            }

            /// <summary>
            /// Count is read on every call, so items added during enumeration are included. Past
            /// the end the index is parked at Count, which makes Current throw.
            /// </summary>
            public bool MoveNext()
            {
                if (index < collection.Count - 1)
                {
                    index++;
                    current = collection[index];
                    return true;
                }
                index = collection.Count;
                return false;
            }

            public void Reset()
            {
                index = -1;
                current = null;
            }
        }
    }

    public class CardReaderLanguage
    {
        internal CardReaderLanguage(string name)
        {
            Name = name;
        }

        public string Name
        {
            get;
            private set;
        }

        /// <summary>
        /// Builds a new CultureInfo from Name on every call; a name the runtime does not know
        /// throws CultureNotFoundException.
        /// </summary>
        public string NativeName
        {
            get
            {
                return new CultureInfo(Name).NativeName;
            }
        }

        public string EnglishName
        {
            get
            {
                return new CultureInfo(Name).EnglishName;
            }
        }

        /// <summary>
        /// For example, Name "de" gives the IA5 bytes of "de" followed by a single 0.
        /// </summary>
        public byte[] ToBytes()
        {
            Valnenix.System.ByteArray data = new Valnenix.System.ByteArray(Valnenix.System.ByteArray.FromIA5String(Name));
            data.Append(new byte[] { 0 });  // Zero-terminated
            return data.ToBytes();
        }
    }

    public class CardReaderLanguages : ReadOnlyCollectionBase, IListSource
    {
        private SetConfiguration setConfig;
        CardReaderLanguage currentLanguage;

        /// <summary>
        /// Splitting on the zero char with RemoveEmptyEntries drops separators and padding. For
        /// example, "de\0en\0fr\0\0" gives current "de" and the list en, fr. The current language
        /// is in the list only when it is the only entry. Data with no name at all makes
        /// languages[0] throw.
        /// </summary>
        internal CardReaderLanguages(byte[] data, SetConfiguration setConfig)
        {
            this.setConfig = setConfig;
            string[] languages = Encoding.ASCII.GetString(data).Split(new char[1], StringSplitOptions.RemoveEmptyEntries);
            currentLanguage = new CardReaderLanguage(languages[0]);
            for (int i = 1; i < languages.Length; i++)
            {
               InnerList.Add(new CardReaderLanguage(languages[i]));
            }
            if (InnerList.Count == 0)
            {
                InnerList.Add(CurrentLanguage);
            }
        }

        /// <summary>
        /// The setter stores the value before sending it, so the field holds the new language even
        /// if setConfig throws.
        /// </summary>
        public CardReaderLanguage CurrentLanguage
        { 
            get { return currentLanguage; }
            set
            {
                currentLanguage = value;
                setConfig(value.ToBytes());
            }
        }

        public CardReaderLanguage this[int index]
        {
            get
            {
                return (CardReaderLanguage)InnerList[index];
            }
        }

        public Enumerator GetEnumerator()
        {
            return new Enumerator(this);
        }

        public bool ContainsListCollection
        {
            get
            {
                return false;
            }
        }

        #region IListSource Members

        public IList GetList()
        {
            return new ArrayList(InnerList);
        }

        #endregion

        /// <summary>
        /// Works the same way as Languages.Enumerator: it indexes the live list and rereads Count
        /// on every MoveNext.
        /// </summary>
        public class Enumerator : IEnumerator
        {
            private int index = -1;
            private CardReaderLanguage current;
            private CardReaderLanguages collection;

            internal Enumerator(CardReaderLanguages collection)
            {
                index = -1;
                this.collection = collection;
            }

            object IEnumerator.Current
            {
                get
                {
                    return Current;
                }
            }

            public CardReaderLanguage Current
            {
                get
                {
                    // Kein aktuelles Element vorhanden, da MoveNext noch nicht aufgerufen oder die Enumeration abgeschlossen wurde.
                    if (index == -1 || index >= collection.Count)
                        throw (new IndexOutOfRangeException("Enumerator not started."));
                    return current;
                }
            }

            public bool MoveNext()
            {
                if (index < collection.Count - 1)
                {
                    index++;
                    current = collection[index];
                    return true;
                }
                index = collection.Count;
                return false;
            }

            public void Reset()
            {
                index = -1;
                current = null;
            }
        }
    }
}
