// Stand-in for Autodesk Revit's API (RevitAPI.dll), namespace Autodesk.Revit.DB: only the members that the
// add-in calls, plus what the stand-in host (stubs/Revit) needs to open a project and report model changes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// A project, known by the path of its file; an unsaved project has an empty path.
    /// </summary>
    public class Document
    {
        public Document(string pathName)
        {
            PathName = pathName;
            Title = Path.GetFileNameWithoutExtension(pathName);
        }

        public string PathName { get; }
        public string Title { get; }
    }

    public class ElementId
    {
        public ElementId(int id)
        {
        }
    }

    public class ElementSet
    {
    }

    public abstract class Binding
    {
    }

    public class ChangeType
    {
    }

    public class Element
    {
        public static ChangeType GetChangeTypeAny()
        {
            return new ChangeType();
        }

        public static ChangeType GetChangeTypeElementAddition()
        {
            return new ChangeType();
        }

        public static ChangeType GetChangeTypeElementDeletion()
        {
            return new ChangeType();
        }
    }

    public enum BuiltInCategory
    {
        OST_Walls,
        OST_Doors,
        OST_Windows,
        OST_Floors
    }

    public abstract class ElementFilter
    {
    }

    public class ElementCategoryFilter : ElementFilter
    {
        public ElementCategoryFilter(BuiltInCategory category)
        {
        }
    }

    public enum ChangePriority
    {
        DoorsOpeningsWindows
    }

    public class AddInId
    {
        public AddInId(Guid id)
        {
            Id = id;
        }

        public Guid Id { get; }
    }

    /// <summary>
    /// Equal by value, so an id made anew for the same add-in and Guid finds the registered updater.
    /// </summary>
    public class UpdaterId
    {
        public UpdaterId(AddInId addInId, Guid guid)
        {
            AddInId = addInId;
            Guid = guid;
        }

        public AddInId AddInId { get; }
        public Guid Guid { get; }

        public override bool Equals(object obj)
        {
            UpdaterId other = obj as UpdaterId;
            return other != null && other.AddInId.Id == AddInId.Id && other.Guid == Guid;
        }

        public override int GetHashCode()
        {
            return AddInId.Id.GetHashCode() ^ Guid.GetHashCode();
        }
    }

    public interface IUpdater
    {
        void Execute(UpdaterData data);
        string GetAdditionalInformation();
        ChangePriority GetChangePriority();
        UpdaterId GetUpdaterId();
        string GetUpdaterName();
    }

    /// <summary>
    /// One model change: the document and the ids of the elements added, modified and deleted.
    /// </summary>
    public class UpdaterData
    {
        readonly Document document;
        readonly ICollection<ElementId> added, modified, deleted;

        public UpdaterData(Document document, ICollection<ElementId> added, ICollection<ElementId> modified, ICollection<ElementId> deleted)
        {
            this.document = document;
            this.added = added;
            this.modified = modified;
            this.deleted = deleted;
        }

        public Document GetDocument()
        {
            return document;
        }

        public ICollection<ElementId> GetAddedElementIds()
        {
            return added;
        }

        public ICollection<ElementId> GetModifiedElementIds()
        {
            return modified;
        }

        public ICollection<ElementId> GetDeletedElementIds()
        {
            return deleted;
        }
    }

    /// <summary>
    /// Keeps the registered updaters by id, with their triggers. ReportChange is the host's side: it runs
    /// every registered updater that has a trigger.
    /// </summary>
    public static class UpdaterRegistry
    {
        static readonly Dictionary<UpdaterId, IUpdater> updaters = new Dictionary<UpdaterId, IUpdater>();
        static readonly Dictionary<UpdaterId, List<KeyValuePair<ElementFilter, ChangeType>>> triggers =
            new Dictionary<UpdaterId, List<KeyValuePair<ElementFilter, ChangeType>>>();

        public static void RegisterUpdater(IUpdater updater)
        {
            updaters.Add(updater.GetUpdaterId(), updater);
            triggers.Add(updater.GetUpdaterId(), new List<KeyValuePair<ElementFilter, ChangeType>>());
        }

        public static void AddTrigger(UpdaterId id, ElementFilter filter, ChangeType change)
        {
            triggers[id].Add(new KeyValuePair<ElementFilter, ChangeType>(filter, change));
        }

        public static void UnregisterUpdater(UpdaterId id)
        {
            updaters.Remove(id);
            triggers.Remove(id);
        }

        public static void ReportChange(UpdaterData data)
        {
            foreach (KeyValuePair<UpdaterId, IUpdater> item in updaters.ToList())
            {
                if (triggers[item.Key].Count > 0)
                {
                    // As Revit does, an updater's error is reported by the updater's name, and the
                    // change goes on.
                    try
                    {
                        item.Value.Execute(data);
                    }
                    catch (Exception ex)
                    {
                        Console.Error.WriteLine("Updater '" + item.Value.GetUpdaterName() + "' has experienced a problem: " + ex.Message);
                    }
                }
            }
        }
    }
}
