/*
 * Supplies the fixed list of four fleet time zones as a read-only collection, indexed 0 to 3, with
 * descriptions taken from the resource file. It also works as a data-binding source through
 * IListSource. Inside this namespace, TimeZone means the class declared here rather than
 * System.TimeZone. Binding gets a copy of the items, and foreach on a TimeZones variable uses a
 * typed, index-based enumerator.
 */
using System;
using System.Collections;
using System.ComponentModel;
using Valnenix.digiDevice.Properties;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// Represents a fleet time zone.
    /// </summary>
    public class TimeZone
    {
        /// <summary>
        /// Index and Description have public setters, so a caller can change an item even though
        /// the collection is read-only. Each TimeZones instance builds its own items, so such a
        /// change stays within that instance.
        /// </summary>
        internal TimeZone(byte index, string description)
        {
            Index = index;
            Description = description;
        }

        /// <summary>
        /// The time zone index code.
        /// </summary>
        public byte Index { get; set; }
        /// <summary>
        /// The description of the time zone.
        /// </summary>
        public string Description { get; set; }
    }

    /// <summary>
    /// Contains the collection of standard time zones from which the user may select.
    /// </summary>
    public class TimeZones : ReadOnlyCollectionBase, IListSource
    {
        /// <summary>
        /// Creates a new instance of the TimeZones class.
        /// </summary>
        public TimeZones()
        {
            // Each entry's Index matches its position, 0 to 3, and fits the byte type of Index.
            InnerList.Add(new TimeZone(0, Resources.TimeZone0));
            InnerList.Add(new TimeZone(1, Resources.TimeZone1));
            InnerList.Add(new TimeZone(2, Resources.TimeZone2));
            InnerList.Add(new TimeZone(3, Resources.TimeZone3));
        }

        /// <summary>
        /// Gets the TimeZone at the specified index.
        /// </summary>
        public TimeZone this[int index]
        {
            get { return (TimeZone)InnerList[index]; }
        }

        /// <summary>
        /// Gets an enumerator that iterates through the TimeZones collection.
        /// </summary>
        /// <returns>A TimeZones.Enumerator for the TimeZones collection.</returns>
        public Enumerator GetEnumerator()
        {
            // Hides the base GetEnumerator: only foreach on a TimeZones variable uses this
            // Enumerator, while IEnumerable callers get the base one.
            return new Enumerator(this);
        }

        /// <summary>
        /// Indicates if the TimeZones collection contains other collections.
        /// </summary>
        public bool ContainsListCollection { get { return false; } }

        /// <summary>
        /// Returns a list of the items in the TimeZones collection.
        /// </summary>
        public IList GetList()
        {
            // Returns a new ArrayList on each call. List edits by a bound control do not reach
            // InnerList, but edits to the shared TimeZone objects do.
            return new ArrayList(InnerList);
        }

        /// <summary>
        /// Provides the ability to iterate through the items in the TimeZones collection.
        /// </summary>
        public class Enumerator : IEnumerator
        {
            TimeZone current;
            TimeZones collection;
            int index = -1;

            internal Enumerator(TimeZones collection)
            {
                index = -1;
                this.collection = collection;
            }

            object IEnumerator.Current { get { return Current; } }

            /// <summary>
            /// Gets the current item.
            /// </summary>
            public TimeZone Current
            {
                get
                {
                    // Throws before the first MoveNext and once MoveNext has returned false.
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
                // Advances while another item remains; at the end, index is pinned to Count, so
                // Current throws and later calls return false.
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
                // Back to the before-first state, so enumeration restarts at item 0.
                index = -1;
                current = null;
            }
        }
    }
}
