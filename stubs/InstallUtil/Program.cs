// Stand-in for the setup's custom action: runs the [RunInstaller(true)] installers of an assembly, handing
// them the /name=value parameters (such as /targetdir=), or uninstalls them with /u.
// Usage: InstallUtil.exe [/u] [/name=value]... <assembly>
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Reflection;

namespace InstallUtil
{
    class Program
    {
        static int Main(string[] args)
        {
            bool uninstall = false;
            // Built here, since Mono's InstallContext does not split "/name=value" arguments.
            InstallContext context = new InstallContext(null, new string[0]);
            string assemblyPath = null;
            foreach (string arg in args)
            {
                if (arg == "/u")
                    uninstall = true;
                else if (arg.StartsWith("/") && arg.Contains("="))
                    context.Parameters[arg.Substring(1, arg.IndexOf('=') - 1)] = arg.Substring(arg.IndexOf('=') + 1);
                else
                    assemblyPath = arg;
            }

            foreach (Type type in Assembly.LoadFrom(assemblyPath).GetExportedTypes())
            {
                if (!typeof(Installer).IsAssignableFrom(type) || !TypeDescriptor.GetAttributes(type).Contains(RunInstallerAttribute.Yes))
                    continue;
                Installer installer = (Installer)Activator.CreateInstance(type);
                installer.Context = context;
                try
                {
                    if (uninstall)
                        installer.Uninstall(new Hashtable());
                    else
                        installer.Install(new Hashtable());
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(type.FullName + ": " + ex.Message);
                    return 1;
                }
                Console.WriteLine((uninstall ? "Uninstalled " : "Installed ") + type.FullName);
            }
            return 0;
        }
    }
}
