/*
 * Tests the LED library on the hardware path, with a device description written into a fresh
 * temporary working directory for each test. One test expects the modules to come from the file's
 * assemblies, and each LED status to land in module 0's latch as its code 0 to 3. It also expects
 * module 1, whose latch is absent, to report errors. The other tests expect an empty container
 * when there is no file, and a ManagedLatch that binds by name and returns what was written.
 */
using System;
using System.IO;
using Agilent.Sa.Module.Control;
using Xunit;

// LedControl.Instance, the hardware stand-in and the working directory are process-wide
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class PciTests
{
    // module 1's latch is missing; module 0's latch holds four elements
    const string Device = @"<Device>
  <Assembly Id='NarrowBandDIF_0' BusNumber='3' DeviceNumber='0' />
  <Assembly Id='NarrowBandDIF_1' BusNumber='4' DeviceNumber='1' />
  <Latch Name='DIF SS_LED_BLINK_0' NumberOfBytes='4' NumberOfElements='4' />
</Device>";

    // a new working directory, holding the device file when given
    internal static string InNewDirectory(string fileName, string contents)
    {
        // A GUID name gives each call a directory of its own.
        string directory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        Directory.CreateDirectory(directory);

        if (fileName != null)
        {
            File.WriteAllText(Path.Combine(directory, fileName), contents);
        }

        // The tests locate the device file through the working directory, which is why parallel
        // runs are switched off above.
        Environment.CurrentDirectory = directory;
        return directory;
    }

    [Fact]
    public void LedControlDrivesEachModuleLatch()
    {
        InNewDirectory("deviceLedControl.xml", Device);
        // The flag is static and lasts across tests in the process, so it is reset here to take
        // the hardware path.
        LedControl.Simulated = false;

        Assert.Equal(new[] { 3, 4 }, LedControl.Instance.Modules.ConvertAll(m => m.BusNumber));
        Assert.Equal(new[] { 0, 1 }, LedControl.Instance.Modules.ConvertAll(m => m.DeviceNumber));
        // Bus 3 belongs to device 0 only, so the pair (3, 1) matches no module.
        Assert.Null(LedControl.Instance.GetCurrentModule(3, 1));

        LedControlModule module = (LedControlModule)LedControl.Instance.GetCurrentModule(3, 0);
        ManagedLatch latch = new ManagedLatch("DIF SS_LED_BLINK_0");
        latch.Bind();
        LedStatus[] codes = { LedStatus.Off, LedStatus.On, LedStatus.Blink, LedStatus.QuickBlink };

        // The index is the expected latch value: Off 0, On 1, Blink 2, QuickBlink 3.
        for (uint code = 0; code < codes.Length; code++)
        {
            module.LedBlink(codes[code]);
            Assert.Equal(code, latch.Value);
            Assert.Equal(codes[code], module.GetLedStatus());
        }

        // No latch named for module 1 exists, so this blink expects two errors: one for the
        // unavailable hardware and one for the failed write.
        ILedControlModule unbound = LedControl.Instance.GetCurrentModule(4, 1);
        unbound.LedBlink(LedStatus.On);
        Assert.Equal(new[] {
            "Error in SecureStorage, Module 1: Hardware error, hardware control not available.",
            "Error in SecureStorage, Module 1: Write error, hardware failure; write failure" },
            LedControl.Instance.ErrorList);
    }

    [Fact]
    public void NoDeviceFileGivesNoModules()
    {
        InNewDirectory(null, null);
        // With no deviceLedControl.xml present, the container is expected to be empty rather than
        // to throw.
        Assert.Empty(new PciModuleContainer());
    }

    [Fact]
    public void ManagedLatchBindsByNameAndKeepsArrays()
    {
        InNewDirectory("deviceLedControl.xml", Device);
        // The container is built before binding, so that the latches named in the file exist.
        new PciModuleContainer();

        // Assert.Throws needs exactly Exception, not a subclass, for an unknown latch name.
        Assert.Throws<Exception>(() => new ManagedLatch("DIF SS_LED_BLINK_1").Bind());

        ManagedLatch latch = new ManagedLatch();
        latch.Bind("DIF SS_LED_BLINK_0");
        uint[] written = { 7, 8, 9, 10 };
        uint[] read = new uint[4];
        // Four values fill the four-element latch exactly.
        Assert.True(latch.Set(written));
        Assert.True(latch.Get(read));
        Assert.Equal(written, read);
    }
}
