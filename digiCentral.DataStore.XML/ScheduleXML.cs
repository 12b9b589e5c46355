using System;
using System.IO;
using System.Xml.Serialization;
using ObveRix.Utilities;
using digiCentral.DataStore.XML.Properties;

namespace digiCentral.DataStore.XML
{
	/// <summary>
	/// A download schedule for one driver card or one vehicle, as the XML manager edits it: one file
	/// per schedule in the schedules folder. Driver.xml and Vehicle.xml hold the defaults, which
	/// name no card or vehicle and so never fall due.
	/// </summary>
	[XmlRoot("Schedule")]
	public class ScheduleXML
	{
		#region Properties
		public string CardNumber { get; set; }
		public string Registration { get; set; }

		public bool IsDriver => !string.IsNullOrEmpty(CardNumber);
		public bool IsVehicle => !string.IsNullOrEmpty(Registration);

		/// <summary>
		/// Response texts and message copied onto each task made from the schedule.
		/// </summary>
		public string Response1 { get; set; }
		public string Response2 { get; set; }
		public string Message { get; set; }
		public DownloadSetting DownloadSetting { get; set; }

		/// <summary>
		/// 0 once, 1 every FrequencyInterval days, 2 every FrequencyRecurrence weeks on weekday
		/// FrequencyInterval, 4 every FrequencyRecurrence months on day FrequencyInterval, 8 every
		/// FrequencyRecurrence months on the FrequencyRelativeInterval-th (5 = last) weekday
		/// FrequencyInterval.
		/// </summary>
		public int FrequencyType { get; set; }
		public int FrequencyInterval { get; set; }
		public int FrequencyRecurrence { get; set; }
		public int FrequencyRelativeInterval { get; set; }

		public DateTime NextRequest { get; set; }
		public DateTime LastRequest { get; set; }
		/// <summary>
		/// The task last made from this schedule; 0 when none has been made.
		/// </summary>
		public int TaskID { get; set; }

		[XmlIgnore]
		public string Filename { get; set; }
		#endregion

		#region Methods
		public void Save()
		{
			XmlSerializer serializer = new XmlSerializer(GetType());
			using (StreamWriter streamWriter = new StreamWriter(Filename, false))
			{
				serializer.Serialize(streamWriter, this);
				streamWriter.Close();
			}
		}

		public void Delete()
		{
			File.Delete(Filename);
		}

		/// <summary>
		/// Due once NextRequest has come and no request has been made for it yet.
		/// </summary>
		internal bool IsDue(DateTime now)
		{
			return NextRequest <= now && LastRequest < NextRequest;
		}

		/// <summary>
		/// Moves NextRequest on by the frequency until it lies after now. A once-only schedule keeps
		/// its date, and the request recorded in LastRequest stops it falling due again.
		/// </summary>
		internal void Advance(DateTime now)
		{
			if (FrequencyType == 0)
			{
				return;
			}
			while (NextRequest <= now)
			{
				switch (FrequencyType)
				{
					case 1:
						NextRequest = NextRequest.AddDays(Math.Max(1, FrequencyInterval));
						break;
					case 2:
						NextRequest = NextRequest.AddDays(7 * Math.Max(1, FrequencyRecurrence));
						break;
					case 4:
						NextRequest = NextRequest.AddMonths(Math.Max(1, FrequencyRecurrence));
						break;
					case 8:
						NextRequest = RelativeWeekday(NextRequest.AddMonths(Math.Max(1, FrequencyRecurrence)));
						break;
					default:
						return;
				}
			}
		}

		/// <summary>
		/// The FrequencyRelativeInterval-th (5 = last) weekday FrequencyInterval of date's month.
		/// </summary>
		private DateTime RelativeWeekday(DateTime date)
		{
			DateTime first = date.AddDays(1 - date.Day);
			if (FrequencyRelativeInterval == 5)
			{
				DateTime lastWeek = first.AddMonths(1).AddDays(-7);
				return lastWeek.AddDays(((7 - (int)lastWeek.DayOfWeek) + FrequencyInterval) % 7);
			}
			return first.AddDays(((7 - (int)first.DayOfWeek) + FrequencyInterval) % 7 + (FrequencyRelativeInterval - 1) * 7);
		}
		#endregion
	}

	/// <summary>
	/// Turns due schedules into tasks for the device that holds the schedule's vehicle or driver
	/// card, and moves a task not yet delivered to the device that holds them now.
	/// </summary>
	public static class SchedulesXML
	{
		/// <summary>
		/// Held while schedules or task files are read or written, so no reader meets a half-written
		/// file (which the serializer helper would delete).
		/// </summary>
		internal static readonly object scheduleLock = new object();

