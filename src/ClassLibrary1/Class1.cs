using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Xml.Linq;
using Microsoft.Win32;
using Xceed.Wpf.Toolkit.PropertyGrid;
using Ookii.Dialogs.Wpf;
using System.Windows.Forms;

namespace ClassLibrary1
{
    public class PlaceholderClass 
    {
        public PlaceholderClass()
        {

        }
    }

    /// <summary>
    /// Lets the setup run this installer's Install and Uninstall.
    /// </summary>
    [RunInstaller(true)]
    public class Installer1 : System.Configuration.Install.Installer
    {
        private string myAddinDLL = "TimeTracker";

        private System.ComponentModel.IContainer components = null;

        public Installer1()
        { InitializeComponent(); }

        public override void Uninstall(System.Collections.IDictionary stateSaver)
        {
            
            string myAddinPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Autodesk\Revit\Addins";
            bool addinDirExist = Directory.Exists(myAddinPath);
            RegistryKey sKEY = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            // An absent key is passed over, so the manifests are removed all the same.
            sKEY.DeleteSubKeyTree(@"SOFTWARE\Wow6432Node\RENTERA\Revit API RENTERA TimeTracker 2024", false);
            
            if (addinDirExist)
            {
                try
                {
                    string[] profileFolders = Directory.GetDirectories(myAddinPath);

                    foreach (string str in profileFolders)
                    {
                        // File.Delete does not throw for a missing file, so version folders
                        // without a manifest are passed over.
                        File.Delete(str + "\\" + myAddinDLL + ".addin");
                    }

                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        public override void Install(System.Collections.IDictionary stateSaver)
        {
            RegistryKey sKEY = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            // Stores the full names of the helper assemblies as loaded by this installer, so the
            // recorded versions match the shipped libraries.
            RegistryKey productKEY = sKEY.CreateSubKey(@"SOFTWARE\Wow6432Node\RENTERA\Revit API RENTERA TimeTracker 2024", RegistryKeyPermissionCheck.ReadWriteSubTree);
            productKEY.SetValue("XceedVersion", typeof(Xceed.Wpf.Toolkit.PropertyGrid.PropertyGrid).Assembly.FullName);
            productKEY.SetValue("OokiiVersion", typeof(CredentialDialog).Assembly.FullName);
            productKEY.Close();
            sKEY.Close();

            string myAddinPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Autodesk\Revit\Addins" ;
            bool addinDirExist = Directory.Exists(myAddinPath);
            // A newly created directory has no version folders, so in that case no manifest is
            // written.
            if (!addinDirExist)
                Directory.CreateDirectory(myAddinPath);

            XElement Rvt2020addin = new XElement("AddIn", new XAttribute("Type", "Application"));
            Rvt2020addin.Add(new XElement("Name", ("Application " + myAddinDLL)));
            // The targetdir parameter must be passed and must end with a path separator, because
            // it is joined directly: "C:\Apps\TT\" gives "C:\Apps\TT\TimeTracker.dll". A missing
            // parameter makes Trim throw before any manifest is written.
            Rvt2020addin.Add(new XElement("Assembly", (Context.Parameters["targetdir"].Trim() + myAddinDLL + ".dll")));
            Rvt2020addin.Add(new XElement("FullClassName", "RENTERA.AppTimeTracker"));
            Rvt2020addin.Add(new XElement("ClientId", "0cfdf7e8-122c-4fc3-b3bf-b8e3edbe2049"));
            Rvt2020addin.Add(new XElement("VendorId", "vendor.example"));
            Rvt2020addin.Add(new XElement("VendorDescription", "Jane Doe, jane.doe@vendor.example, vendor.example"));
            XElement xRevitAddins2 = new XElement("RevitAddIns");
            xRevitAddins2.Add(Rvt2020addin);

            // The updater entry points at the same assembly with another class, and needs its own
            // ClientId so the two entries stay distinct.
            XElement Rvt2020update = new XElement("AddIn", new XAttribute("Type", "Application"));
            Rvt2020update.Add(new XElement("Name", "Application Updater"));
            Rvt2020update.Add(new XElement("Assembly", (Context.Parameters["targetdir"].Trim() + myAddinDLL + ".dll")));
            Rvt2020update.Add(new XElement("FullClassName", "RENTERA.TimeTrackerRun"));
            Rvt2020update.Add(new XElement("ClientId", "fb43df87-c8be-4161-810c-e8f266c6e717"));
            Rvt2020update.Add(new XElement("VendorId", "vendor.example"));
            Rvt2020update.Add(new XElement("VendorDescription", "Jane Doe, jane.doe@vendor.example, vendor.example"));
            xRevitAddins2.Add(Rvt2020update);


            try
            {
                string[] profileFolders = Directory.GetDirectories(myAddinPath);

                foreach (string str in profileFolders)
                {
                    // The same manifest goes into every version folder and overwrites any existing
                    // TimeTracker.addin there, so both entries load in each installed version of
                    // the application.
                    new XDocument(xRevitAddins2).Save(str + "\\" + myAddinDLL + ".addin");
                }

            }
            catch (Exception ex)
            {
                // The error is only shown, not rethrown, so setup carries on even if some
                // manifests were not saved.
                System.Windows.Forms.MessageBox.Show(ex.Message);
            }

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
