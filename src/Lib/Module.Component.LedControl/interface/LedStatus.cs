/*
 * Rear-panel LED states passed to LedBlink and held by each module.
 */
namespace Agilent.Sa.Module.Control
{
[System.Flags]
public enum LedStatus
{
    On = 0,
    Off = 1,
    Blink = 2,
    QuickBlink = 3
}
}
