/*
 * Drives one PCI module's LED through a named hardware latch: the constructor binds the latch, and
 * DoLedBlink, called from the base LedBlink under the global mutex, writes a status code to it.
 */
using System;
using Microsoft.Win32;

namespace Agilent.Sa.Module.Control
{
// Derived PCI leaf
internal class PciLedControlModule : LedControlModule
{
    /// <summary>
    /// Chains to the full constructor with assembly suffix 0.
    /// </summary>
    internal PciLedControlModule(int enumeration, int busNumber, int deviceNumber)
        : this(enumeration, busNumber, deviceNumber, 0)
    {
    }

    internal PciLedControlModule(int enumeration, int busNumber, int deviceNumber, int assemblySuffix)
        : base(enumeration)
    {
        // Set before the hardware checks, so an invalid module still carries the bus and device
        // numbers that GetCurrentModule matches on.
        m_BusNumber = busNumber;
        m_DeviceNumber = deviceNumber;
        m_AssemblySuffix = assemblySuffix;

        IsValid = true;

        if (!HardwareProxy.HardwareManagerProxy.HardwareBuilt())
        {
            LogError("Hardware error, hardware control not available.");
            IsValid = false;

            return;
        }

        // Enumeration 2 gives the latch name "DIF SS_LED_BLINK_2"; Bind throws when no latch has
        // that name, which lands in the catch below.
        try
        {
            // generate the latch name
            m_LedControlLatch = new ManagedLatch("DIF SS_LED_BLINK_" + enumeration.ToString());
            m_LedControlLatch.Bind();
        }
        catch (Exception)
        {
            LogError("Hardware error, hardware control not available.");
            IsValid = false;

            return;
        }

        if ((null != m_LedControlLatch) && (false == m_LedControlLatch.Bound))
        {
            IsValid = false;
        }
    }
    private ManagedLatch m_LedControlLatch;

    protected override void DoLedBlink(LedStatus status)
    {
        // Code must match definitions in FPGA
        uint value = 0x0;

        // Maps status to latch code: Off 0, On 1, Blink 2, and QuickBlink or any other value 3.
        if (LedStatus.Off == status)
        {
            value = 0x0;
        }
        else if (LedStatus.On == status)
        {
            value = 0x1;
        }
        else if (LedStatus.Blink == status)
        {
            value = 0x2;
        }
        else
        {
            value = 0x3;
        }

        if (!m_LedControlLatch.Set(value))
        {
            LogError("Write error, hardware failure; write failure");
        }
    }
}
}
