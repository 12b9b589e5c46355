/*
 * Loads schedules, tasks and vehicles from XML files in configured folders into binding lists that
 * can be sorted and searched. Each list constructor creates its folder if it is missing and
 * deserializes every matching file. It records the file path on each object and hands any per-file
 * exception to ExceptionHelper.ShowException before moving to the next file. ExtendedBindingList
 * sorts through PropertyComparer and searches by recording every matching index, which
 * DriverSchedules and Vehicles use to fill display names from employees and company cards. Several
 * XmlIgnore properties turn stored codes into localised text for display, and a splash form and a
 * list view comparer complete the file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using ObveRix.Utilities;
using Valnenix.System;
using Valnenix.digiDevice;
using digiCentral.DataStore;

namespace digiCentralXMLManager
{
	#region Schedule

	/// <summary>
	/// Adds display-only text to a stored schedule; none of the extra properties is written back to
	/// XML.
	/// </summary>
	public class Schedule: digiCentral.DataStore.XML.ScheduleXML
	{
		#region Properties

		/// <summary>
		/// Filled by DriverSchedules from the employee whose CardNumber matches; it stays null when
		/// no employee matches.
		/// </summary>
		[XmlIgnore()]
		public string EmployeeName { get; set; }
		
		/// <summary>
		/// Summarises DownloadSetting as localised phrases joined by "; ", or returns null when
		/// there is no DownloadSetting.
		/// </summary>
		[XmlIgnore()]
		public string Settings
		{
			get
			{
				// download settings
				if (this.DownloadSetting == null)
					return null;
				
				List <string> settings = new List <string>();

				// TREP02
				switch (this.DownloadSetting.TREP02)
				{
					// TREP02 is read as a single code: 0xFF, 0xFE, 0xFD and 0xFC each select a
					// fixed phrase, 0x00 and 0xFB add nothing, and any other value is treated as a
					// count.
					case 0xFF:
						settings.Add(Properties.Resources.TREP02All);
						break;

					case 0xFE:
						settings.Add(Properties.Resources.TREP02SinceLastDownload);
						break;

					case 0xFD:
						settings.Add(Properties.Resources.TREP02SinceVULast);
						break;
						
					case 0xFC:
						// Only the 0xFC code uses the start and end dates, formatted as short
						// dates in the current culture.
						settings.Add(string.Format(Properties.Resources.TREP02DownloadDateRange, this.DownloadSetting.DownloadStartDate.ToShortDateString(), this.DownloadSetting.DownloadEndDate.ToShortDateString()));
						break;
						
					case 0x00:
					case 0xFB:
						break;
						
					// Any value not listed is passed as the number to the TREP02Days format, so
					// TREP02 = 7 produces that format filled with 7.
					default:
						settings.Add(string.Format(Properties.Resources.TREP02Days, this.DownloadSetting.TREP02));
						break;
				}
				
				// TREP
				for (var i = 0; i < 4; i++)
				{
					// Exactly four TREP entries are read, so the array must hold at least four
					// bytes or the index throws; each non-zero entry adds one phrase.
					switch (this.DownloadSetting.TREP[i])
					{
						case 0:
							break;
							
						// The code and its 0x20-higher form, for example 3 and 0x23, give the same
						// phrase.
						case 3:
						case 0x23:
							settings.Add(Properties.Resources.TREPFaultEvents);
							break;
							
						case 4:
						case 0x24:
							settings.Add(Properties.Resources.TREPDetailedSpeed);
							break;
							
						case 5:
						case 0x25:
							settings.Add(Properties.Resources.TREPTechnical);
							break;
							
						// Codes 1, 2 and any unknown value are shown as two hex digits followed by
						// " H", so 0x1A becomes "1A H".
						case 1:
						case 2:
						default:
							settings.Add(string.Format("{0:X2} H", this.DownloadSetting.TREP[i]));
							break;
					}
				}	
				
				// When no branch adds a phrase, the result is an empty string, not null.
				return string.Join("; ", settings);
			}
			
			// Assignments are discarded; the value is always rebuilt from DownloadSetting.
			set
			{
				// XML serializer override
			}
		}

		[XmlIgnore()]
		public string Frequency
		{
			get
			{
				// FrequencyType is matched against 0, 1, 2, 4 and 8; any other value falls through
				// to an empty string.
				switch (this.FrequencyType)
				{
					case 0:
						return Properties.Resources.ScheduleFrequencyOnce;
					
					case 1:
						return string.Format(Properties.Resources.ScheduleFrequencyDaily, this.FrequencyInterval);

					case 2:
						// FrequencyInterval indexes DayNames in DayOfWeek order, so 0 is Sunday
						// and 1 is Monday; a value outside 0 to 6 throws.
						return string.Format(Properties.Resources.ScheduleFrequencyWeekly, this.FrequencyRecurrence, Thread.CurrentThread.CurrentUICulture.DateTimeFormat.DayNames[this.FrequencyInterval]);

					case 4:
						return string.Format(Properties.Resources.ScheduleFrequencyMonthDate, this.FrequencyInterval, this.FrequencyRecurrence);
						
					case 8:
						// The relative phrase is looked up by a built resource name, for example
						// FrequencyRelativeInterval 2 gives "ScheduleFrequencyRelative2", and the
						// weekday again comes from DayNames.
						return string.Format(Properties.Resources.ScheduleFrequencyMonthDay, Properties.Resources.ResourceManager.GetString(string.Format("ScheduleFrequencyRelative{0}", this.FrequencyRelativeInterval)), Thread.CurrentThread.CurrentUICulture.DateTimeFormat.DayNames[this.FrequencyInterval], this.FrequencyRecurrence);
				}
				
				return "";
			}
			
			set
			{
				// XML serializer override
			}
		}
		
		#endregion
		
		#region Constructor

		/// <summary>
		/// Initialises a new XMLSchedule object.
		/// </summary>
		
		public Schedule()
		{
		}

		#endregion
	}

	#endregion

	#region Driver Schedules

	/// <summary>
	/// Holds the driver schedules from the schedules folder, each joined to an employee name by
	/// card number.
	/// </summary>
	internal class DriverSchedules: ExtendedBindingList <Schedule>
	{
		#region Fields

		// public
		
		public Employees Employees { get; private set; }

		#endregion
		
		#region Constructor

		public DriverSchedules()
		{
			// employees
			this.Employees = new Employees();
			
			// Employees without a card number are removed; i is decremented so the item that
			// shifts into the removed slot is still checked. Employees without a Name get
			// "Surname, Forename", or the card number when both parts are empty.
			for (var i = 0; i < this.Employees.Count; i++)
			{
				var employee = this.Employees[i];

				if (string.IsNullOrEmpty(employee.CardNumber))
				{
					this.Employees.Remove(employee);
					i--;
				}

				else if (string.IsNullOrEmpty(employee.Name))
					if (string.IsNullOrEmpty(employee.Surname) && string.IsNullOrEmpty(employee.Forename))
						employee.Name = employee.CardNumber;
					else
					    employee.Name = employee.Surname + ", " + employee.Forename;
			}

			// ensure schedules directory exists
			if (!Directory.Exists(digiCentral.DataStore.XML.Properties.ApplicationSettings.Default.SchedulesFolder))
				Directory.CreateDirectory(digiCentral.DataStore.XML.Properties.ApplicationSettings.Default.SchedulesFolder);

			var extensionFilter = "*.xml";

			// Only top-level .xml files are read; subfolders are not searched.
			var files = Directory.GetFiles(digiCentral.DataStore.XML.Properties.ApplicationSettings.Default.SchedulesFolder, extensionFilter);

			foreach(var file in files)
				try
				{
					Schedule schedule;
					
					// Files that fail to deserialize and schedules not flagged IsDriver are
					// skipped without a message.
					if (SerializerHelper.TryDeserialize(file, out schedule) && schedule.IsDriver)
					{
						// IndexOf compares CardNumber with Equals and returns the first matching
						// employee in list order.
						var index = this.Employees.IndexOf("CardNumber", schedule.CardNumber);
						
						if (index >= 0)
							schedule.EmployeeName = this.Employees[index].Name;
						
						// Records the path the schedule was read from on the loaded object.
						schedule.Filename = file;
						
						this.Add(schedule);
					}
				}
				catch (Exception exception)
				{
					// Any exception is reported for this file only, and the loop continues with
					// the next file.
					ExceptionHelper.ShowException(exception);
				}	
		}

		#endregion

		#region Methods

		/// <summary>
		/// Creates a blank schedule that is the standard schedule to download drivers files.
		/// </summary>

        public digiCentral.DataStore.XML.ScheduleXML DefaultSchedule()
		{
			var folder = digiCentral.DataStore.XML.Properties.ApplicationSettings.Default.SchedulesFolder;
			
			if (!System.IO.Directory.Exists(folder))
				System.IO.Directory.CreateDirectory(folder);
			
			var filename = Path.Combine(folder, "Driver.xml");
			
			digiCentral.DataStore.XML.ScheduleXML schedule;
			
			// check to see if default schedule file exists
			if (File.Exists(filename) && SerializerHelper.TryDeserialize(filename, out schedule))
			{
				schedule.Filename = filename;
				
				return schedule;
			}
			
            // The built default asks for an activity download with FrequencyType 1 and
            // FrequencyInterval 1; TREP02 and TREP keep whatever DownloadSetting sets by default.
            return new digiCentral.DataStore.XML.ScheduleXML
			{
				Response1 = Properties.Resources.TachographDataSuccessResponse,
				Response2 = Properties.Resources.TachographDataErrorResponse,
				Message = Properties.Resources.TachographDataMessage,
				
				DownloadSetting = new DownloadSetting
				{
					DownloadType = DownloadType.Activity
				},
				
				FrequencyType = 1,
				FrequencyInterval = 1,
				FrequencyRecurrence = 0,
				FrequencyRelativeInterval = 0,
				
				Filename = filename
			};
		}
		
		#endregion
	}

	#endregion

	#region Splash Screen

	public class SplashScreen : Form
	{
		#region Fields

		// private
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label applicationTitle;
		private System.Windows.Forms.Label version;
		private System.Windows.Forms.Label copyright;

		#endregion

		#region Constructor

		public SplashScreen()
		{
			this.InitializeComponent();

			this.Icon = Properties.Resources.App;

			// The title's designer font is cloned before FontHelper.UseStandardFont restyles every
			// control, and a second clone is put back on the title, so the title keeps its own
			// font while the first clone is disposed by using.
			using (var font = (Font)this.applicationTitle.Font.Clone())
			{
				FontHelper.UseStandardFont(this.Controls);
				
				this.applicationTitle.Font = (Font)font.Clone();
			}

			this.applicationTitle.Text = ApplicationInfo.Title;

			// The version label's designer text serves as a format string filled with major,
			// minor, build and revision.
			this.version.Text = string.Format(this.version.Text,
				ApplicationInfo.Version.Major,
				ApplicationInfo.Version.Minor,
				ApplicationInfo.Version.Build,
				ApplicationInfo.Version.Revision);

			this.copyright.Text = ApplicationInfo.Copyright;
		}
		
		#endregion

		#region Dispose

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.components != null)
				{
					this.components.Dispose();
				}
			}
			
			base.Dispose(disposing);
		}

		#endregion

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(SplashScreen));
			this.applicationTitle = new System.Windows.Forms.Label();
			this.version = new System.Windows.Forms.Label();
			this.copyright = new System.Windows.Forms.Label();
			var layoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
			var detailsLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			layoutPanelMain.SuspendLayout();
			detailsLayoutPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// layoutPanelMain
			// 
			resources.ApplyResources(layoutPanelMain, "layoutPanelMain");
			layoutPanelMain.Controls.Add(this.applicationTitle, 1, 0);
			layoutPanelMain.Controls.Add(detailsLayoutPanel, 1, 1);
			layoutPanelMain.Name = "layoutPanelMain";
			// 
			// applicationTitle
			// 
			resources.ApplyResources(this.applicationTitle, "applicationTitle");
			this.applicationTitle.BackColor = System.Drawing.Color.Transparent;
			this.applicationTitle.ForeColor = System.Drawing.Color.White;
			this.applicationTitle.Name = "applicationTitle";
			// 
			// detailsLayoutPanel
			// 
			resources.ApplyResources(detailsLayoutPanel, "detailsLayoutPanel");
			detailsLayoutPanel.BackColor = System.Drawing.Color.Transparent;
			detailsLayoutPanel.Controls.Add(this.version, 0, 0);
			detailsLayoutPanel.Controls.Add(this.copyright, 0, 1);
			detailsLayoutPanel.Name = "detailsLayoutPanel";
			// 
			// version
			// 
			resources.ApplyResources(this.version, "version");
			this.version.ForeColor = System.Drawing.Color.White;
			this.version.Name = "version";
			// 
			// copyright
			// 
			resources.ApplyResources(this.copyright, "copyright");
			this.copyright.ForeColor = System.Drawing.Color.White;
			this.copyright.Name = "copyright";
			// 
			// SplashScreen
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ControlBox = false;
			this.Controls.Add(layoutPanelMain);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SplashScreen";
			this.ShowInTaskbar = false;
			layoutPanelMain.ResumeLayout(false);
			detailsLayoutPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion
	}

	#endregion

	#region Tasks
	
	#region Task

	/// <summary>
	/// Adds display-only text and a file path to a stored task.
	/// </summary>
	public class Task: digiCentral.DataStore.XML.TaskXML
	{
		#region Properties

		[XmlIgnore()]
		public string Download
		{
			// Prefers CardNumber over Registration and returns null when both are empty.
			get
			{
				if (!string.IsNullOrEmpty(this.CardNumber))
					return this.CardNumber;
				
				if (!string.IsNullOrEmpty(this.Registration))
					return this.Registration;
				
				return null;
			}
			
			set
			{
				// XML serializer override
			}
		}

		[XmlIgnore()]
		public string Settings
		{
			get
			{
				// download settings
				if (this.DownloadSetting == null)
					return null;
				
				// Unlike Schedule.Settings, the list starts with a download-type phrase found by
				// resource name, for example "DownloadType" plus the enum name; the TREP02 and
				// TREP mapping below is the same.
				List <string> settings = new List <string>();
				
				// download type
				settings.Add(Properties.Resources.ResourceManager.GetString(string.Format("DownloadType{0}", this.DownloadSetting.DownloadType.ToString())));

				// TREP02
				switch (this.DownloadSetting.TREP02)
				{
					case 0xFF:
						settings.Add(Properties.Resources.TREP02All);
						break;

					case 0xFE:
						settings.Add(Properties.Resources.TREP02SinceLastDownload);
						break;

					case 0xFD:
						settings.Add(Properties.Resources.TREP02SinceVULast);
						break;
						
					case 0xFC:
						settings.Add(string.Format(Properties.Resources.TREP02DownloadDateRange, this.DownloadSetting.DownloadStartDate.ToShortDateString(), this.DownloadSetting.DownloadEndDate.ToShortDateString()));
						break;
						
					case 0x00:
					case 0xFB:
						break;
						
					default:
						settings.Add(string.Format(Properties.Resources.TREP02Days, this.DownloadSetting.TREP02));
						break;
				}
				
				// TREP
				for (var i = 0; i < 4; i++)
				{
					// Same four-entry TREP mapping as Schedule.Settings, so the array must hold at
					// least four bytes.
					switch (this.DownloadSetting.TREP[i])
					{
						case 0:
							break;
							
						case 3:
						case 0x23:
							settings.Add(Properties.Resources.TREPFaultEvents);
							break;
							
						case 4:
						case 0x24:
							settings.Add(Properties.Resources.TREPDetailedSpeed);
							break;
							
						case 5:
						case 0x25:
							settings.Add(Properties.Resources.TREPTechnical);
							break;
							
						case 1:
						case 2:
						default:
							settings.Add(string.Format("{0:X2} H", this.DownloadSetting.TREP[i]));
							break;
					}
				}	
				
				return string.Join("; ", settings);
			}
			
			set
			{
				// XML serializer override
			}
		}

		[XmlIgnore()]
		public string Response
		{
			get
			{
				// An ErrorCode of exactly three zero bytes shows the stored response; any other
				// code, including one of a different length, shows "0x" followed by
				// ByteArray.ToHexString output.
				if (this.ErrorCode.SequenceEqual(new byte[] { 0, 0, 0 }))
					return base.Response;
				
				return "0x" + ByteArray.ToHexString(this.ErrorCode);
			}
			
			set
			{ 
				// Writes through to the base value even though the getter can hide it behind a
				// non-zero ErrorCode.
				base.Response = value;
			}
		}
		
		[XmlIgnore()]
		public string Filename { get; set; }
		
		#endregion
		
		#region Methods
		
		/// <summary>
		/// Removes the file at Filename, which the Tasks constructor sets when loading.
		/// </summary>
		public void Delete()
		{
			File.Delete(this.Filename);
		}
		
		#endregion
		
		#region Constructor

		/// <summary>
		/// Initialises a new XMLTask object.
		/// </summary>
		
		public Task()
		{
		}

		#endregion
	}

	#endregion

	#region Tasks
	
	/// <summary>
	/// Holds tasks read from the tasks folder; only file names that match "*_*.xml" are loaded, and
	/// no type flag filters them.
	/// </summary>
	internal class Tasks: ExtendedBindingList <Task>
	{
		#region Constructor

		public Tasks()
		{
			// ensure tasks directory exists
			if (!Directory.Exists(digiCentral.DataStore.XML.Properties.ApplicationSettings.Default.TasksFolder))
				Directory.CreateDirectory(digiCentral.DataStore.XML.Properties.ApplicationSettings.Default.TasksFolder);

			var extensionFilter = string.Format("*_*.xml");
			
			var files = Directory.GetFiles(digiCentral.DataStore.XML.Properties.ApplicationSettings.Default.TasksFolder, extensionFilter);

			foreach(var file in files)
				try
				{
					Task task;
					
					if (SerializerHelper.TryDeserialize(file, out task))
					{
						task.Filename = file;

						this.Add(task);
					}
				}
				catch (Exception exception)
				{
					ExceptionHelper.ShowException(exception);
				}			
		}
		
		#endregion
	}
	
	#endregion

	#endregion
	
	#region Extended Binding List

	/// <summary>
	/// BindingList that supports sorting by any property and a search that collects every matching
	/// index.
	/// </summary>
	internal class ExtendedBindingList <T>: BindingList <T>
	{
		#region Fields

		// private
		private bool sorted;
		private ListSortDirection sortDirection;
		private PropertyDescriptor sortProperty;

		/// <summary>
		/// Overwritten on each FindCore call; Find and IndexOf read it straight after that call.
		/// </summary>
		private List <int> selectedIndices;

		#endregion
		
		#region Methods

		/// <summary>
		/// The property name is matched ignoring case; an unknown name does nothing and raises no
		/// event.
		/// </summary>
		public void ApplySort(string propertyname, ListSortDirection direction)
        {
			var property = TypeDescriptor.GetProperties(typeof(T)).Find(propertyname, true);

			if (property != null)
				this.ApplySortCore(property, direction);
        }

		protected override void ApplySortCore(PropertyDescriptor prop, ListSortDirection direction)
		{
			// Sorts the backing list in place, stores the direction and property for the
			// SortDirectionCore and SortPropertyCore getters, and then raises a Reset so bound
			// controls redraw.
			var items = this.Items as List<T>;

			if (this.Items != null)
			{
				this.sortDirection = direction;
				this.sortProperty = prop;

				var comparer = new PropertyComparer<T>(prop, direction);
				items.Sort(comparer);
				
				this.sorted = true;
			}
			else
				this.sorted = false;

			this.OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
		}

		/// <summary>
		/// Returns the number of matches minus one rather than a position, and fills
		/// selectedIndices with every match: matches at 2 and 5 return 1 with indices [2, 5]. A
		/// null key or no match returns -1.
		/// </summary>
		protected override int FindCore(PropertyDescriptor prop, object key)
		{
			// Get the property info for the specified property.
			var propertyInfo = typeof (T).GetProperty(prop.Name);
			
			var index = -1;
			var item = default(T);

			// reset array of selected indices
			this.selectedIndices = new List <int>();
			
			if (key != null)
			{
				for(var i = 0; i < this.Items.Count; i++)
				{
					item = this.Items[i];
					
					var value = propertyInfo.GetValue(item, null);

					// Uses Equals, so the key must match the property's type: a boxed int 5 does
					// not equal a boxed long 5.
					if (value != null && value.Equals(key))
					{
						index++;
						
						this.selectedIndices.Add(i);
					}
				}
			}
			
			return index;
		}

		/// <summary>
		/// Search the binding list for property name and return an int [] of all found indices.
		/// </summary>
		/// <param name="propertyname">Property name.</param>
		/// <param name="key">Property key value.</param>
		/// <returns>An array of 0-based indices of items in list.</returns>
		
		public int [] Find(string propertyname, object key)
        {
			var property = TypeDescriptor.GetProperties(typeof(T)).Find(propertyname, true);

			// Returns null, not an empty array, when the name is unknown or nothing matches.
			if (property != null && this.FindCore(property, key) >= 0)
				return this.selectedIndices.ToArray();
			
			return null;
		}

		/// <summary>
		/// Search the binding list for property name and return an int of first found index.
		/// </summary>
		/// <param name="propertyname">Property name.</param>
		/// <param name="key">Property key value.</param>
		/// <returns>0-based index of first found index of items in list.</returns>
		
		public int IndexOf(string propertyname, object key)
		{
			var property = TypeDescriptor.GetProperties(typeof(T)).Find(propertyname, true);

			// The first recorded index is the lowest matching position in the current order.
			if (property != null && this.FindCore(property, key) >= 0)
				return this.selectedIndices[0];
			
			return -1;
        }

		#endregion
		
		#region Properties

		protected override bool SupportsSearchingCore
		{
			get
			{
				return true;
			}
		}
		
		protected override bool SupportsSortingCore
		{
			get
			{
				return true;
			}
		}
		
		protected override bool IsSortedCore
		{
			get
			{
				return this.sorted;
			}
		}

		/// <summary>
		/// Only clears the flag; the items stay in their sorted order.
		/// </summary>
		protected override void RemoveSortCore()
		{
			this.sorted = false;
		}
		
		protected override ListSortDirection SortDirectionCore
		{
			get
			{
				return this.sortDirection;
			}
		}

		protected override PropertyDescriptor SortPropertyCore
		{
			get
			{
				return this.sortProperty;
			}
		}
		
		#endregion
	}

	#endregion

	#region ListView Assembly Comparer
	
	/// <summary>
	/// Orders list view items so those whose text starts with the assembly or company name come
	/// first, each group sorted by text.
	/// </summary>
	internal class ListViewAssemblyComparer: IComparer
	{
		/// <summary>
		/// Compares two <see cref="ListViewItem"/> objects to sort columns so that the application's and company's own items are listed first.
		/// </summary>
		/// <param name="x">The first object to compare.</param>
		/// <param name="y">The second object to compare.</param>
		/// <returns>A signed integer that indicates the relative values of <paramref name="x"/> and <paramref name="y"/>, given the ordering of File name.</returns>
		
		public int Compare(object x, object y)
		{
			var item1 = (ListViewItem)x;
			var item2 = (ListViewItem)y;
			
			// Uses a non-short-circuit OR, so both StartsWith checks always run.
			var assembly1 = item1.Text.StartsWith(ApplicationInfo.AssemblyName) | item1.Text.StartsWith(ApplicationInfo.CompanyName);
			var assembly2 = item2.Text.StartsWith(ApplicationInfo.AssemblyName) | item2.Text.StartsWith(ApplicationInfo.CompanyName);
			
			// check xor, different truth value
			if (!(assembly1 ^ assembly2))
				return string.Compare(item1.Text, item2.Text);

			// Reached only when exactly one item is the application's own, which is then placed
			// first.
			if (assembly1)
				return -1;
			
			return 1;
		}
	}

	#endregion

	#region Property Comparer
	
	/// <summary>
	/// Compares two items by one property read through reflection, reversing the result for
	/// descending order.
	/// </summary>
	internal class PropertyComparer <T> : Comparer <T>
	{
        #region Fields

		// private
        private PropertyDescriptor property;
        private ListSortDirection direction;
		
        #endregion
		
		#region Methods

        public PropertyComparer(PropertyDescriptor property, ListSortDirection direction)
        {
			this.property = property;
			this.direction = direction;
        }

        public override int Compare(T x, T y)
        {
			var xValue = this.GetPropertyValue(x, property.Name);
			var yValue = this.GetPropertyValue(y, property.Name);

			// The return value should be negative if x is less than y,
			// zero if x is equal to y, and positive if x is greater than y.
			if (this.direction == ListSortDirection.Ascending)
                return this.CompareAscending(xValue, yValue);
            
            return this.CompareDescending(xValue, yValue);
        }

        /// <summary>
        /// A null value sorts before any non-null value. IComparable values use CompareTo, equal
        /// values give 0, and anything else is compared as text, so strings "10" and "9" put "10"
        /// first.
        /// </summary>
        private int CompareAscending(object xValue, object yValue)
        {
			// Both values null are equivalent
			if (xValue == null && yValue == null)
				return 0;

        	int result;
        	
			// Null values are listed first
			if (xValue == null)
				result = -1;
			
			else if (yValue == null)
				result = 1;
			
			// If values implement IComparable
			else if (xValue is IComparable)
				result = ((IComparable) xValue).CompareTo(yValue);
			
			// If values don't implement IComparable but are equivalent
			else if (xValue.Equals(yValue))
				result = 0;
			
			// Values don't implement IComparable and are not equivalent, so compare as string values
			else
				result = xValue.ToString().CompareTo(yValue.ToString());
			
			// Return result
			return result;
		}

        /// <summary>
        /// Negates the ascending result, so nulls sort last in descending order.
        /// </summary>
        private int CompareDescending(object xValue, object yValue)
        {
			// Return ascending result reversed for descending sort order
			return this.CompareAscending(xValue, yValue) * -1;
		}

        /// <summary>
        /// Looks the property up on the item's runtime type, so properties of derived types are
        /// found.
        /// </summary>
        private object GetPropertyValue(T value, string property)
        {
			return value.GetType().GetProperty(property).GetValue(value, null);
		}
		
        #endregion
	}
	
	#endregion

	#region Vehicle
	
	/// <summary>
	/// Adds a display-only company card label and a file path to a stored vehicle.
	/// </summary>
	public class Vehicle: digiCentral.DataStore.XML.VehicleXML
	{
		#region Properties
		
		[XmlIgnore()]
		public string Filename { get; set; }

		/// <summary>
		/// Set by Vehicles from the company card whose Key equals CompanyCard.
		/// </summary>
		[XmlIgnore()]
		public string CompanyCardDisplayText { get; set; }

		#endregion
		
		#region Methods
		
		/// <summary>
		/// Removes the file at Filename, which the Vehicles constructor sets when loading.
		/// </summary>
		public void Delete()
		{
			File.Delete(this.Filename);
		}
		
		#endregion

		#region Constructor

		/// <summary>
		/// Initialises a new XMLVehicle object.
		/// </summary>
		
		public Vehicle()
		{
		}

		#endregion
	}

	#endregion

	#region Vehicles

	internal class Vehicles: ExtendedBindingList <Vehicle>
	{
		#region Constructor

		public Vehicles()
		{
			// Company cards are loaded once, before the loop, and every vehicle is looked up
			// against that single list.
			var companyCards = new CompanyCards();
			
			// ensure vehicles directory exists
			if (!Directory.Exists(digiCentral.DataStore.XML.Properties.ApplicationSettings.Default.VehiclesFolder))
				Directory.CreateDirectory(digiCentral.DataStore.XML.Properties.ApplicationSettings.Default.VehiclesFolder);

			var extensionFilter = "*.xml";

			var files = Directory.GetFiles(digiCentral.DataStore.XML.Properties.ApplicationSettings.Default.VehiclesFolder, extensionFilter);

			foreach(var file in files)
				try
				{
					Vehicle vehicle;
					
					if (SerializerHelper.TryDeserialize(file, out vehicle))
					{
						// Matches the vehicle's CompanyCard against each card's Key; when nothing
						// matches, the display text stays null.
						var index = companyCards.IndexOf("Key", vehicle.CompanyCard);

						if (index >= 0)
							vehicle.CompanyCardDisplayText = companyCards[index].DisplayText;

						vehicle.Filename = file;

						this.Add(vehicle);
					}
				}
				catch (Exception exception)
				{
					ExceptionHelper.ShowException(exception);
				}	
		}
		
		#endregion
	}

	#endregion

	#region Vehicle Schedules

	/// <summary>
	/// Reads the same schedules folder as DriverSchedules but keeps only schedules flagged
	/// IsVehicle.
	/// </summary>
	internal class VehicleSchedules: ExtendedBindingList <Schedule>
	{
		#region Constructor

		public VehicleSchedules()
		{
			// ensure schedules directory exists
			if (!Directory.Exists(digiCentral.DataStore.XML.Properties.ApplicationSettings.Default.SchedulesFolder))
				Directory.CreateDirectory(digiCentral.DataStore.XML.Properties.ApplicationSettings.Default.SchedulesFolder);

			var extensionFilter = "*.xml";

			var files = Directory.GetFiles(digiCentral.DataStore.XML.Properties.ApplicationSettings.Default.SchedulesFolder, extensionFilter);

			foreach(var file in files)
				try
				{
					Schedule schedule;
					
					if (SerializerHelper.TryDeserialize(file, out schedule) && schedule.IsVehicle)
					{
						schedule.Filename = file;
						
						this.Add(schedule);
					}
				}
				catch (Exception exception)
				{
					ExceptionHelper.ShowException(exception);
				}	
		}

		#endregion

		#region Methods

		/// <summary>
		/// Creates a blank schedule that is the standard schedule to download vehicle files.
		/// </summary>

        public digiCentral.DataStore.XML.ScheduleXML DefaultSchedule()
		{
			var folder = digiCentral.DataStore.XML.Properties.ApplicationSettings.Default.SchedulesFolder;
			
			if (!System.IO.Directory.Exists(folder))
				System.IO.Directory.CreateDirectory(folder);
			
			// The default vehicle schedule lives in Vehicle.xml beside the other schedules; as
			// with Driver.xml, an unreadable file falls back to the built default.
			var filename = Path.Combine(folder, "Vehicle.xml");
			
			digiCentral.DataStore.XML.ScheduleXML schedule;
			
			// check to see if default schedule file exists
			if (File.Exists(filename) && SerializerHelper.TryDeserialize(filename, out schedule))
			{
				schedule.Filename = filename;
				
				return schedule;
			}
			
            schedule = new digiCentral.DataStore.XML.ScheduleXML
			{
				Response1 = Properties.Resources.TachographDataSuccessResponse,
				Response2 = Properties.Resources.TachographDataErrorResponse,
				Message = Properties.Resources.TachographDataMessage,
				
				DownloadSetting = new DownloadSetting
				{
					DownloadType = DownloadType.VU,
					TREP02 = 0xFE,
					TREP = new byte[] { 3, 5, 0, 0 }
				},
				
				FrequencyType = 2,
				FrequencyInterval = 1,
				FrequencyRecurrence = 2,
				FrequencyRelativeInterval = 0,
				
				Filename = filename
			};
			
            return schedule;
		}

        /// <summary>
        /// Each read builds a new Vehicles list, so every access rereads the vehicles folder and
        /// the company cards.
        /// </summary>
        public Vehicles Vehicles
        {
            get
            {
                return new Vehicles();
            }
        }

        #endregion
	}
	#endregion
}
