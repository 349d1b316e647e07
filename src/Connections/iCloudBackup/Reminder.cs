/*
 * Provides reminders for an iCloud backup device. ReminderManager keeps the device, one
 * ReminderList and a database size, and Reminder wraps a BaseReminderRecord for a single item. A
 * Reminder is either new, getting a random id, or built around an existing record, and Assign
 * copies the editable fields from any other IReminder.
 */
using System;
using ZALRELIN.Common;

using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iCloudBackup
{
	#region ReminderManager
	internal class ReminderManager : IReminderManager
	{
		private iCloudDevice device;
		private ReminderList reminders;
		private long dbSize;

		public ReminderManager(iCloudDevice device)
		{
			this.device = device;
			reminders = new ReminderList(this);
		}

		/// <summary>
		/// The finalizer and Dispose both go through Dispose(bool), and Dispose() also suppresses
		/// finalization so the finalizer does not run afterwards.
		/// </summary>
		~ReminderManager()
		{
			Dispose(false);
		}

		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{

		}
		#endregion

		#region IMobileCalendarManager Members

		IReminderList IReminderManager.Reminders
		{
			get { return reminders; }
		}

		public ReminderList Reminders
		{
			get { return reminders; }
		}

		public iCloudDevice Device
		{
			get { return device; }
		}

		#endregion

		#region IMobileResDBSize Members

		public long DBSize
		{
			get
			{
				return dbSize;
			}
			// Only code in this assembly can set the size.
			internal set
			{
				dbSize = value;

			}
		}
		#endregion
	}
	#endregion

	#region Reminder
	/// <summary>
	/// Represents apple reminder item
	/// </summary>
	internal partial class Reminder : BaseReminder<BaseReminderRecord>,
		IRWIntIdKeyDataItem, IMobileAssignable
	{
		private ReminderManager owner;

		/// <summary>
		/// default constructor
		/// </summary>
		/// <param name="owner"></param>
		public Reminder(ReminderManager owner)
		{
			this.owner = owner;

			// A Random seeded from a new GUID's hash gives an id from 0 to int.MaxValue - 1.
			Record.id = new Random(Guid.NewGuid().GetHashCode()).Next();
		}

		internal Reminder(ReminderManager owner, string title, DateTime dueTime)
			: this(owner)
		{
			this.owner = owner;

			Title = title;
			DueTime = dueTime;
			// Added and modified times use local DateTime.Now. The chained constructor has already
			// assigned a random id.
			AddedTime = ModifiedTime = DateTime.Now;
		}

		internal Reminder(ReminderManager owner, BaseReminderRecord record)
			: base(record)
		{
			this.owner = owner;
		}

		#region IMobileAssignable interface
		/// <summary>
		/// Assigns from specified event
		/// </summary>
		/// <param name="src"></param>
		public void Assign(object src)
		{
			// A source that is not an IReminder is ignored without error. The id is not copied, so
			// this reminder keeps its own. The casts select the Title and time members of those
			// interfaces.
			IReminder reminder = src as IReminder;
			if (reminder != null)
			{
				Title = ((IRenamableTitledObject)reminder).Title;
				Description = reminder.Description;
				AddedTime = ((ITimeObject)reminder).AddedTime;
				ModifiedTime = ((ITimeObject)reminder).ModifiedTime;
				DueTime = reminder.DueTime;
				Priority = reminder.Priority;
				List = reminder.List;
				Location = reminder.Location;
				LocationTitle = reminder.LocationTitle;
				Repeat = reminder.Repeat;
				RepeatInterval = reminder.RepeatInterval;
				RepeatWeekOfMonth = reminder.RepeatWeekOfMonth;
				RepeatWeekDay = reminder.RepeatWeekDay;
				RepeatDays = reminder.RepeatDays;
				EndRepeatTime = reminder.EndRepeatTime;
			}
		}
		#endregion

		#region IMobileWithParent interface
		/// <summary>
		/// Gets the creator
		/// </summary>
		public ReminderManager Owner
		{
			get { return owner; }
		}
		#endregion
		#region IMobileReminder interface

		#region IMobileResRWIntIdProperty interface

		int IRWIntIdKeyDataItem.Id
		{
			// Writes through to Id, so callers that know only the interface can set the numeric
			// id.
			set { Id = value; }
		}

		#endregion
		#endregion
	}
	#endregion
}
