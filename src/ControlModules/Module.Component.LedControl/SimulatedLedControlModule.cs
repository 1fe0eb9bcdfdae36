/*
 * Builds a simulated module from its own XML file, reading bus number, device number and assembly
 * suffix from elements under LedControlModule.
 */
using System;
using System.Xml;
using Microsoft.Win32;
using System.Xml.Serialization;


namespace Agilent.Sa.Module.Control
{
// Derived simulated leaf
internal class SimulatedLedControlModule : LedControlModule
{
    internal SimulatedLedControlModule(int enumeration, string filename)
        : base(enumeration)
    {
        try
        {
            XmlDocument xmlReader = new XmlDocument();
            xmlReader.XmlResolver = null;
            xmlReader.Load(filename);

            // A missing file, a missing element (null node) or non-integer text all throw, so
            // IsValid ends false and an error is logged.
            m_BusNumber = int.Parse(xmlReader.SelectSingleNode("LedControlModule/BusNumber").InnerText);
            m_DeviceNumber = int.Parse(xmlReader.SelectSingleNode("LedControlModule/DeviceNumber").InnerText);
            m_AssemblySuffix = int.Parse(xmlReader.SelectSingleNode("LedControlModule/AssemblySuffix").InnerText);

            IsValid = true;
        }
        catch (Exception)
        {
            LogError("Module file read failure: " + filename);
            IsValid = false;
        }
    }
}
}
