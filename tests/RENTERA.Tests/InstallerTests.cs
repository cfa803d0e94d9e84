using ClassLibrary1;
using Microsoft.Win32;
using System;
using System.Collections;
using System.Configuration.Install;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace RENTERA.Tests
{
    // Works in CommonApplicationData (/usr/share under Mono) and HKLM, and removes its Autodesk folder and
    // RENTERA key there before and after each test.
    public class InstallerTests : IDisposable
    {
        /// <summary>
        /// The Wow6432Node path is named outright while the key is opened in the 64-bit view.
        /// </summary>
        const string Key = @"SOFTWARE\Wow6432Node\RENTERA\Revit API RENTERA TimeTracker 2024";
        static readonly string Autodesk = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Autodesk");
        static readonly string Addins = Path.Combine(Autodesk, "Revit", "Addins");

        public InstallerTests()
        {
            // Cleans up first as well, so a folder or key left by an aborted run cannot decide the
            // outcome.
            Dispose();
        }

        public void Dispose()
        {
            if (Directory.Exists(Autodesk))
                Directory.Delete(Autodesk, true);
            // false: no throw when the key is not there.
            Registry().DeleteSubKeyTree(@"SOFTWARE\Wow6432Node\RENTERA", false);
        }

        [Fact]
        public void InstallWritesBothEntriesIntoEveryVersionFolderAndUninstallRemovesThem()
        {
            Directory.CreateDirectory(Path.Combine(Addins, "2023"));
            Directory.CreateDirectory(Path.Combine(Addins, "2024"));

            Setup("/opt/tt/").Install(new Hashtable());

            foreach (string version in new[] { "2023", "2024" })
            {
                XElement[] addins = XDocument.Load(Path.Combine(Addins, version, "TimeTracker.addin")).Root.Elements("AddIn").ToArray();
                // The expected paths are targetdir followed directly by TimeTracker.dll.
                Assert.Equal(new[] { "/opt/tt/TimeTracker.dll", "/opt/tt/TimeTracker.dll" }, addins.Select(x => (string)x.Element("Assembly")));
                Assert.Equal(new[] { "RENTERA.AppTimeTracker", "RENTERA.TimeTrackerRun" }, addins.Select(x => (string)x.Element("FullClassName")));
                Assert.Equal(new[] { "0cfdf7e8-122c-4fc3-b3bf-b8e3edbe2049", "fb43df87-c8be-4161-810c-e8f266c6e717" }, addins.Select(x => (string)x.Element("ClientId")));
            }
            RegistryKey key = Registry().OpenSubKey(Key);
            // Compared with the full names of the referenced assemblies, so the test follows
            // whichever versions are referenced.
            Assert.Equal(typeof(Xceed.Wpf.Toolkit.PropertyGrid.PropertyGrid).Assembly.FullName, key.GetValue("XceedVersion"));
            Assert.Equal(typeof(Ookii.Dialogs.Wpf.CredentialDialog).Assembly.FullName, key.GetValue("OokiiVersion"));

            // Uninstall needs no targetdir.
            Setup(null).Uninstall(new Hashtable());

            Assert.Null(Registry().OpenSubKey(Key));
            Assert.Empty(Directory.GetFiles(Path.Combine(Addins, "2023")).Concat(Directory.GetFiles(Path.Combine(Addins, "2024"))));
        }

        [Fact]
        public void InstallWithoutAddinsFolderMakesItWithNoManifest()
        {
            Setup("/opt/tt/").Install(new Hashtable());

            // The Addins folder exists afterwards, but without a version folder no manifest is
            // written.
            Assert.Empty(Directory.GetFileSystemEntries(Addins));
        }

        [Fact]
        public void InstallWithoutTargetdirThrowsBeforeAnyManifest()
        {
            Directory.CreateDirectory(Path.Combine(Addins, "2024"));

            Assert.ThrowsAny<Exception>(() => Setup(null).Install(new Hashtable()));
            // The 2024 folder stays empty, so the check on targetdir comes before any write.
            Assert.Empty(Directory.GetFiles(Path.Combine(Addins, "2024")));
        }

        [Fact]
        public void UninstallWithoutTheKeyStillRemovesTheManifests()
        {
            Directory.CreateDirectory(Path.Combine(Addins, "2024"));
            File.WriteAllText(Path.Combine(Addins, "2024", "TimeTracker.addin"), "<RevitAddIns />");

            Setup(null).Uninstall(new Hashtable());

            Assert.False(File.Exists(Path.Combine(Addins, "2024", "TimeTracker.addin")));
        }

        static RegistryKey Registry()
        {
            return RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
        }

        // As the setup's custom action runs it, with /targetdir= given.
        static Installer1 Setup(string targetdir)
        {
            Installer1 installer = new Installer1();
            // No log file and no arguments; targetdir is set afterwards as a parameter.
            installer.Context = new InstallContext(null, new string[0]);
            if (targetdir != null)
                installer.Context.Parameters["targetdir"] = targetdir;
            return installer;
        }
    }
}
