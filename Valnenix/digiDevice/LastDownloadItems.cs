/*
 * Keeps last download times per registration. The public Add reports through the add delegate and
 * then replaces any entry with the same registration, while the internal Add only appends. Clear
 * runs the clear delegate and swaps in a new list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Valnenix.System;

namespace Valnenix.digiDevice {

	public class LastDownloadItems : IEnumerable<LastDownloadItem> {

		private LastDownloadItemsAdd listAdd;
		private LastDownloadItemsClear listClear;
		private List<LastDownloadItem> list;

		internal LastDownloadItems(LastDownloadItemsAdd add, LastDownloadItemsClear clear) {
			listAdd = add;
			listClear = clear;
			list = new List<LastDownloadItem>();
		}

		public void Add(String registration, TimeReal lastDownload) {
			// A new registration gets the current count as its ID; an existing one keeps its ID
			// but moves to the end.
			int Index = list.Count;
			listAdd(registration, lastDownload);
			foreach (LastDownloadItem item in list) {
				if (item.Registration == registration) {
					Index = item.ID;
					list.Remove(item);
					break;
				}
			}
			Add(new LastDownloadItem(Index, registration, lastDownload));
		}

		internal void Add(LastDownloadItem item) { list.Add(item); }

		public void Clear() {
			listClear();
			list = new List<LastDownloadItem>();
		}

		#region Enumerator

		public IEnumerator<LastDownloadItem> GetEnumerator() { return list.GetEnumerator(); }

		IEnumerator IEnumerable.GetEnumerator() { return list.GetEnumerator(); }

		public LastDownloadItem this[int index] {
			get { return list[index]; }
		}

		#endregion

	}

}
