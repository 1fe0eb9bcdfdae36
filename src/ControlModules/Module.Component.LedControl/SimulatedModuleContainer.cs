/*
 * Builds the simulated module list from a master XML file, creating one SimulatedLedControlModule
 * per LedControlModuleFile child, whose text names a module file relative to the master file's
 * directory.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Win32;

namespace Agilent.Sa.Module.Control
{
internal class SimulatedModuleContainer : ModuleContainer
{
    string DirectoryPath = string.Empty;

    static string m_DefaultFilename = "simulatedLedControl.xml";

    internal SimulatedModuleContainer(string fileName)
    {
        int count = 0;
        // Must run before the loop because it sets DirectoryPath, which every module path is built
        // from.
        string simulationFilePath = GetSimulationXmlFilename(fileName);

        if  (File.Exists(simulationFilePath))
        {
            try
            {
                XmlDocument xmlReader = new XmlDocument();
                xmlReader.XmlResolver = null;
                xmlReader.Load(simulationFilePath);

                // find the top-level node
                XmlNode n = xmlReader.DocumentElement;

                // A root element with another name, or no root element, leaves the container empty
                // with no error logged.
                if ( (n != null) && (n.Name == "ArrayOfLedControlModule") )
                {
                    if (n.HasChildNodes)
                    {
                        foreach (XmlNode file in n.ChildNodes)
                        {
                            // Only matching children advance count, so enumerations stay 0, 1, 2
                            // even when other elements sit between them.
                            if (file.Name == "LedControlModuleFile")
                            {
                                // With the master in directory sim and child text mod0.xml, the
                                // module reads sim\mod0.xml.
                                string combinedPath = DirectoryPath + "\\" + file.InnerText;
                                LedControlModule mod = new SimulatedLedControlModule(count++, combinedPath);
                                Add(mod);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Only a master file that fails to load or parse reaches here; a bad module file
                // is logged in that module's own ErrorList.
                LogError("XML file read failure");
            }
        }
    }

    /// <summary>
    /// A null or empty name searches the working directory, then the registry HardwarePath; a given
    /// name is used only if it exists. An empty result logs an error, and the constructor then
    /// loads nothing.
    /// </summary>
    private string GetSimulationXmlFilename(string userFilename)
    {
        string path = string.Empty;

        // try filenames
        if (string.IsNullOrEmpty(userFilename))
        {
            // simulation file can reside in local directory or hardware installation directory
            RegistryKey rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\AGILENT\\SA\\PHYSICS");
            string simPath1 = System.Environment.CurrentDirectory + "\\" + m_DefaultFilename;
            string simPath2 = string.Empty;

            if (rk != null)
            {
                // HardwarePath is joined with no separator added, so the file is found only if the
                // value ends in a backslash.
                simPath2 = (string)rk.GetValue("HardwarePath") + m_DefaultFilename;
            }

            if (File.Exists(simPath1))
            {
                path = simPath1;
            }
            else if (File.Exists(simPath2))
            {
                path = simPath2;
            }
        }
        // take user defined directory and filename
        else if (File.Exists(userFilename))
        {
            path = userFilename;
        }

        // set the directory for this file (used later, for module filenames)
        if (path != string.Empty)
        {
            DirectoryPath = Path.GetDirectoryName(path);
        }
        else
        {
            LogError("Simulation master file not found");
        }

        return path;
    }
}
}
