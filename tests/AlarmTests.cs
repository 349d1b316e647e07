using System.Linq;
using Xunit;

namespace ZALRELIN.Device.iCloudBackup.Tests
{
    public class AlarmTests
    {
        private static string[] LoadAlarms(BackupFixture fixture, bool loaded = true)
        {
            AlarmClockList alarms = (AlarmClockList)fixture.Open().AlarmClockManager.Alarms;
            Assert.Equal(loaded, alarms.Load(null, null).WaitTaskDone());
            return alarms.Select(a => a.Label + " " + a.Hour + ":" + a.Minutes + " " + a.Repeat + " " + a.Snooze).ToArray();
        }

        [Fact]
        public void ListsTheAlarmsOfMobileTimerPlist()
        {
            using (var fixture = new BackupFixture("11.4"))
            {
                fixture.AddPlist("HomeDomain", "Library/Preferences/com.apple.mobiletimer.plist", "<plist version=\"1.0\"><dict><key>Alarms</key><array>" +
                    "<dict><key>title</key><string>Wake up</string><key>hour</key><integer>7</integer><key>minute</key><integer>30</integer>" +
                    "<key>daySetting</key><integer>31</integer><key>allowsSnooze</key><true/></dict>" +
                    "<dict><key>title</key><string>Nap</string><key>hour</key><integer>14</integer><key>minute</key><integer>5</integer>" +
                    "<key>daySetting</key><integer>0</integer><key>allowsSnooze</key><false/></dict></array></dict></plist>");

                Assert.Equal(new[] { "Wake up 7:30 Monday, Tuesday, Wednesday, Thursday, Friday True", "Nap 14:5 None False" }, LoadAlarms(fixture));
            }
        }

        [Fact]
        public void ListsTheAlarmsOfMobileTimerdPlistFromIOS12()
        {
            using (var fixture = new BackupFixture("12.1"))
            {
                fixture.AddPlist("HomeDomain", "Library/Preferences/com.apple.mobiletimerd.plist", "<plist version=\"1.0\"><dict><key>MTAlarms</key><dict>" +
                    "<key>MTAlarms</key><array><dict><key>$MTAlarm</key><dict><key>MTAlarmTitle</key><string>Gym</string><key>MTAlarmHour</key><integer>6</integer>" +
                    "<key>MTAlarmMinute</key><integer>45</integer><key>MTAlarmRepeatSchedule</key><integer>96</integer><key>MTAlarmAllowsSnooze</key><true/>" +
                    "</dict></dict></array></dict></dict></plist>");

                Assert.Equal(new[] { "Gym 6:45 Saturday, Sunday True" }, LoadAlarms(fixture));
            }
        }

        [Fact]
        public void BackupWithoutAlarmPlistLoadsNothing()
        {
            using (var fixture = new BackupFixture())
            {
                Assert.Empty(LoadAlarms(fixture, false));
            }
        }
    }
}
