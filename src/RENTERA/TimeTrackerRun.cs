/*
 * Keeps a working-time log for each model, and the log advances whenever elements change. At
 * startup, TimeTrackerRun registers a WallUpdater with change, addition and deletion triggers in
 * every category Revit accepts; at shutdown it unregisters that updater by the same id. On each
 * triggered change, WallUpdater.Execute reads the log beside the model, adds the time since the
 * last activity if it is shorter than the idle limit, and rewrites the day line, separator and
 * running sum at the file's end.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace RENTERA
{
    class TimeTrackerRun : IExternalApplication
    {
        public Result OnStartup(UIControlledApplication application)
        {
            WallUpdater updater = new WallUpdater(application.ActiveAddInId);
            UpdaterRegistry.RegisterUpdater(updater);

            // Each enum value gets three triggers on the same updater id. Values that
            // ElementCategoryFilter or AddTrigger reject throw, and the empty catch skips just
            // that category so the rest still register.
            Array builtInCat = Enum.GetValues(typeof(BuiltInCategory));

            foreach (BuiltInCategory item in builtInCat)
            {
                try
                {
                    ElementFilter filter = new ElementCategoryFilter(item);
                    UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), filter, Element.GetChangeTypeAny());
                    UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), filter, Element.GetChangeTypeElementAddition());
                    UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), filter, Element.GetChangeTypeElementDeletion());
                }
                catch { }
            }
                return Result.Succeeded;
        }
        public Result OnShutdown(UIControlledApplication application)
        {
            // A fresh instance yields the same UpdaterId as the registered one, because the id is
            // built from the add-in id and a fixed Guid, so this removes the updater added at
            // startup.
            WallUpdater updater = new WallUpdater(application.ActiveAddInId);
            UpdaterRegistry.UnregisterUpdater(updater.GetUpdaterId());

            return Result.Succeeded;
        }

    }
    

    public class WallUpdater : IUpdater
    {
        static AddInId m_appId;
        static UpdaterId m_updaterId;

        public int pocet = 0;

        public WallUpdater(AddInId id)
        {
            m_appId = id;
            m_updaterId = new UpdaterId(m_appId, new Guid("718e006c-159b-46b7-b57e-bc31713a2655"));
        }

        /// <summary>
        /// Revit calls this for each committed change that matches a trigger, so activity is
        /// recorded only while the model is edited, and each call rereads the whole log.
        /// </summary>
        public void Execute(UpdaterData data)
        {


           Document doc = data.GetDocument();

            pocet++;

            int modification = data.GetModifiedElementIds().Count()+ data.GetAddedElementIds().Count()+ data.GetDeletedElementIds().Count();

            if (modification > 0)
            {
                pocet++;
            }

            // dateTime
            DateTime dt = DateTime.Now;

            // Today's date in the current culture's short pattern. sd0 parses it back to today at
            // midnight and is later compared, as a string, with the date on the last day line to
            // decide whether that line is today's.
            string sDate = dt.Date.ToString("d");

            DateTime sd0 = DateTime.Parse(sDate);

            // path
            string projectName = doc.Title;
            string fileNavPath = doc.PathName;
            // The log takes the model's path without its extension, plus "_TimeTracker.txt", so it is
            // never the model file itself, whatever its extension or case.
            string timeTrackerlogFilePath = Path.ChangeExtension(fileNavPath, null) + "_TimeTracker.txt";


            // last l.a. time
            string LastActivityTime = dt.ToString("HH:mm:ss");
            TimeSpan time0 = TimeSpan.Parse(LastActivityTime);

            // read from first line if off

            try
            {
                // A missing or empty log, or any read error, also returns here, so the updater
                // never creates a log from nothing.
                var timeTrakerLog = File.ReadAllLines(timeTrackerlogFilePath).ToList();
                var onOff = timeTrakerLog[0];
                if (onOff == "off")
                {
                    return;
                }
            }
            catch { return; }




            try
            {
                var timeTrakerLog = File.ReadAllLines(timeTrackerlogFilePath).ToList();

                // read from line seven in txt file: need to countt all lines first and then read last 3
                string  lineSD = timeTrakerLog[timeTrakerLog.Count() -3];

                // read the idle time limit from the second line

                string time = timeTrakerLog[1];
                TimeSpan limitTimeToAlert = TimeSpan.Parse(time);

                // datum 
                int index = lineSD.IndexOf("$");
                int length = lineSD.Length - index;
                // Day lines read date $   HH:mm:ss    $ #working; the text before the first $ is
                // the date, and skipping the $ and three spaces below lands on the time.
                string s_datum = lineSD.Remove(index, length);
                DateTime date0 = DateTime.Parse(s_datum);

                // Late activity Time
                int index01 = lineSD.IndexOf("$")+4;
                string s0 = lineSD.Remove(0,index01);
                int index02 = s0.IndexOf(" ");
                int length02 = s0.Length - index02;
                string s_LateActTime = s0.Remove(index02, length02);
                TimeSpan LateActivityTime = TimeSpan.Parse(s_LateActTime);



                // workingTim now
              
                int index1 = lineSD.IndexOf("#");
                int startIndex = index1 + 1;

                string s1Brfore = lineSD.Remove(0, startIndex);
                 DateTime workingTimeBefore = DateTime.Parse(s1Brfore);

                //load last time
                TimeSpan gapTime = time0 - LateActivityTime;
                
                // what will be added
                TimeSpan workingNow1 = TimeSpan.Parse(s1Brfore);
                TimeSpan newWorkingTime = workingNow1;

                // Example: last activity at 14:00:00 and now 14:04:00 give a gap of 00:04:00,
                // under a 00:10:00 limit, so 01:15:00 becomes 01:19:00. A 00:12:00 gap leaves
                // 01:15:00, dropping the idle stretch.
                if (gapTime < limitTimeToAlert)
                {
                    newWorkingTime = workingNow1 + gapTime;
                }
                else
                {
                    newWorkingTime = workingNow1;
                }

                // ----- compute gabtime in all file for sum

                TimeSpan sumTime = TimeSpan.Zero;
                // Adds the working time of every line holding #, including the old value on
                // today's line; the on/off, limit, header, separator and sum lines have no # and
                // are skipped.
                foreach (var line in timeTrakerLog)

                {
                    if (line.Contains("#"))
                    {
                        int cIndex = line.IndexOf("#");
                        int dIndex = cIndex + 1;
                        string lineTime = line.Remove(0, dIndex);
                        TimeSpan lineTime1 = TimeSpan.Parse(lineTime);
                        sumTime = sumTime + lineTime1;

                    }
                    else
                    {
                        continue;
                    }


                }
                // sum 
                if (sd0.ToString() == date0.ToString())
                {
                    // Only the increment is added, since the loop already counted today's old
                    // value.
                    sumTime = sumTime + (newWorkingTime - workingNow1);
                }

                //TimeSpan 
                string sumTotalOut = ((int)sumTime.TotalHours).ToString() + sumTime.ToString(@"\:mm\:ss");


                // append in file  or start new line
                if (sd0.ToString() == date0.ToString())
                {
                    // Every WriteAllLines starts from the same snapshot, so the file ends as the
                    // snapshot minus its last three lines (day line, separator, sum), which are
                    // then appended with the new values.
                    var lineToRemove = File.ReadAllLines(timeTrackerlogFilePath);
                    File.WriteAllLines(timeTrackerlogFilePath, lineToRemove.Take(lineToRemove.Count() - 1));
                    File.WriteAllLines(timeTrackerlogFilePath, lineToRemove.Take(lineToRemove.Count() - 2));
                    File.WriteAllLines(timeTrackerlogFilePath, lineToRemove.Take(lineToRemove.Count() - 3));
                    TextWriter tw1 = new StreamWriter(timeTrackerlogFilePath, true);

                    // This layout must match the parsing above: $ and three spaces before the
                    // time, and # directly before the working time.
                    tw1.WriteLine(sDate + " $   " + LastActivityTime + "    $ #" + newWorkingTime.ToString());
                    tw1.WriteLine("------------------------------------------" );
                    tw1.WriteLine("                         sum:  " + sumTotalOut);

                    tw1.Close();
                }
                else
                {
                    // On a new day only the separator and sum are dropped, keeping the previous
                    // day's line; the new line starts at 00:00:00 and the sum still carries all
                    // earlier days.
                    var lineToRemove = File.ReadAllLines(timeTrackerlogFilePath);
                    File.WriteAllLines(timeTrackerlogFilePath, lineToRemove.Take(lineToRemove.Count() - 1));
                    File.WriteAllLines(timeTrackerlogFilePath, lineToRemove.Take(lineToRemove.Count() - 2));
                    TextWriter tw1 = new StreamWriter(timeTrackerlogFilePath, true);

                    tw1.WriteLine(sDate + " $   " + LastActivityTime + "    $ #" + "00:00:00");
                    tw1.WriteLine("------------------------------------------");
                    tw1.WriteLine("                         sum:  " + sumTotalOut);

                    tw1.Close();

                }

            }

            // start a new log in case the file cannot be read as a log
            catch
            {
                 // A log that already holds day lines is left as it is, and the error goes on to
                 // Revit, which reports the updater's failure to the user.
                 if (File.ReadAllLines(timeTrackerlogFilePath).Any(line => line.Contains("#")))
                 {
                     throw;
                 }

                 // Else appends a fresh header with logging on and a 10-minute idle limit after
                 // whatever content the file already holds.
                 TextWriter tw1 = new StreamWriter(timeTrackerlogFilePath, true);

                    // The first line is the on/off switch read above and the second is the idle
                    // limit, so their order must not change.
                    tw1.WriteLine("on");
                    tw1.WriteLine("00:10:00");
                    tw1.WriteLine("   Datum    $ Last activity $ Working Time");
                    tw1.WriteLine(sDate + " $   " + LastActivityTime + "    $ #" + "00:00:00");
                    tw1.WriteLine("------------------------------------------");
                    tw1.WriteLine("                         sum:  " + "00:00:00");

                    tw1.Close();

            }
           

        }

        /// <summary>
        /// write some text info
        /// </summary>
        /// <returns></returns>
        public string GetAdditionalInformation()
        {
            return "Time tracker:will create txt file with record of time spend on project";
        }
        /// <summary>
        /// gives the priority
        /// </summary>
        /// <returns></returns>
        public ChangePriority GetChangePriority()
        {
            // Revit runs updaters grouped by change priority; this one runs with the doors,
            // openings and windows group.
            return ChangePriority.DoorsOpeningsWindows;
        }
        /// <summary>
        /// gives the updater ID
        /// </summary>
        /// <returns></returns>
        public UpdaterId GetUpdaterId()
        {
            return m_updaterId;
        }
        /// <summary>
        /// gives the updater name
        /// </summary>
        /// <returns></returns>
        public string GetUpdaterName()
        {
            return "Time Tracker";
        }
    }
}