		/// <summary>
		/// The device holds the vehicle with this registration.
		/// </summary>
		public static void CheckScheduledTaskOnCorrectDevice(string serialNumber, string registration)
		{
			CheckScheduledTask(serialNumber, s => s.Registration == registration, null);
		}

		/// <summary>
		/// The device holds this driver card in the given slot (Slot1 or Slot2); the task downloads
		/// the card from that slot.
		/// </summary>
		public static void CheckScheduledTaskOnCorrectDevice(string serialNumber, string cardNumber, DownloadType slot)
		{
			CheckScheduledTask(serialNumber, s => s.CardNumber == cardNumber, slot);
		}

		private static void CheckScheduledTask(string serialNumber, Predicate<ScheduleXML> target, DownloadType? slot)
		{
			string folderName = ApplicationSettings.Default.SchedulesFolder;
			if (!Directory.Exists(folderName))
			{
				return;
			}

			lock (scheduleLock)
			{
				DateTime now = DateTime.Now;
				foreach (string path in Directory.GetFiles(folderName, "*.xml"))
				{
					ScheduleXML schedule;
					if (!SerializerHelper.TryDeserialize<ScheduleXML>(path, out schedule) || !target(schedule))
					{
						continue;
					}
					schedule.Filename = path;

					TaskXML task = FindTask(schedule.TaskID);
					if (task != null && task.DateDelivered == DateTime.MinValue)
					{
						// Outstanding: it belongs to the device that holds the vehicle or card now.
						if (task.SerialNumber != serialNumber || (slot.HasValue && task.DownloadSetting.DownloadType != slot.Value))
						{
							File.Delete(TaskXML.GetTaskFilePath(task.SerialNumber, task.ID));
							task.SerialNumber = serialNumber;
							SetSlot(task, slot);
							task.Save();
						}
					}
					else if (schedule.IsDue(now))
					{
						task = new TaskXML();
						task.ID = NewTaskID();
						task.SerialNumber = serialNumber;
						task.DateDue = DateTime.UtcNow;
						task.CardNumber = schedule.CardNumber;
						task.Registration = schedule.Registration;
						task.Response1 = schedule.Response1;
						task.Response2 = schedule.Response2;
						task.Message = schedule.Message;
						task.DownloadSetting = schedule.DownloadSetting ?? new DownloadSetting();
						SetSlot(task, slot);
						task.Save();

						schedule.TaskID = task.ID;
						schedule.LastRequest = now;
						schedule.Advance(now);
						schedule.Save();
					}
				}
			}
		}

		/// <summary>
		/// A card download names its slot as the download type, and TREP02 as the master (02) or
		/// slave (0A) card.
		/// </summary>
		private static void SetSlot(TaskXML task, DownloadType? slot)
		{
			if (slot.HasValue)
			{
				task.DownloadSetting.DownloadType = slot.Value;
				task.DownloadSetting.TREP02 = (byte)(slot.Value == DownloadType.Slot1 ? 0x02 : 0x0A);
			}
		}

		private static TaskXML FindTask(int id)
		{
			string folderName = ApplicationSettings.Default.TasksFolder;
			if (id == 0 || !Directory.Exists(folderName))
			{
				return null;
			}
			foreach (string path in Directory.GetFiles(folderName, "*_" + id + ".xml"))
			{
				TaskXML task;
				if (SerializerHelper.TryDeserialize<TaskXML>(path, out task) && task.ID == id)
				{
					return task;
				}
			}
			return null;
		}

		/// <summary>
		/// One more than the highest ID held by any task file or schedule, so an ID is not used
		/// twice even after the XML manager deletes tasks.
		/// </summary>
		private static int NewTaskID()
		{
			int id = 0;
			if (Directory.Exists(ApplicationSettings.Default.TasksFolder))
			{
				foreach (string path in Directory.GetFiles(ApplicationSettings.Default.TasksFolder, "*_*.xml"))
				{
					TaskXML task;
					if (SerializerHelper.TryDeserialize<TaskXML>(path, out task))
					{
						id = Math.Max(id, task.ID);
					}
				}
			}
			foreach (string path in Directory.GetFiles(ApplicationSettings.Default.SchedulesFolder, "*.xml"))
			{
				ScheduleXML schedule;
				if (SerializerHelper.TryDeserialize<ScheduleXML>(path, out schedule))
				{
					id = Math.Max(id, schedule.TaskID);
				}
			}
			return id + 1;
		}
	}
}
