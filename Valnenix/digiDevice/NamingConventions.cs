/*
 * Supplies the fixed list of three fleet naming conventions as a read-only collection, numbered 0
 * to 2, with descriptions taken from the resource file. It implements IListSource, so data-binding
 * controls call GetList and receive a copy of the items. Code that uses a NamingConventions
 * variable in foreach gets the typed Enumerator, which walks the items by index through the
 * indexer.
 */
using System;
using System.Collections;
using System.ComponentModel;
using Valnenix.digiDevice.Properties;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// Represents a fleet naming convention.
    /// </summary>
    public class NamingConvention
    {
        /// <summary>
        /// Created only inside this assembly; Index and Description cannot change afterwards.
        /// </summary>
        internal NamingConvention(int index, string description)
        {
            Index = index;
            Description = description;
        }

        /// <summary>
        /// The naming convention index.
        /// </summary>
        public int Index { get; private set; }
        /// <summary>
        /// The description of the naming convention.
        /// </summary>
        public string Description { get; private set; }
    }

    /// <summary>
    /// Contains the collection of standard naming conventions from which the user may select.
    /// </summary>
    public class NamingConventions : ReadOnlyCollectionBase, IListSource
    {
        /// <summary>
        /// Creates a new instance of the NamingConventions class.
        /// </summary>
        public NamingConventions()
        {
            // Each entry's Index equals its position, so this[n].Index is n.
            InnerList.Add(new NamingConvention(0, Resources.NamingConvention0));
            InnerList.Add(new NamingConvention(1, Resources.NamingConvention1));
            InnerList.Add(new NamingConvention(2, Resources.NamingConvention2));
        }

        /// <summary>
        /// Gets the NamingConvention at the specified index.
        /// </summary>
        public NamingConvention this[int index]
        {
            get { return (NamingConvention)InnerList[index]; }
        }

        /// <summary>
        /// Gets an enumerator that iterates through the NamingConventions collection.
        /// </summary>
        /// <returns>A NamingConventions.Enumerator for the NamingConventions collection.</returns>
        public Enumerator GetEnumerator()
        {
            // Hides ReadOnlyCollectionBase.GetEnumerator rather than overriding it. A foreach on a
            // NamingConventions variable uses this typed Enumerator. Enumeration through
            // IEnumerable or the base type uses the base enumerator over InnerList.
            return new Enumerator(this);
        }

        /// <summary>
        /// Indicates if the NamingConventions collection contains other collections.
        /// </summary>
        public bool ContainsListCollection { get { return false; } }

        /// <summary>
        /// Returns a list of the items in the NamingConventions collection.
        /// </summary>
        public IList GetList()
        {
            // Returns a new ArrayList, so a bound control that adds or removes items does not
            // change this collection; the items themselves are shared.
            return new ArrayList(InnerList);
        }

        /// <summary>
        /// Provides the ability to iterate through the items in the NamingConventions collection.
        /// </summary>
        public class Enumerator : IEnumerator
        {
            NamingConvention current;
            NamingConventions collection;
            /// <summary>
            /// -1 means before the first item; Count means past the last.
            /// </summary>
            int index = -1;

            internal Enumerator(NamingConventions collection)
            {
                index = -1;
                this.collection = collection;
            }

            object IEnumerator.Current { get { return Current; } }

            /// <summary>
            /// Gets the current item.
            /// </summary>
            public NamingConvention Current
            {
                get
                {
                    // Throws before the first MoveNext and after MoveNext has returned false.
                    if (index == -1 || index >= collection.Count)
                        throw new IndexOutOfRangeException("Enumerator not started.");
                    else
                        return current;
                }
            }

            /// <summary>
            /// Moves the cursor to the next item.
            /// </summary>
            /// <returns>True if the enumeration should continue.</returns>
            public bool MoveNext()
            {
                // With three items, successive calls move index to 0, 1 and 2 and return true. The
                // fourth call sets index to 3 and returns false, and any further call keeps
                // returning false.
                if (index < collection.Count - 1)
                {
                    index++;
                    current = collection[index];
                    return true;
                }
                else
                {
                    index = collection.Count;
                    return false;
                }
            }

            /// <summary>
            /// Resets the enumeration target.
            /// </summary>
            public void Reset()
            {
                // Returns to the before-first state so that MoveNext starts again from item 0.
                index = -1;
                current = null;
            }
        }
    }
}
