using System;
using System.Collections;
using System.ComponentModel;
using digiCentralConfigurationManager.Properties;

namespace digiCentralConfigurationManager
{
	/// <summary>
	/// Represents a number of hours per event log the user may select.
	/// </summary>
	public class LogHour
	{
		internal LogHour(int duration, string description)
		{
			Duration = duration;
			Description = description;
		}

		/// <summary>
		/// The hours one log file covers.
		/// </summary>
		public int Duration { get; private set; }
		/// <summary>
		/// The description of the duration.
		/// </summary>
		public string Description { get; private set; }
	}

	/// <summary>
	/// Contains the collection of hours per event log from which the user may select.
	/// </summary>
	public class LogHours : ReadOnlyCollectionBase, IListSource
	{
		/// <summary>
		/// Creates a new instance of the LogHours class.
		/// </summary>
		public LogHours()
		{
			InnerList.Add(new LogHour(4, Resources.LogHours4));
			InnerList.Add(new LogHour(6, Resources.LogHours6));
			InnerList.Add(new LogHour(8, Resources.LogHours8));
			InnerList.Add(new LogHour(12, Resources.LogHours12));
			InnerList.Add(new LogHour(24, Resources.LogHours24));
		}

		/// <summary>
		/// Gets the LogHour at the specified index.
		/// </summary>
		public LogHour this[int index]
		{
			get { return (LogHour)InnerList[index]; }
		}

		/// <summary>
		/// Indicates if the LogHours collection contains other collections.
		/// </summary>
		public bool ContainsListCollection { get { return false; } }

		/// <summary>
		/// Returns a list of the items in the LogHours collection.
		/// </summary>
		public IList GetList()
		{
			return new ArrayList(InnerList);
		}
	}
}
