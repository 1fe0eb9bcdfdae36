using System;
using System.Collections;
using System.IO;
using Microsoft.Win32;
using HardwareProxy;

namespace Agilent.Sa.Module.Control
{
internal class PciModuleContainer : ModuleContainer
{
    // the name and XML parsing filename for the device
    static string m_DeviceName = "NarrowBandDIF";
    static string m_DeviceFilename = "deviceLedControl.xml";

    internal PciModuleContainer()
    {
        // no hardware areas currently, assemble paths to proper location
        string[] areas = new string[0];
        // An empty path means no file was found. The container then stays empty and no error is
        // logged.
        string hardwarePath = GetHardwareXmlPath();

        if (hardwarePath != string.Empty)
        {
            // Any failure is swallowed without logging; modules added before it stay in the
            // container.
            try
            {
                // read the XML file
                HardwareManagerProxy.Build(hardwarePath, areas, false, 0);
                ArrayList assemblies = HardwareManagerProxy.GetAssemblyInfoList();
                int moduleCount = 0;

                // find all the building blocks in the device chain
                if (assemblies.Count > 0)
                {
                    // Modules are named NarrowBandDIF_0, NarrowBandDIF_1 and so on, and discovery
                    // stops at the first missing number. With only _0 and _2 present, one module
                    // is added.
                    while (Contains(assemblies, m_DeviceName + '_' + moduleCount.ToString()))
                    {
                        // Bus and device numbers are read from the list position equal to the
                        // count, so the assembly list order must follow the numbering.
                        int busNumber = ((AssemblyInfo)assemblies[moduleCount]).BusNumber;
                        int deviceNumber = ((AssemblyInfo)assemblies[moduleCount]).DeviceNumber;

                        // the next count
                        LedControlModule mod = new PciLedControlModule(moduleCount++, busNumber, deviceNumber);

                        Add(mod);
                    }
                }
            }
            catch (Exception) { }
        }
    }

    private bool Contains (ArrayList assemblies, string id)
    {
        bool isMatch = false;

        // iterate the components (fragments) to find match
        for (int i=0; i<assemblies.Count; i++)
        {
            // The comparison is exact and case-sensitive; the first match ends the search.
            string matchId = ((AssemblyInfo)assemblies[i]).AssemblyId;
            
            if (matchId == id)
            {
                // match found
                isMatch = true;
                break;
            }
        }

        return isMatch;
    }

    private string GetHardwareXmlPath()
    {
        string path = string.Empty;

        // device.xml file can reside in local directory or hardware installation directory
        RegistryKey rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\AGILENT\\SA\\PHYSICS");
        // The current directory takes precedence over the registry location.
        string hardPath1 = System.Environment.CurrentDirectory + "\\" + m_DeviceFilename;
        string hardPath2 = string.Empty;

        if  (rk != null)
        {
            // HardwarePath is prefixed as-is, so it must end with a separator. If the value is
            // missing, this becomes the bare filename, relative to the current directory.
            hardPath2 = (string)rk.GetValue("HardwarePath") + m_DeviceFilename;
        }

        // device.xml file is stored local directory
        if (File.Exists(hardPath1))
        {
            path = hardPath1;
        }
        // device.xml file is stored in hardware installation directory
        else if (File.Exists(hardPath2))
        {
            path = hardPath2;
        }

        return path;
    }
}
}
