/*
 * Runs the time tracker's setup logic from a separate module. It reads
 * Resources\TimeTrackerSetup.dll beside this assembly into memory, loads it, and finds a class
 * named ThisApplication, matched without regard to case. The first such class is created with its
 * parameterless constructor, and its Execute method is called by reflection with the command data,
 * this add-in's path and the element set. The command reports success even when no class matches;
 * exceptions from reading, loading or the invoked method go on to Revit.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;
using System.Runtime.CompilerServices;

namespace RENTERA
{
    [TransactionAttribute(TransactionMode.Manual)]
    public class InvokeTimeTracker : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            string thisAssemblyPath = Assembly.GetExecutingAssembly().Location;
            string dllpath = Path.GetDirectoryName(thisAssemblyPath) + "\\Resources\\TimeTrackerSetup.dll";
            string className = "ThisApplication";

            // payload Dll from Resources
            byte[] dllBytes = File.ReadAllBytes(dllpath);
            // Loading from bytes leaves the DLL file on disk unlocked, so it can be replaced while
            // Revit runs; each button press loads a fresh copy of the assembly.
            Assembly assembly = Assembly.Load(dllBytes);

            IEnumerable<Type> types = GetTypesSafely(assembly);


            foreach (Type item in types)
            {
                if (item.IsClass)
                {
                    if (item.Name.ToLower() == className.ToLower())
                    {
                        object instance = Activator.CreateInstance(item);
                        // The arguments must match the Execute signature in the loaded module. The
                        // second argument is this add-in's own path.
                        object[] args = new object[] { commandData, thisAssemblyPath, elements };
                        item.InvokeMember("Execute",
                            BindingFlags.InvokeMethod,
                            null,
                            instance,
                            args);

                        break;
                    }

                }
            }
            return Result.Succeeded;
        }
        private static IEnumerable<Type> GetTypesSafely(Assembly assembly)
        {
            IEnumerable<Type> availableTypes;
            try
            {
               availableTypes = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
                {
                    // ReflectionTypeLoadException.Types holds null for each type that failed to
                    // load, so only the loadable types are kept for the search.
                    availableTypes = e.Types.Where(x => x != null);
                }
                return availableTypes;
        }

    }

}
