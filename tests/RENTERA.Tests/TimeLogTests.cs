using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.IO;
using System.Threading;
using Xunit;

namespace RENTERA.Tests
{
    public class TimeLogTests
    {
        public const string Header = "   Datum    $ Last activity $ Working Time";
        public const string Separator = "------------------------------------------";
        public const string Sum = "                         sum:  ";

        [Fact]
        public void ChangesReachTheLogFromOnStartupUntilOnShutdown()
        {
            // Log layout: on or off, idle limit, header, one line per day, separator, sum of all
            // days.
            string[] yesterday = { "on", "00:10:00", Header, Day(-1, "17:00:00", "02:00:00"), Separator, Sum + "2:00:00" };
            string project = Project(yesterday);
            UIControlledApplication application = new UIControlledApplication(new AddInId(Guid.NewGuid()));
            IExternalApplication run = new TimeTrackerRun();

            // Report goes through UpdaterRegistry, so the change reaches the log only while the
            // updater is registered; finally unregisters it even on failure.
            run.OnStartup(application);
            try
            {
                Report(project);
            }
            finally
            {
                run.OnShutdown(application);
            }
            Assert.StartsWith(DateTime.Today.ToString("d") + " $", Log(project)[4]);

            WriteLog(project, yesterday);
            // After OnShutdown the same report must leave the log unchanged.
            Report(project);
            Assert.Equal(yesterday, Log(project));
        }

        [Fact]
        public void SameDayGapUnderTheIdleLimitIsAddedToTodayAndToTheSum()
        {
            TimeSpan last = LastActivity();
            // The gap of at most 4 minutes stays under the 10-minute idle limit.
            string project = Project("on", "00:10:00", Header, Day(-1, "17:00:00", "02:00:00"), Day(0, last.ToString(), "01:00:00"), Separator, Sum + "3:00:00");

            Change(project);

            string[] log = Log(project);
            // Now is read back from the log, since the updater takes the time itself.
            TimeSpan now = TimeSpan.Parse(log[4].Split('$')[1]);
            Assert.Equal(7, log.Length);
            // Example: last 10:00:00, now 10:03:00 gives 01:03:00 for today and 3:03:00 for the
            // sum.
            Assert.Equal(Day(0, now.ToString(), (TimeSpan.FromHours(1) + now - last).ToString()), log[4]);
            Assert.Equal(Sum + (TimeSpan.FromHours(3) + now - last).ToString(@"h\:mm\:ss"), log[6]);
        }

        [Fact]
        public void SameDayGapAtOrOverTheIdleLimitOnlyMovesTheLastActivity()
        {
            TimeSpan last = LastActivity();
            // The idle limit is set to the gap itself, so it is reached by the time the updater
            // runs.
            TimeSpan gap = TimeSpan.FromSeconds((int)DateTime.Now.TimeOfDay.TotalSeconds) - last;
            string project = Project("on", gap.ToString(), Header, Day(0, last.ToString(), "01:00:00"), Separator, Sum + "1:00:00");

            Change(project);

            string[] log = Log(project);
            Assert.Equal(6, log.Length);
            Assert.Equal(Day(0, log[3].Split('$')[1].Trim(), "01:00:00"), log[3]);
            // At least, because seconds can pass before the updater runs.
            Assert.True(TimeSpan.Parse(log[3].Split('$')[1]) >= last + gap);
            Assert.Equal(Sum + "1:00:00", log[5]);
        }

        [Fact]
        public void NewDayKeepsYesterdayAndStartsTodayWithTheSumOfAllDays()
        {
            LastActivity();
            // 1:30:00 plus 2:00:00 makes the 3:30:00 sum, which today's new line must keep.
            string project = Project("on", "00:10:00", Header, Day(-2, "18:00:00", "01:30:00"), Day(-1, "17:00:00", "02:00:00"), Separator, Sum + "3:30:00");

            Change(project);

            string[] log = Log(project);
            Assert.Equal(new[] { Day(-2, "18:00:00", "01:30:00"), Day(-1, "17:00:00", "02:00:00") }, new[] { log[3], log[4] });
            Assert.Equal(Day(0, log[5].Split('$')[1].Trim(), "00:00:00"), log[5]);
            Assert.Equal(new[] { Separator, Sum + "3:30:00" }, new[] { log[6], log[7] });
        }

