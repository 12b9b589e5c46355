using System;
using System.Collections;
using System.ComponentModel;
using digiCentralConfigurationManager.Properties;

namespace digiCentralConfigurationManager
{
	/// <summary>
	/// Represents an inactivity timeout the user may select.
	/// </summary>
	public class InactivityTimeout
	{
		internal InactivityTimeout(int timeout, string description)
		{
			Timeout = timeout;
			Description = description;
		}

		/// <summary>
		/// The timeout in seconds.
		/// </summary>
		public int Timeout { get; private set; }
		/// <summary>
		/// The description of the timeout.
		/// </summary>
		public string Description { get; private set; }
	}

	/// <summary>
	/// Contains the collection of inactivity timeouts from which the user may select.
	/// </summary>
	public class InactivityTimeouts : ReadOnlyCollectionBase, IListSource
	{
		/// <summary>
		/// Creates a new instance of the InactivityTimeouts class.
		/// </summary>
		public InactivityTimeouts()
		{
			InnerList.Add(new InactivityTimeout(60, Resources.ConnectionTimeout60));
			InnerList.Add(new InactivityTimeout(120, Resources.ConnectionTimeout120));
			InnerList.Add(new InactivityTimeout(300, Resources.ConnectionTimeout300));
			InnerList.Add(new InactivityTimeout(600, Resources.ConnectionTimeout600));
			InnerList.Add(new InactivityTimeout(900, Resources.ConnectionTimeout900));
			InnerList.Add(new InactivityTimeout(1800, Resources.ConnectionTimeout1800));
		}

		/// <summary>
		/// Gets the InactivityTimeout at the specified index.
		/// </summary>
		public InactivityTimeout this[int index]
		{
			get { return (InactivityTimeout)InnerList[index]; }
		}

		/// <summary>
		/// Indicates if the InactivityTimeouts collection contains other collections.
		/// </summary>
		public bool ContainsListCollection { get { return false; } }

		/// <summary>
		/// Returns a list of the items in the InactivityTimeouts collection.
		/// </summary>
		public IList GetList()
		{
			return new ArrayList(InnerList);
		}
	}
}
