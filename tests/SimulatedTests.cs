/*
 * Runs the LED library in simulation. It checks the modules built from the default master file
 * beside the test binaries, and the errors reported for a missing master, a malformed master and a
 * master naming an absent module file. One test holds the shared module mutex on the test thread,
 * so a blink on a second thread times out, and then checks that the mutex works again afterwards.
 */
using System;
using System.IO;
using System.Threading;
using Agilent.Sa.Module.Control;
using Xunit;

public class SimulatedTests
{
    [Fact]
    public void DefaultFileGivesItsModules()
    {
        // the default simulation files are copied beside the tests
        Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
        // Null selects the default master file, found through the working directory set above.
        SimulatedModuleContainer modules = new SimulatedModuleContainer(null);

        Assert.Equal(new[] { 5, 6 }, modules.ConvertAll(m => m.BusNumber));
        Assert.Equal(new[] { 0, 1 }, modules.ConvertAll(m => m.DeviceNumber));
        // The assembly suffixes are expected to be 0 and 1, the same as the device numbers.
        Assert.Equal(new[] { 0, 1 }, modules.ConvertAll(m => m.AssemblySuffix));

        LedControlModule module = (LedControlModule)modules[1];
        Assert.True(module.IsValid);
        module.LedBlink(LedStatus.Blink);
        Assert.Equal(LedStatus.Blink, module.GetLedStatus());
        Assert.Empty(modules.ErrorList);
        Assert.Empty(module.ErrorList);
    }

    [Fact]
    public void WaiterTimingOutLeavesTheHolderItsMutex()
    {
        Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
        LedControlModule module = (LedControlModule)new SimulatedModuleContainer(null)[0];

        // Runs one blink on a new thread and waits for it to finish with Join. It returns the
        // exception the blink threw, or null if there was none.
        Exception BlinkOnAnotherThread(LedStatus status)
        {
            Exception exception = null;
            Thread thread = new Thread(() => exception = Record.Exception(() => module.LedBlink(status)));
            thread.Start();
            thread.Join();
            return exception;
        }

        // this thread holds the mutex while a blink on another thread waits 10 seconds and times out
        LedControlModule.GlobalMutex.Lock();
        // The mutex belongs to this thread, so the other thread's blink throws TimeoutException.
        Assert.IsType<TimeoutException>(BlinkOnAnotherThread(LedStatus.On));
        // The thread that locked the mutex unlocks it.
        LedControlModule.GlobalMutex.Unlock();

        // The timeout is thrown, not recorded, so the mutex's ErrorList stays empty.
        Assert.Empty(LedControlModule.GlobalMutex.ErrorList);
        // Once the mutex is released, a second thread can take it, so this blink succeeds.
        Assert.Null(BlinkOnAnotherThread(LedStatus.Blink));
        Assert.Equal(LedStatus.Blink, module.GetLedStatus());
    }

    [Fact]
    public void UnreadableFilesAreReported()
    {
        // A missing master file is reported in ErrorList rather than thrown.
        Assert.Equal(new[] { "Error in LedControl: Simulation master file not found" },
            new SimulatedModuleContainer("/nonexistent/simulatedLedControl.xml").ErrorList);

        string directory = PciTests.InNewDirectory("master.xml", "not XML");
        Assert.Equal(new[] { "Error in LedControl: XML file read failure" },
            new SimulatedModuleContainer(Path.Combine(directory, "master.xml")).ErrorList);

        File.WriteAllText(Path.Combine(directory, "master.xml"),
            "<ArrayOfLedControlModule><LedControlModuleFile>missing.xml</LedControlModuleFile></ArrayOfLedControlModule>");
        // The master still yields a module at index 0 for the absent file, but that module is
        // invalid.
        LedControlModule module = (LedControlModule)new SimulatedModuleContainer(Path.Combine(directory, "master.xml"))[0];
        Assert.False(module.IsValid);
        // The expected message joins the directory and the file name with a backslash.
        Assert.Equal("Error in SecureStorage, Module 0: Module file read failure: " + directory + "\\missing.xml",
            Assert.Single(module.ErrorList));
    }
}
