using System;
using System.IO;
using System.Xml.Serialization;
using ObveRix.Utilities;
using digiCentral.DataStore.XML.Properties;

namespace digiCentral.DataStore.XML
{
	/// <summary>
	/// XML <see cref="TaskBase"/>: one file per task, named "serial_id.xml", in the tasks folder.
	/// Tasks are made from due schedules (see <see cref="SchedulesXML"/>).
	/// </summary>
	[XmlRoot("Task")]
	public class TaskXML : TaskBase
	{
		/// <summary>
		/// The driver card the task downloads, or the vehicle it downloads; one of the two is set.
		/// </summary>
		public string CardNumber { get; set; }
		public string Registration { get; set; }

		#region <see cref="Task"/> overrides
		public override void Delivered()
		{
			DateDelivered = DateTime.UtcNow;
			Save();
		}
		#endregion

		internal void Save()
		{
			string folderName = ApplicationSettings.Default.TasksFolder;
			if (!Directory.Exists(folderName))
			{
				Directory.CreateDirectory(folderName);
			}

			XmlSerializer serializer = new XmlSerializer(GetType());
			lock (SchedulesXML.scheduleLock)
			{
				using (StreamWriter streamWriter = new StreamWriter(GetTaskFilePath(SerialNumber, ID), false))
				{
					serializer.Serialize(streamWriter, this);
					streamWriter.Close();
				}
			}
		}

		internal static string GetTaskFilePath(string serialNumber, int id)
		{
			return Path.Combine(ApplicationSettings.Default.TasksFolder ?? string.Empty, PathHelper.RemoveInvalidFileNameChars(serialNumber, '_') + "_" + id + ".xml");
		}
	}

	/// <summary>
	/// XML <see cref="TasksBase"/>: the tasks of one device not yet delivered, earliest due first.
	/// </summary>
	public class TasksXML : TasksBase
	{
		#region <see cref="Tasks"/> overrides
		public override void Open(string serialNumber)
		{
			Clear();
			string folderName = ApplicationSettings.Default.TasksFolder;
			if (!Directory.Exists(folderName))
			{
				return;
			}

			lock (SchedulesXML.scheduleLock)
			{
				foreach (string path in Directory.GetFiles(folderName, PathHelper.RemoveInvalidFileNameChars(serialNumber, '_') + "_*.xml"))
				{
					TaskXML task;
					if (SerializerHelper.TryDeserialize<TaskXML>(path, out task) && task.SerialNumber == serialNumber && task.DateDelivered == DateTime.MinValue)
					{
						Add(task);
					}
				}
			}
			Sort((x, y) => x.DateDue != y.DateDue ? x.DateDue.CompareTo(y.DateDue) : x.ID.CompareTo(y.ID));
		}

		/// <summary>
		/// Stores the device's answer on the task; an unknown task is ignored.
		/// </summary>
		public override void Response(string serialNumber, int id, DateTime dateCompleted, string response, byte[] errorCode)
		{
			lock (SchedulesXML.scheduleLock)
			{
				TaskXML task;
				if (SerializerHelper.TryDeserialize<TaskXML>(TaskXML.GetTaskFilePath(serialNumber, id), out task))
				{
					task.DateCompleted = dateCompleted;
					task.Response = response;
					task.ErrorCode = errorCode;
					task.Save();
				}
			}
		}
		#endregion
	}
}
