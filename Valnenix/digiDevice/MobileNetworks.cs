/*
 * Holds mobile network entries beside a configuration buffer whose bytes 0 and 1 hold the selected
 * and last used network. Setting either writes that byte and passes the whole buffer to the set
 * delegate at once. List changes stay local, and the list starts empty.
 */
using System.Collections;
using System.Collections.Generic;

namespace Valnenix.digiDevice {

	public class MobileNetworks : IEnumerable<MobileNetwork> {

		private SetConfiguration setConfig;
		private byte[] data;
		private List<MobileNetwork> list;

		internal MobileNetworks(byte[] data, SetConfiguration setConfig) {
			this.setConfig = setConfig;
			this.data = data;
			list = new List<MobileNetwork>();
		}

		public void Add(MobileNetwork item) { list.Add(item); }

		public void Clear() { list.Clear(); }

		public void Remove(MobileNetwork item) { list.Remove(item); }

		#region Enumerator

		public IEnumerator<MobileNetwork> GetEnumerator() { return list.GetEnumerator(); }

		IEnumerator IEnumerable.GetEnumerator() { return list.GetEnumerator(); }

		#endregion

		public byte SelectedNetwork {
			set { data[0] = value; setConfig(data); }
			get { return data[0]; }
		}

		public byte LastUsedNetwork {
			set { data[1] = value; setConfig(data); }
			get { return data[1]; }
		}
		
	}

}
