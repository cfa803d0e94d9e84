// Stand-in for Autodesk Revit's API (RevitAPI.dll), namespaces Autodesk.Revit.UI, .UI.Events and .Attributes:
// only the members that the add-in calls, plus the constructors the stand-in host (stubs/Revit) needs.
using System;
using System.Collections.Generic;
using System.Windows.Media;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public enum Result
    {
        Failed = -1,
        Succeeded = 0,
        Cancelled = 1
    }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public class UIDocument
    {
        public UIDocument(Document document)
        {
            Document = document;
        }

        public Document Document { get; }
    }

    public class UIApplication
    {
        public UIApplication(UIDocument activeUIDocument)
        {
            ActiveUIDocument = activeUIDocument;
        }

        public UIDocument ActiveUIDocument { get; }
    }

    public class ExternalCommandData
    {
        public ExternalCommandData(UIApplication application)
        {
            Application = application;
        }

        public UIApplication Application { get; }
    }

    /// <summary>
    /// Keeps the ribbon it is given: creating a tab or a panel that is already there throws.
    /// </summary>
    public class UIControlledApplication
    {
        readonly Dictionary<string, List<RibbonPanel>> tabs = new Dictionary<string, List<RibbonPanel>>();

        public UIControlledApplication(AddInId activeAddInId)
        {
            ActiveAddInId = activeAddInId;
        }

        public AddInId ActiveAddInId { get; }

        public event EventHandler<Events.ApplicationClosingEventArgs> ApplicationClosing;

        public void CreateRibbonTab(string tabName)
        {
            tabs.Add(tabName, new List<RibbonPanel>());
        }

        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            if (tabs[tabName].Exists(p => p.Name == panelName))
                throw new ArgumentException("A panel named " + panelName + " is already there.");
            RibbonPanel panel = new RibbonPanel(panelName);
            tabs[tabName].Add(panel);
            return panel;
        }

        public List<RibbonPanel> GetRibbonPanels(string tabName)
        {
            return new List<RibbonPanel>(tabs[tabName]);
        }
    }

    public class RibbonPanel
    {
        public RibbonPanel(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public RibbonItem AddItem(RibbonItemData itemData)
        {
            // Ignores itemData and returns a bare PushButton with no name or text, unlike Revit,
            // which builds the button the data describes on this panel.
            return new PushButton();
        }
    }

    public abstract class RibbonItemData
    {
    }

    public class PushButtonData : RibbonItemData
    {
        public PushButtonData(string name, string text, string assemblyName, string className)
        {
        }
    }

    public abstract class RibbonItem
    {
        public string ToolTip { get; set; }
    }

    public class PushButton : RibbonItem
    {
        // Held as object: Mono can't load a class with a field of a WPF type.
        object largeImage;

        public ImageSource LargeImage
        {
            get { return (ImageSource)largeImage; }
            set { largeImage = value; }
        }

        /// <summary>
        /// Does nothing in this stub, while Revit attaches the help to the button.
        /// </summary>
        public void SetContextualHelp(ContextualHelp help)
        {
        }
    }

    public enum ContextualHelpType
    {
        Url
    }

    public class ContextualHelp
    {
        public ContextualHelp(ContextualHelpType helpType, string helpPath)
        {
        }
    }
}

namespace Autodesk.Revit.UI.Events
{
    public class ApplicationClosingEventArgs : EventArgs
    {
    }

    public class IdlingEventArgs : EventArgs
    {
    }
}

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode
    {
        Manual
    }

    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode)
        {
        }
    }
}
