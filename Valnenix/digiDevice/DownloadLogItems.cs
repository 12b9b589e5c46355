/*
 * Holds download log entries. Clear runs the supplied delegate first and then swaps in a new list,
 * while Add only changes the local list.
 */
using System.Collections;
using System.Collections.Generic;

namespace Valnenix.digiDevice {
	public class DownloadLogItems : IEnumerable<DownloadLogItem> {

		private DownloadLogItemsClear listClear;
		private List<DownloadLogItem> list;

		internal DownloadLogItems(DownloadLogItemsClear clear) {
			listClear = clear;
			list = new List<DownloadLogItem>();
		}

		public void Add(DownloadLogItem item) { list.Add(item); }

		public void Clear() {
			// Replacing the list rather than clearing it leaves earlier enumerators on the old
			// list.
			listClear();
			list = new List<DownloadLogItem>();
		}

		#region Enumerator

		public IEnumerator<DownloadLogItem> GetEnumerator() { return list.GetEnumerator(); }

		IEnumerator IEnumerable.GetEnumerator() { return list.GetEnumerator(); }

		public DownloadLogItem this[int index] {
			get { return list[index]; }
		}

		#endregion

	}
}
