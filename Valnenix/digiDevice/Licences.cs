/*
 * Holds licence texts as raw bytes and gathers them in a list-backed collection. A Licence built
 * from device data keeps the byte array it was given. One built from a string stores the string's
 * UTF-8 encoding. ToString and ToBytes return the contents in either form. Licences can be created
 * only within this assembly and offers Add, Remove, Clear and enumeration over the stored
 * licences.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;
using ObveRix.Cryptography;
using Valnenix.System;
using Valnenix.Files;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// Contains information about a licence stored in the digiSmart Pro-G.
    /// </summary>
    public class Licence
    {
        private byte[] data;

        /// <summary>
        /// Keeps the caller's array itself rather than a copy, so later changes to that array show
        /// up in ToString and ToBytes.
        /// </summary>
        internal Licence(byte[] data)
        {
            this.data = data;
        }

        /// <summary>
        /// Create a new licence.
        /// </summary>
        /// <param name="contents">The new contents of the licence.</param>
        public Licence(string contents)
        {
            // Stores the UTF-8 bytes of contents; null contents make GetBytes throw
            // ArgumentNullException.
            data = Encoding.UTF8.GetBytes(contents);
        }

        /// <summary>
        /// Returns the licence contents.
        /// </summary>
        /// <returns>A <see cref="System.String"/> containing the licence contents.</returns>
        public override string ToString()
        {
            // Decodes the stored bytes as UTF-8; invalid sequences become replacement characters
            // instead of throwing.
            return Encoding.UTF8.GetString(data);
        }

        ///<summary>
        ///Returns the licence settings converted to a byte array.
        ///</summary>
        public byte[] ToBytes()
        {
            // Returns the stored array itself, so a caller who modifies it changes this licence.
            return data;
        }
    }

    /// <summary>
    /// Contains the collection of licences stored in the digiSmart Pro-G.
    /// </summary>
    public class Licences : IEnumerable<Licence>
    {
        /// <summary>
        /// Backing list: items are enumerated in the order they were added, and duplicates are
        /// allowed.
        /// </summary>
        List<Licence> list;

        internal Licences()
        {
            list = new List<Licence>();
        }

        /// <summary>
        /// Adds a licence to the collection.
        /// </summary>
        /// <param name="item">The item to be added to the collection.</param>
        public void Add(Licence item)
        {
            list.Add(item);
        }

        /// <summary>
        /// Removes all items from the collection.
        /// </summary>
        public void Clear()
        {
            list.Clear();
        }

        /// <summary>
        /// Removes a licence from the collection.
        /// </summary>
        /// <param name="item">The item to be removed from the collection.</param>
        public void Remove(Licence item)
        {
            // Licence does not override Equals, so only the same instance is removed; a licence
            // built from equal text is not matched.
            list.Remove(item);
        }

        /// <summary>
        /// Gets an enumerator that iterates through the Licences collection.
        /// </summary>
        /// <returns>An IEnumerator&lt;Licence&gt; for the Licences collection.</returns>
        public IEnumerator<Licence> GetEnumerator()
        {
            return list.GetEnumerator();
        }

        /// <summary>
        /// Gets an enumerator that iterates through the Licences collection.
        /// </summary>
        /// <returns>An IEnumerator for the Licences collection.</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return list.GetEnumerator();
        }
    }
}
