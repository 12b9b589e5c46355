/*
 * Sorts list view items so those whose text starts with the ServiceName of a new
 * digiCentral.Service, or with ApplicationInfo.CompanyName, come before all others. Inside each
 * group, items follow String.Compare on their text. The non-generic overload passes two
 * ListViewItems on and throws ArgumentException for anything else.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using digiCentral;
using ObveRix.Utilities;

namespace digiCentralConfigurationManager {
	class ListViewItemAssemblyInfoComparer : IComparer<ListViewItem>, IComparer {
		#region IComparer<ListViewItem> Members

		public int Compare(ListViewItem x, ListViewItem y) {
			bool xIsMatch = x.Text.StartsWith(new digiCentral.Service().ServiceName) | x.Text.StartsWith(ApplicationInfo.CompanyName);
			bool yIsMatch = y.Text.StartsWith(new digiCentral.Service().ServiceName) | y.Text.StartsWith(ApplicationInfo.CompanyName);
			if (xIsMatch == yIsMatch)
				return String.Compare(x.Text, y.Text);
			if (xIsMatch)
				return -1;
			return 1;
		}

		#endregion

		#region IComparer Members

		public int Compare(object x, object y) {
			if (x is ListViewItem && y is ListViewItem)
				return Compare((ListViewItem)x, (ListViewItem)y);
			throw new ArgumentException();
		}

		#endregion
	}
}
