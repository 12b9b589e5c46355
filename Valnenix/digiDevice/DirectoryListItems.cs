using System;
using System.Collections;
using System.Collections.Generic;

namespace Valnenix.digiDevice
{
    /// <summary>
    /// The directory of a device's file store, read through the delegate given at construction
    /// and read again by Refresh.
    /// </summary>
    public class DirectoryListItems : IEnumerable<DirectoryListItem>
    {
        private DirectoryListItemsRefresh refresh;
        private List<DirectoryListItem> list;
        private int requiresArchiving;

        internal DirectoryListItems(DirectoryListItemsRefresh refresh)
        {
            this.refresh = refresh;
            this.Refresh();
        }

        public void Refresh()
        {
            this.list = this.refresh(out this.requiresArchiving);
        }

        /// <summary>
        /// True when the device holds card or vehicle unit files not yet archived.
        /// </summary>
        public bool IsArchiveRequired
        {
            get { return this.requiresArchiving > 0; }
        }

        public int Count
        {
            get { return this.list.Count; }
        }

        public DirectoryListItem this[int index]
        {
            get { return this.list[index]; }
        }

        public IEnumerator<DirectoryListItem> GetEnumerator()
        {
            return this.list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.list.GetEnumerator();
        }
    }
}
