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
    }
}
}
