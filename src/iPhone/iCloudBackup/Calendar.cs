/*
 * Defines calendars and the calendar list for an iCloud backup device. A Calendar wraps a
 * BaseCalendarRecord and keeps its CalendarManager. The list adds, finds and clears calendars, but
 * its Load and Save methods throw. CalendarManager's loader clears this list and runs a parse task
 * over the calendar database.
 */
using System;
using ZALRELIN.Device.iPhone.MobileData;
using ZALRELIN.Device.Base;
namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// 日历实现
    /// </summary>
    class Calendar : BaseCalendar<BaseCalendarRecord>, ICalendar
    {
        public Calendar(CalendarManager owner)
        {
            this.owner = owner;
            // A new calendar gets a non-negative id from a Random seeded with the hash of a new
            // Guid.
            this.Record.id = new Random(Guid.NewGuid().GetHashCode()).Next();
        }
        
        /// <summary>
        /// Chains to the public constructor, so a random id is drawn and then discarded when the
        /// whole Record is replaced by the database record.
        /// </summary>
        internal Calendar(CalendarManager owner, BaseCalendarRecord record)
            : this(owner)
        {
            this.Record = record;
        }

        //所属的Manager
        private CalendarManager owner;

        #region ICalendar 成员

        /// <summary>
        /// 是否是本地日历
        /// </summary>
        public bool IsLocal
        { get; set; }

        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// 是否是提醒事项
        /// </summary>
        public bool IsReminder
        { get; set; }
        #endregion
        /// <summary>
        /// Copies only Id and Title from another ICalendar. Any other source type, or null, leaves
        /// this calendar unchanged. The explicit casts throw InvalidCastException if the source
        /// lacks those interfaces.
        /// </summary>
        public void Assign(object src)
        {
            ICalendar calendar = src as ICalendar;
            if (calendar != null)
            {
                this.Id = ((IIntIdKeyDataItem)calendar).Id;
                this.Title = ((IRenamableTitledObject)calendar).Title;
            }
        }
    }

    /// <summary>
    /// 日历列表
    /// </summary>
    class CalendarList : DataItemList<Calendar, ICalendar>, ICalendarList
    {
        //所属的Manager
        private CalendarManager owner;
        //Calendar的同步(读,写)状态
        private SyncState syncState = SyncState.Init;

        internal CalendarList(CalendarManager owner)
        {
            this.owner = owner;
        }

        #region IMobileListSync 成员
        /// <summary>
        /// 清空原有数据
        /// </summary>
        internal void Reset()
        {
            // Sets Init before clearing the list.
            this.syncState = SyncState.Init;
            //清空数据
            this.ListClear();
        }

        public MobileSyncMethods SupportSyncMethods
        {
            get
            {
                return MobileSyncMethods.Load;
            }
        }

        /// <summary>
        /// Read-only here. Only the field initializer and Reset assign syncState, and both set
        /// Init.
        /// </summary>
        public SyncState SyncState
        {
            get { return this.syncState; }
        }
        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.Async | MobileSyncSupports.Sync; }
        }
        #endregion

        #region ICalendarList 成员

        /// <summary>
        /// Creates a calendar with a random id and no title, and adds it to the list.
        /// </summary>
        public ICalendar Add()
        {
            Calendar newCalendar = new Calendar(owner);
            this.Add(newCalendar);
            return newCalendar;
        }

        /// <summary>
        /// Linear search that returns the first calendar with the given Id, or null.
        /// </summary>
        public ICalendar Find(int id)
        {
            foreach (Calendar calendar in this)
            {
                if (calendar.Id == id)
                {
                    return calendar;
                }
            }
            return null;
        }
        #endregion

        /// <summary>
        /// 保存所有的日历事件
        /// </summary>
        /// <param name="allCompleted">完成后的回调</param>
        /// <param name="itemCompleted">单项的回调</param>
        /// <returns>保存任务</returns>
        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            throw new NotImplementedException();
        }

        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }
    }
}
