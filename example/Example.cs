/*
 * Reads a bus number, a device number and an LED status name from the command line. With a fourth
 * argument of "simulated" it switches the LED library to simulation, and a fifth argument sets the
 * master file. It then lists every module it finds, sets the LED of the module matching the bus
 * and device, and prints the errors the library gathered.
 */
using System;
using System.IO;
using Agilent.Sa.Module.Control;

// A caller's part: Example.exe BUS DEVICE STATUS [simulated [FILE]]
class Example
{
    static int Main(string[] args)
    {
        if (args.Length < 3)
        {
            Console.WriteLine("Usage: Example.exe BUS DEVICE STATUS [simulated [FILE]]");
            return 1;
        }

        // int.Parse throws on text that is not a number, and nothing here catches it.
        int busNumber = int.Parse(args[0]);
        int deviceNumber = int.Parse(args[1]);
        // The true argument makes the match ignore case, so "blink" gives LedStatus.Blink; a name
        // that is no member throws.
        LedStatus status = (LedStatus)Enum.Parse(typeof(LedStatus), args[2], true);

        if (args.Length > 3 && args[3] == "simulated")
        {
            // The static switches are set here, before LedControl.Instance is first read below.
            LedControl.Simulated = true;

            if (args.Length > 4)
            {
                // the library finds the module files beside the master file
                LedControl.SimulationFilename = Path.GetFullPath(args[4]);
            }
        }

        foreach (ILedControlModule module in LedControl.Instance.Modules)
        {
            Console.WriteLine("Module: bus {0}, device {1}, assembly suffix {2}", module.BusNumber, module.DeviceNumber, module.AssemblySuffix);
        }

        ILedControlModule current = LedControl.Instance.GetCurrentModule(busNumber, deviceNumber);

        // Null means no module has this exact bus and device pair.
        if (current == null)
        {
            Console.WriteLine("No module at bus {0}, device {1}", busNumber, deviceNumber);
        }
        else
        {
            current.LedBlink(status);
            Console.WriteLine("LED of bus {0}, device {1} set to {2}", busNumber, deviceNumber, status);
        }

        foreach (string error in LedControl.Instance.ErrorList)
        {
            Console.WriteLine(error);
        }

        // Exit code 0 is returned even when errors were printed above.
        return 0;
    }
}
