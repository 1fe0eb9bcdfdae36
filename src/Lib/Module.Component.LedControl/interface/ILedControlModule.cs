using Microsoft.Win32;
using System.Security.Principal;
using System.Security.AccessControl;

namespace Agilent.Sa.Module.Control
{
/// <summary>
/// The ILedControlModule interface
/// </summary>
public interface ILedControlModule
{
    /// <summary>
    /// Gets the bus number
    /// </summary>
    int BusNumber { get; }

    /// <summary>
    /// Gets the device number
    /// </summary>
    int DeviceNumber { get; }

    /// <summary>
    /// Gets the assembly suffix
    /// </summary>
    int AssemblySuffix { get; }

    /// <summary>
    /// Toggle the state of the rear panel LEDs
    /// </summary>
    /// <param name="status">LED Statue (On, Off, Blink)</param>
    void LedBlink(LedStatus status);
}
}
