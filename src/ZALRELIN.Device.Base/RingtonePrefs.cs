using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using ZALRELIN.Serialization;

namespace ZALRELIN.Device.Base
{
    /// <summary>
    /// The events a tone serves.
    /// </summary>
    [Flags]
    public enum RingtoneType
    {
        NoSet = 0,
        Default = NoSet,
        Call = 1,
        Sms = 2,
        Newmail = 4,
        Voicemail = 8,
        SentMail = 16,
        CalendarAlert = 32,
        ReminderAlert = 64,
        SentTweet = 128,
        FacebookPost = 256,
        AirDrop = 512
    }

    public interface IRingtone : IDataItem
    {
        RingtoneType Type { get; }
    }

    public interface IRingtoneList : IEnumerable
    {
    }

    public interface IRingtoneManager
    {
        IRingtoneList Ringtones { get; }
    }

    public interface ISoundSetting
    {
        string CallRingtone { get; }
        string SmsRingtone { get; }
        string NewmailRingtone { get; }
        string VoicemailRingtone { get; }
        string SentMailRingtone { get; }
        string SentTweetRingtone { get; }
        string CalendarAlartRingtone { get; }
        string ReminderAlertRingtone { get; }
        string FacebookPostRingtone { get; }
        string AirDropRingtone { get; }
        bool SilentVibrate { get; }
        bool RingVibrate { get; }
        bool LockSound { get; }
        bool KeyboardSound { get; }
    }

    public interface IBrightnessSetting
    {
    }

    public interface IDatetimeSetting
    {
    }

    public interface IDeviceSettings
    {
        ISoundSetting SoundSetting { get; }
    }

    /// <summary>
    /// The tones and sound switches of com.apple.springboard.plist. A tone is "system:Name", "texttone:Name" or "itunes:GUID".
    /// </summary>
    public class RingtonePrefs
    {
        public string CallRingtone { get; set; }
        public string SmsRingtone { get; set; }
        public string NewmailRingtone { get; set; }
        public string VoicemailRingtone { get; set; }
        public string SentMailRingtone { get; set; }
        public string CalendarAlartRingtone { get; set; }
        public string ReminderAlertRingtone { get; set; }
        public string SentTweetRingtone { get; set; }
        public string FacebookPostRingtone { get; set; }
        public string AirDropRingtone { get; set; }
        public bool SilentVibrate { get; set; }
        public bool RingVibrate { get; set; }
        public bool LockSound { get; set; }
        public bool KeyboardSound { get; set; }

        /// <summary>
        /// The preferences, or null when the file is missing. An unset tone is empty; an unset switch is on.
        /// </summary>
        public static RingtonePrefs FromFile(string fileName)
        {
            if (!File.Exists(fileName))
            {
                return null;
            }
            NSDictionary root = NSDictionary.FromFile(fileName);
            RingtonePrefs prefs = new RingtonePrefs();
            prefs.CallRingtone = root.TryGetValue("ringtone", string.Empty);
            prefs.SmsRingtone = root.TryGetValue("sms-sound-identifier", string.Empty);
            prefs.NewmailRingtone = root.TryGetValue("new-mail-sound-identifier", string.Empty);
            prefs.VoicemailRingtone = root.TryGetValue("voicemail-sound-identifier", string.Empty);
            prefs.SentMailRingtone = root.TryGetValue("sent-mail-sound-identifier", string.Empty);
            prefs.CalendarAlartRingtone = root.TryGetValue("calendar-alarm-sound-identifier", string.Empty);
            prefs.ReminderAlertRingtone = root.TryGetValue("reminder-alert-sound-identifier", string.Empty);
            prefs.SentTweetRingtone = root.TryGetValue("tweet-sent-sound-identifier", string.Empty);
            prefs.FacebookPostRingtone = root.TryGetValue("facebook-post-sound-identifier", string.Empty);
            prefs.AirDropRingtone = root.TryGetValue("airdrop-sound-identifier", string.Empty);
            prefs.SilentVibrate = root.TryGetValue("silent-vibrate", true);
            prefs.RingVibrate = root.TryGetValue("ring-vibrate", true);
            prefs.LockSound = root.TryGetValue("lock-unlock", true);
            prefs.KeyboardSound = root.TryGetValue("keyboard", true);
            return prefs;
        }
    }

    /// <summary>
    /// A custom tone of Ringtones.plist: {"Ringtones": {fileName: {"Name", "GUID", ...}}}.
    /// </summary>
    public class RingtoneInfo
    {
        public string FileName { get; set; }
        public string Name { get; set; }
        public string GUID { get; set; }

        /// <summary>
        /// The tones of the plist; none when it is missing.
        /// </summary>
        public static IEnumerable<RingtoneInfo> FromFile(string fileName)
        {
            List<RingtoneInfo> infos = new List<RingtoneInfo>();
            if (File.Exists(fileName))
            {
                NSDictionary tones = NSDictionary.FromFile(fileName).TryGetValue("Ringtones", new NSDictionary());
                foreach (KeyValuePair<string, object> tone in tones)
                {
                    NSDictionary info = tone.Value as NSDictionary;
                    if (info != null)
                    {
                        infos.Add(new RingtoneInfo { FileName = tone.Key, Name = info.TryGetString("Name"), GUID = info.TryGetString("GUID") });
                    }
                }
            }
            return infos;
        }
    }
}
