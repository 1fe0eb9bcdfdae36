using System;
using System.Collections.Generic;

namespace Agilent.Sa.Module.Control
{
public sealed class LedControl
{
    /// <summary>
    /// Shared by every caller. The instance itself holds no data; all state is static.
    /// </summary>
    static volatile LedControl m_Instance;
    static ModuleContainer m_Modules;
    static object m_SyncRoot = new Object();
    static bool m_HardwareBuilt = false;

    // properties for LedControl
    public static bool Simulated { get; set; }
    public static string SimulationFilename { get; set; }

    LedControl()
    {
        m_HardwareBuilt = false;
    }

    // singleton factory method LedControl.Instance.<some method>
    public static LedControl Instance
    {
        get
        {
            // This is double-checked creation. Because m_Instance is volatile, a second thread
            // cannot see a half-built instance.
            if (m_Instance == null)
            {
                lock (m_SyncRoot)
                {
                    if (m_Instance == null)
                    {
                        m_Instance = new LedControl();
                    }
                }
            }

            // Storage is built once, on the first Instance read. Simulated and SimulationFilename
            // must be set before then, because later changes are not picked up.
            if (!m_HardwareBuilt)
            {
                m_HardwareBuilt = true;
                SetupStorage();
            }

            return m_Instance;
        }
    }

    // accessors for the modules of the LedControl
    public List<ILedControlModule> Modules
    {
        get { return m_Modules; }
    }

    public List<string> ErrorList
    {
        get
        {
            // Each read returns a new list: a snapshot of the container's errors followed by each
            // module's errors.
            List<string> localErrorList = new List<string>();

            // errors from the construction of m_Modules
            if (m_Modules != null)
            {
                // errors from building the container
                localErrorList.AddRange(m_Modules.ErrorList);

                // errors from setting and getting assembly error status
                foreach (LedControlModule module in m_Modules)
                {
                    localErrorList.AddRange(module.ErrorList);
                }
            }

            return localErrorList;
        }
    }

#region helper methods
    static void SetupStorage()
    {
        if (!Simulated)
        {
            m_Modules = new PciModuleContainer();
        }
        else
        {
            m_Modules = new SimulatedModuleContainer(SimulationFilename);
        }
    }

    // retrieve the valid LedControl Module
    public ILedControlModule GetCurrentModule(int busNumber, int deviceNumber)
    {
        // search for a match
        foreach (ILedControlModule module in m_Modules)
        {
            // The first module matching both numbers wins. If none match, the method returns null.
            if (module.BusNumber == busNumber && module.DeviceNumber == deviceNumber)
            {
                return module;
            }
        }

        // if no match, return null
        return null;
    }
#endregion
}
}
