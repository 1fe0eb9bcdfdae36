using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO.Pipes;
using System.Reflection;

namespace Agilent.Sa.Module.Control
{
// the top of the hierarchy of Hardware Configurations
// the container cannot hold itself, can compute its size from its list of Modules
internal class ModuleContainer : List<ILedControlModule>
{
    /// <summary>
    /// Holds errors from building the container, prefixed "Error in LedControl: ". Each module
    /// keeps its own list separately.
    /// </summary>
    public List<string> ErrorList
    {
        get { return m_ErrorList; }
    }

    protected void LogError(string error)
    {
        string id = "Error in LedControl: ";
        m_ErrorList.Add(id + error);
    }

    protected List<string> m_ErrorList = new List<string>();
}
}