        [Fact]
        public void OffOrNoLogLeavesEverythingAsItWas()
        {
            string off = Project("off", "00:10:00", Header, Day(-1, "17:00:00", "02:00:00"), Separator, Sum + "2:00:00");
            string[] before = Log(off);
            // No log beside this project, and a family file: neither may gain a log nor be
            // changed.
            string none = Path.Combine(NewFolder(), "house.rvt");
            string family = Path.Combine(NewFolder(), "chair.rfa");
            File.WriteAllText(family, "model");

            Change(off);
            Change(none);
            Change(family);

            Assert.Equal(before, Log(off));
            Assert.Empty(Directory.GetFiles(Path.GetDirectoryName(none)));
            Assert.Equal(new[] { family }, Directory.GetFiles(Path.GetDirectoryName(family)));
            Assert.Equal("model", File.ReadAllText(family));
        }

        [Fact]
        public void UnreadableFileGetsAFreshHeaderAppendedAndAnUnreadableLogIsLeftAsItWas()
        {
            string project = Project("broken");
            // "2h" does not parse as a time, so the updater throws FormatException and must leave
            // the file as it was.
            string[] edited = { "on", "00:10:00", Header, Day(-1, "17:00:00", "2h"), Separator, Sum + "2:00:00" };
            string editedProject = Project(edited);

            Change(project);
            Assert.Throws<FormatException>(() => Change(editedProject));

            Assert.Equal(edited, Log(editedProject));

            string[] log = Log(project);
            // The unreadable line is kept and a fresh block is appended after it.
            Assert.Equal(new[] { "broken", "on", "00:10:00", Header }, new[] { log[0], log[1], log[2], log[3] });
            Assert.Equal(Day(0, log[4].Split('$')[1].Trim(), "00:00:00"), log[4]);
            Assert.Equal(new[] { Separator, Sum + "00:00:00" }, new[] { log[5], log[6] });
        }

        public static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "rentera-" + Guid.NewGuid());
            Directory.CreateDirectory(dir);
            return dir;
        }

        // WallUpdater reads DateTime.Now: waits out the last seconds of a day so that the test and the
        // updater see the same date, and returns a last activity today, up to 4 minutes ago.
        static TimeSpan LastActivity()
        {
            while (DateTime.Now.TimeOfDay > new TimeSpan(23, 59, 50))
                Thread.Sleep(1000);
            // Cut to whole seconds, as the log writes times.
            TimeSpan now = TimeSpan.FromSeconds((int)DateTime.Now.TimeOfDay.TotalSeconds);
            // Before 00:04:00 midnight is used, so the activity still falls today.
            return now < TimeSpan.FromMinutes(4) ? TimeSpan.Zero : now - TimeSpan.FromMinutes(4);
        }

        static string Day(int daysFromToday, string lastActivity, string workingTime)
        {
            return DateTime.Today.AddDays(daysFromToday).ToString("d") + " $   " + lastActivity + "    $ #" + workingTime;
        }

        static string Project(params string[] logLines)
        {
            string project = Path.Combine(NewFolder(), "house.rvt");
            WriteLog(project, logLines);
            return project;
        }

        static void WriteLog(string project, string[] logLines)
        {
            // Example: house.rvt gives house_TimeTracker.txt in the same folder.
            File.WriteAllLines(Path.ChangeExtension(project, null) + "_TimeTracker.txt", logLines);
        }

        static string[] Log(string project)
        {
            return File.ReadAllLines(Path.ChangeExtension(project, null) + "_TimeTracker.txt");
        }

        static UpdaterData Modified(string project)
        {
            ElementId[] none = new ElementId[0];
            // One changed element; the other two id lists are empty.
            return new UpdaterData(new Document(project), none, new[] { new ElementId(1) }, none);
        }

        static void Report(string project)
        {
            UpdaterRegistry.ReportChange(Modified(project));
        }

        static void Change(string project)
        {
            // Calls the updater directly, without registration.
            new WallUpdater(new AddInId(Guid.NewGuid())).Execute(Modified(project));
        }
    }
}
