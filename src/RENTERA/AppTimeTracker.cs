/*
 * Adds a TimeTracker button to the Settings panel of the RENTERA ribbon tab when Revit starts, and
 * creates the tab and panel if they are missing. The button runs the RENTERA.InvokeTimeTracker
 * command from this same assembly. It shows a tooltip and a contextual help page, and takes its
 * large icon from Resources\TimeTrackerSetup.png in the assembly's folder.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI;
using System;
using System.IO;
using System.Reflection;
using System.Windows.Media.Imaging;
using Binding = Autodesk.Revit.DB.Binding;

namespace RENTERA
{
    class AppTimeTracker : IExternalApplication
    {
        /// <summary>
        /// The last PushButtonData argument must be the full name of an IExternalCommand in the
        /// assembly at thisAssemblyPath; Revit looks it up only when the button is clicked.
        /// </summary>
        public Result OnStartup(UIControlledApplication a)
        {
            // Create a custom ribbon tab
            RibbonPanel ribbonPanel = this.ribbonPanel(a);

            // path of this assembly
            string thisAssemblyPath = Assembly.GetExecutingAssembly().Location;

            // create push button
            PushButtonData b0 = new PushButtonData("Button0", "TimeTracker", thisAssemblyPath, "RENTERA.InvokeTimeTracker");
            // PushButton pushbutton
            PushButton pushButton0 = ribbonPanel.AddItem(b0) as PushButton;
            pushButton0.ToolTip = "Time tracker will create txt file with record of time spend on project";
            // contextual help
            var contextualHelp = new ContextualHelp(ContextualHelpType.Url, "https://rentera.example/#TimeTracker");
            pushButton0.SetContextualHelp(contextualHelp);



            // --------------
            //icon files

            string pushButton0logo = Path.GetDirectoryName(thisAssemblyPath) + "\\Resources\\TimeTrackerSetup.png";
            // new Uri needs an absolute path, which the assembly's folder supplies, so the icon
            // must sit in a Resources folder beside the DLL.
            Uri logo0Uri = new Uri(pushButton0logo);
            BitmapImage logo0 = new BitmapImage(logo0Uri);
            pushButton0.LargeImage = logo0;

            a.ApplicationClosing += new EventHandler<ApplicationClosingEventArgs>(a_ApplicationClosing);
            return Result.Succeeded;

        }

        private void a_Idling(object sender, IdlingEventArgs e)
        {
            
            
        }

        private void a_ApplicationClosing(object sender, Autodesk.Revit.UI.Events.ApplicationClosingEventArgs e)
        {
        }

        /// <summary>
        /// Returns the "Settings" panel on the "RENTERA" tab, or null if no panel of that name is
        /// found.
        /// </summary>
        public RibbonPanel ribbonPanel(UIControlledApplication a)
        {
            // Return Ribbon Panel if it was created
            string tabName = "RENTERA";
            RibbonPanel ribbonPanel = null;
            try
            {
                // Revit throws when a tab of this name already exists; the empty catch lets the
                // existing tab be reused instead of failing startup.
                a.CreateRibbonTab(tabName);
            }
            catch { }

            try
            {
                // A panel name that already exists throws the same way, and the lookup below then
                // returns the existing panel.
                a.CreateRibbonPanel(tabName, "Settings");
            }
            catch { }


            // look in panel if there a is panel created
            var allpanels = a.GetRibbonPanels(tabName);
            foreach (RibbonPanel p0 in allpanels)
            {
                if (p0.Name == "Settings")
                {
                    ribbonPanel = p0;
                }
            }

            
            return ribbonPanel;
        }

        public Result OnShutdown(UIControlledApplication a)
        {
            return Result.Succeeded;
        }
    }
}
