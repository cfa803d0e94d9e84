// Stand-in for the Revit host program, doing Revit's part for the add-in and no more: it starts the
// updater application named in the add-in's manifest, opens a project, presses the TimeTracker button,
// makes model changes, shuts down and prints the project's time log.
// Usage: Revit.exe <TimeTracker.dll> <project.rvt> [TimeTracker|change]...
using System;
using System.IO;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Revit
{
    class Program
    {
        static void Main(string[] args)
        {
            Assembly addin = Assembly.LoadFrom(args[0]);
            // The ClientId of the updater's entry in TimeTracker.addin.
            UIControlledApplication application = new UIControlledApplication(new AddInId(new Guid("fb43df87-c8be-4161-810c-e8f266c6e717")));
            IExternalApplication updaterApplication = (IExternalApplication)Activator.CreateInstance(addin.GetType("RENTERA.TimeTrackerRun", true));
            updaterApplication.OnStartup(application);

            Document doc = new Document(Path.GetFullPath(args[1]));
            for (int i = 2; i < args.Length; i++)
            {
                if (args[i] == "TimeTracker")
                {
                    // The class that the button's PushButtonData names.
                    IExternalCommand command = (IExternalCommand)Activator.CreateInstance(addin.GetType("RENTERA.InvokeTimeTracker", true));
                    string message = "";
                    command.Execute(new ExternalCommandData(new UIApplication(new UIDocument(doc))), ref message, new ElementSet());
                }
                else if (args[i] == "change")
                {
                    ElementId[] none = new ElementId[0];
                    UpdaterRegistry.ReportChange(new UpdaterData(doc, none, new[] { new ElementId(1) }, none));
                }
                else
                {
                    Console.Error.WriteLine("unknown word: " + args[i]);
                }
            }

            updaterApplication.OnShutdown(application);

            string log = Path.ChangeExtension(doc.PathName, null) + "_TimeTracker.txt";
            Console.WriteLine(File.Exists(log) ? File.ReadAllText(log) : "no time log at " + log);
        }
    }
}
