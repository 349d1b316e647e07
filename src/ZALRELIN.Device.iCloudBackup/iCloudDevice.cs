using System;
using ZALRELIN.Device.IOS.Protocols;

namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// One downloaded backup package opened as a device. The managers reach each other through it.
    /// </summary>
    partial class iCloudDevice : IMobileDevice
    {
        private BackupDirectoryInfo backupDirectoryInfo;
        private Version version;
        private FileManager fileManager;
        private StorageSpaceInfos storageInfos;

        public iCloudDevice(string packagePath, Version version)
        {
            this.version = version;
            this.backupDirectoryInfo = new PackageDirectoryInfo(this, packagePath);
            this.deviceInfo = new DeviceInfo(this, version);
            Model = string.Empty;
            Manufacturer = Lang.Get(8331);
            OSVersion = version.ToString();
        }

        public BackupDirectoryInfo BackupDirectoryInfo { get { return backupDirectoryInfo; } }

        /// <summary>
        /// The iOS version of the backup.
        /// </summary>
        public Version Version { get { return version; } }

        public DeviceInfo DeviceInfo { get { return deviceInfo; } }

        public FileManager FileManager { get { return fileManager ?? (fileManager = new FileManager(this)); } }

        public StorageSpaceInfos StorageInfos { get { return storageInfos ?? (storageInfos = new StorageSpaceInfos(this)); } }

        // The data managers, created on first use:

        private NotesManager notesManager;
        public NotesManager NotesManager { get { return notesManager ?? (notesManager = new NotesManager(this)); } }

        private BookmarkManager bookmarkManager;
        public BookmarkManager BookmarkManager { get { return bookmarkManager ?? (bookmarkManager = new BookmarkManager(this)); } }

        private BrowserHistoryManager browserHistoryManager;
        public BrowserHistoryManager BrowserHistoryManager { get { return browserHistoryManager ?? (browserHistoryManager = new BrowserHistoryManager(this)); } }

        private ContactManager contactManager;
        public ContactManager ContactManager { get { return contactManager ?? (contactManager = new ContactManager(this)); } }

        private SMSManager smsManager;
        public SMSManager SMSManager { get { return smsManager ?? (smsManager = new SMSManager(this)); } }

        private CallLogManager callLogManager;
        public CallLogManager CallLogManager { get { return callLogManager ?? (callLogManager = new CallLogManager(this)); } }

        private VoicemailManager voicemailManager;
        public VoicemailManager VoicemailManager { get { return voicemailManager ?? (voicemailManager = new VoicemailManager(this)); } }

        private RecordingManager recordingManager;
        public RecordingManager RecordingManager { get { return recordingManager ?? (recordingManager = new RecordingManager(this)); } }

        private CalendarManager calendarManager;
        public CalendarManager CalendarManager { get { return calendarManager ?? (calendarManager = new CalendarManager(this)); } }

        private ReminderManager reminderManager;
        public ReminderManager ReminderManager { get { return reminderManager ?? (reminderManager = new ReminderManager(this)); } }

        private PhotoManager photoManager;
        public PhotoManager PhotoManager { get { return photoManager ?? (photoManager = new PhotoManager(this)); } }

        private VideoManager videoManager;
        public VideoManager VideoManager { get { return videoManager ?? (videoManager = new VideoManager(this)); } }

        private AlarmClockManager alarmClockManager;
        public AlarmClockManager AlarmClockManager { get { return alarmClockManager ?? (alarmClockManager = new AlarmClockManager(this)); } }

        private AppDocumentManager appDocumentManager;
        public AppDocumentManager AppDocumentManager { get { return appDocumentManager ?? (appDocumentManager = new AppDocumentManager(this)); } }

        private DeviceSettingManager settings;
        public DeviceSettingManager Settings { get { return settings ?? (settings = new DeviceSettingManager(this)); } }

        private RingtoneManager ringtoneManager;
        public RingtoneManager RingtoneManager { get { return ringtoneManager ?? (ringtoneManager = new RingtoneManager(this)); } }

        private AppListManager appListManager;
        public AppListManager AppListManager { get { return appListManager ?? (appListManager = new AppListManager(this)); } }

        private WeChatManager weChatManager;
        public WeChatManager WeChatManager { get { return weChatManager ?? (weChatManager = new WeChatManager(this)); } }

        private KikManager kikManager;
        public KikManager KikManager { get { return kikManager ?? (kikManager = new KikManager(this)); } }

        private ViberManager viberManager;
        public ViberManager ViberManager { get { return viberManager ?? (viberManager = new ViberManager(this)); } }

        private LineManager lineManager;
        public LineManager LineManager { get { return lineManager ?? (lineManager = new LineManager(this)); } }

        private DataStatistics dataStatistics;
        public DataStatistics DataStatistics { get { return dataStatistics ?? (dataStatistics = new DataStatistics(this)); } }

        private class PackageDirectoryInfo : BackupDirectoryInfo
        {
            private iCloudDevice device;

            public PackageDirectoryInfo(iCloudDevice device, string packagePath)
                : base(packagePath)
            {
                this.device = device;
            }

            public override IMobileDevice Device { get { return device; } }
        }
    }
}
