// Stands in for the instrument's hardware layer (HardwareProxy): no PCI assembly or FPGA latch is driven.
// It reads the device description XML and keeps each latch's elements in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

namespace HardwareProxy
{
public class AssemblyInfo
{
    public string AssemblyId { get; set; }
    public int BusNumber { get; set; }
    public int DeviceNumber { get; set; }
}

public static class HardwareManagerProxy
{
    internal class Latch
    {
        internal int NumberOfBytes;
        internal object[] Elements;
        internal bool Lock;
    }

    static bool m_Built = false;
    static ArrayList m_Assemblies = new ArrayList();
    static Dictionary<string, IntPtr> m_Handles = new Dictionary<string, IntPtr>();
    static List<Latch> m_Latches = new List<Latch>();

    // reads the assemblies and latches of the device description file
    public static void Build(string path, string[] areas, bool noHardware, int options)
    {
        m_Built = false;
        m_Assemblies = new ArrayList();
        m_Handles = new Dictionary<string, IntPtr>();
        m_Latches = new List<Latch>();

        XmlDocument xmlReader = new XmlDocument();
        xmlReader.XmlResolver = null;
        xmlReader.Load(path);

        foreach (XmlElement assembly in xmlReader.DocumentElement.SelectNodes("Assembly"))
        {
            m_Assemblies.Add(new AssemblyInfo
            {
                AssemblyId = assembly.GetAttribute("Id"),
                BusNumber = int.Parse(assembly.GetAttribute("BusNumber")),
                DeviceNumber = int.Parse(assembly.GetAttribute("DeviceNumber"))
            });
        }

        foreach (XmlElement latch in xmlReader.DocumentElement.SelectNodes("Latch"))
        {
            string elements = latch.GetAttribute("NumberOfElements");
            object[] values = new object[elements == string.Empty ? 1 : int.Parse(elements)];

            for (int i = 0; i < values.Length; i++)
            {
                values[i] = 0;
            }

            m_Latches.Add(new Latch { NumberOfBytes = int.Parse(latch.GetAttribute("NumberOfBytes")), Elements = values });
            m_Handles[latch.GetAttribute("Name")] = new IntPtr(m_Latches.Count);
        }

        m_Built = true;
    }

    public static bool HardwareBuilt()
    {
        return m_Built;
    }

    public static ArrayList GetAssemblyInfoList()
    {
        return m_Assemblies;
    }

    public static IntPtr GetLatch(string name)
    {
        IntPtr handle;
        return m_Handles.TryGetValue(name, out handle) ? handle : IntPtr.Zero;
    }

    // the latch behind a handle, null for a handle that is no latch
    internal static Latch Find(IntPtr handle)
    {
        long index = handle.ToInt64() - 1;
        return (index >= 0 && index < m_Latches.Count) ? m_Latches[(int)index] : null;
    }
}

public class LatchWrapperBase
{
    public static int GetLatchNumberOfBytes(IntPtr latch)
    {
        HardwareManagerProxy.Latch found = HardwareManagerProxy.Find(latch);
        return found == null ? 0 : found.NumberOfBytes;
    }
}

public class LatchWrapper : LatchWrapperBase
{
    public static bool GetLatchLock(IntPtr latch)
    {
        HardwareManagerProxy.Latch found = HardwareManagerProxy.Find(latch);
        return found != null && found.Lock;
    }

    public static void SetLatchLock(IntPtr latch, bool value)
    {
        HardwareManagerProxy.Latch found = HardwareManagerProxy.Find(latch);

        if (found != null)
        {
            found.Lock = value;
        }
    }

    public static int GetLatchNumberOfElements(IntPtr latch)
    {
        HardwareManagerProxy.Latch found = HardwareManagerProxy.Find(latch);
        return found == null ? 0 : found.Elements.Length;
    }

    public static bool GetLatchContinuousDataStream(IntPtr latch)
    {
        return false;
    }

    public static bool Set<T>(IntPtr latch, T value) where T : struct
    {
        return Set(latch, 1, new T[] { value }, 0);
    }

    public static bool Set<T>(IntPtr latch, T[] buffer)
    {
        return Set(latch, buffer.Length, buffer, 0);
    }

    public static bool Set<T>(IntPtr latch, Int32 count, T[] buffer, UInt32 targetStartPos, UInt32 bufferOffset = 0)
    {
        object[] elements = Elements(latch, count, targetStartPos);

        if (elements == null)
        {
            return false;
        }

        for (int i = 0; i < count; i++)
        {
            elements[targetStartPos + i] = buffer[bufferOffset + i];
        }

        return true;
    }

    public static bool Get<T>(IntPtr latch, ref T value)
    {
        T[] buffer = new T[1];

        if (!Get(latch, 1, buffer, 0))
        {
            return false;
        }

        value = buffer[0];
        return true;
    }

    public static bool Get<T>(IntPtr latch, T[] buffer)
    {
        return Get(latch, buffer.Length, buffer, 0);
    }

    public static bool Get<T>(IntPtr latch, Int32 count, T[] buffer, UInt32 targetStartPos, UInt32 bufferOffset = 0)
    {
        object[] elements = Elements(latch, count, targetStartPos);

        if (elements == null)
        {
            return false;
        }

        for (int i = 0; i < count; i++)
        {
            buffer[bufferOffset + i] = (T)Convert.ChangeType(elements[targetStartPos + i], typeof(T));
        }

        return true;
    }

    public static int Ctrl(IntPtr latch, Int32 function = 0)
    {
        return HardwareManagerProxy.Find(latch) == null ? -1 : 0;
    }

    public static int Ctrl<T>(IntPtr latch, Int32 function, ref T data)
    {
        return Ctrl(latch, function);
    }

    // the latch's elements when positions targetStartPos .. targetStartPos + count - 1 are in it, else null
    static object[] Elements(IntPtr latch, Int32 count, UInt32 targetStartPos)
    {
        HardwareManagerProxy.Latch found = HardwareManagerProxy.Find(latch);
        return (found == null || targetStartPos + count > found.Elements.Length) ? null : found.Elements;
    }
}
}
