using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.IO;

namespace TimeTrackerSetup
{
    /// <summary>
    /// The setup module that the TimeTracker button loads: it starts the time log of the active project,
    /// which WallUpdater then keeps on every model change.
    /// </summary>
    public class ThisApplication
    {
        public void Execute(ExternalCommandData commandData, string addinPath, ElementSet elements)
        {
            Document doc = commandData.Application.ActiveUIDocument.Document;

            // A project that was never saved has no path, so there is nowhere to put its log.
            string fileNavPath = doc.PathName;
            if (fileNavPath == "")
            {
                return;
            }

            // Same path as WallUpdater reads: the model's path without its extension, plus
            // "_TimeTracker.txt". An existing log is left as it is.
            string timeTrackerlogFilePath = Path.ChangeExtension(fileNavPath, null) + "_TimeTracker.txt";
            if (File.Exists(timeTrackerlogFilePath))
            {
                return;
            }

            DateTime dt = DateTime.Now;
            string sDate = dt.Date.ToString("d");
            string LastActivityTime = dt.ToString("HH:mm:ss");

            // A fresh log, as WallUpdater writes it: logging on, a 10-minute idle limit, today at 00:00:00.
            TextWriter tw1 = new StreamWriter(timeTrackerlogFilePath, true);

            tw1.WriteLine("on");
            tw1.WriteLine("00:10:00");
            tw1.WriteLine("   Datum    $ Last activity $ Working Time");
            tw1.WriteLine(sDate + " $   " + LastActivityTime + "    $ #" + "00:00:00");
            tw1.WriteLine("------------------------------------------");
            tw1.WriteLine("                         sum:  " + "00:00:00");

            tw1.Close();
        }
    }
}
