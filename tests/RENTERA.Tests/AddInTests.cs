using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.IO;
using Xunit;

namespace RENTERA.Tests
{
    public class AddInTests
    {
        [Fact]
        public void RibbonPanelReturnsSettingsOfRenteraAlsoWhenBothExist()
        {
            UIControlledApplication a = new UIControlledApplication(new AddInId(Guid.NewGuid()));

            // Two instances on one application: the second call has to find the existing Settings
            // panel, because creating a panel or tab that is already there throws.
            RibbonPanel first = new AppTimeTracker().ribbonPanel(a);
            RibbonPanel second = new AppTimeTracker().ribbonPanel(a);

            Assert.Equal("Settings", first.Name);
            Assert.Same(first, second);
            Assert.Single(a.GetRibbonPanels("RENTERA"));
        }

        [Fact]
        public void TimeTrackerButtonStartsTheLogOfASavedProjectOnce()
        {
            string dir = TimeLogTests.NewFolder();
            string log = Path.Combine(dir, "house_TimeTracker.txt");

            Press(Path.Combine(dir, "house.rvt"));

            string[] lines = File.ReadAllLines(log);
            Assert.Equal(6, lines.Length);
            Assert.Equal(new[] { "on", "00:10:00", TimeLogTests.Header }, new[] { lines[0], lines[1], lines[2] });
            // The middle column holds the time of the press, so only both ends are checked.
            Assert.StartsWith(DateTime.Today.ToString("d") + " $   ", lines[3]);
            Assert.EndsWith("    $ #00:00:00", lines[3]);
            Assert.Equal(new[] { TimeLogTests.Separator, TimeLogTests.Sum + "00:00:00" }, new[] { lines[4], lines[5] });

            // A log that already exists must not be restarted, so a second press leaves this
            // content as it is.
            File.WriteAllText(log, "on\n");
            Press(Path.Combine(dir, "house.rvt"));
            Assert.Equal("on\n", File.ReadAllText(log));
        }

        [Fact]
        public void TimeTrackerButtonWritesNoLogForAnUnsavedProject()
        {
            // An empty log path would make the module throw.
            Press("");
        }

        static void Press(string projectPath)
        {
            // Builds the chain from command data down to a Document saved at projectPath.
            ExternalCommandData commandData = new ExternalCommandData(new UIApplication(new UIDocument(new Document(projectPath))));
            string message = "";
            Assert.Equal(Result.Succeeded, new InvokeTimeTracker().Execute(commandData, ref message, new ElementSet()));
        }
    }
}
