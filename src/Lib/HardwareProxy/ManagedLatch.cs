using System;
using HardwareProxy;
#pragma warning disable 1591

namespace Agilent.Sa.Module.Control
{
/// <summary>
/// The base holds state only; all hardware access goes through ManagedLatch.
/// </summary>
public abstract class ManagedLatchBase
{
    // raw (unmanaged) reference to a latch instance in HW
    protected IntPtr m_UnmanagedLatch;

    // is this latch bound to the HW?
    protected bool m_Bound;

    // name of this latch
    protected string m_Name;

    //number of bytes in this latch
    protected int m_NumberOfBytes;

    /// <summary>
    /// Gets a value indicating whether the ManagedLatch is bound.
    /// </summary>
    /// <value><c>true</c> if bound; otherwise, <c>false</c>.</value>
    public bool Bound
    {
        get { return m_Bound; }
    }

    /// <summary>
    /// Gets or sets the name of the ManagedLatch.
    /// </summary>
    /// <value>The ManagedLatch name.</value>
    public string Name
    {
        get { return m_Name; }
        // Changing Name does not rebind. The latch already bound stays in use until Bind is called
        // again.
        set { m_Name = value; }
    }

    /// <summary>
    /// Gets the number of bytes in the ManagedLatch.
    /// </summary>
    /// <value>The number of bytes.</value>
    public int NumberOfBytes
    {
        get { return m_NumberOfBytes; }
    }
}

/// <summary>
/// Provide access and control for the hardware latch that 
/// uses References:
/// <list type="bullet">
///  <item> 
///   <description> Managed Code and the .NET Framework SDK 2.0 Standards: 
///   http://windowssdk.msdn.microsoft.com/en-us/library/ms228964.aspx</description>
///  </item>
/// </list>
/// </summary>
public class ManagedLatch : ManagedLatchBase
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ManagedLatch"/> class.
    /// </summary>
    public ManagedLatch()
        : base()
    {
        // The latch stays unbound until Bind(name) is called.
        m_UnmanagedLatch = IntPtr.Zero;
        m_Bound = false;
        m_Name = "";
        m_NumberOfBytes = 0;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ManagedLatch"/> class.
    /// </summary>
    /// <param name="name">ManagedLatch Name.</param>
    public ManagedLatch(string name) : base()
    {
        m_UnmanagedLatch = IntPtr.Zero;
        m_Bound = false;
        m_Name = name;
        m_NumberOfBytes = 0;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ManagedLatch"/> class.
    /// </summary>
    /// <param name="name">ManagedLatch Name.</param>
    /// <param name="unmanagedLatch"> Unmanaged Latch pointer.</param>
    public ManagedLatch(string name, IntPtr unmanagedLatch)
        : base()
    {
        // The pointer is marked bound with no zero check, so it must refer to a live latch.
        m_UnmanagedLatch = unmanagedLatch;
        m_Bound = true;
        m_Name = name;
        m_NumberOfBytes = LatchWrapperBase.GetLatchNumberOfBytes(m_UnmanagedLatch);
    }

    /// <summary>
    /// Gets or sets the lock.
    /// </summary>
    /// <value>The lock.</value>
    public bool Lock 
    { 
        // This is the latch's own lock through the wrapper, separate from GlobalMutex.
        get { return LatchWrapper.GetLatchLock(m_UnmanagedLatch); }
        set { LatchWrapper.SetLatchLock(m_UnmanagedLatch, value); }
    }

    /// <summary>
    /// Gets the number of elements.
    /// </summary>
    /// <value>The number of elements.</value>
    public int NumberOfElements { get { return LatchWrapper.GetLatchNumberOfElements(m_UnmanagedLatch); } }

    /// <summary>
    /// Gets a value indicating whether this instance has a continuous data stream.
    /// </summary>
    /// <value>
    /// 	<c>true</c> if [continuous data stream]; otherwise, <c>false</c>.
    /// </value>
    public bool ContinuousDataStream { get { return LatchWrapper.GetLatchContinuousDataStream(m_UnmanagedLatch); } }

    /// <summary>
    /// Gets the value.
    /// </summary>
    /// <value>The value.</value>
    public UInt64 Value { get { UInt64 value = 0; Get(ref value); return value; } }

    /// <summary>
    /// Binds to the latch in the HW.
    /// </summary>
    public void Bind()
    {
        // GetLatch returns IntPtr.Zero when no latch has this name.
        m_UnmanagedLatch = HardwareProxy.HardwareManagerProxy.GetLatch(m_Name);

        if (m_UnmanagedLatch != IntPtr.Zero)
        {
            m_Bound = true;
            m_NumberOfBytes = LatchWrapperBase.GetLatchNumberOfBytes(m_UnmanagedLatch);

            return;
        }

        // Bind throws on failure, so callers must catch the exception rather than test Bound.
        // m_Bound and m_NumberOfBytes keep their earlier values.
        throw new Exception("ManagedLatch.Bind() - Failed to bind to latch: " + m_Name);
    }

    /// <summary>
    /// Binds to a named latch in HW.
    /// </summary>
    /// <param name="name">ManagedLatch Name.</param>
    public void Bind(string name)
    {
        // The name is stored before binding, so it persists even if Bind throws.
        m_Name = name;

        Bind();
    }

    /// <summary>
    /// Sets the specified value into the single location.
    /// </summary>
    /// <param name="value">The value to set.</param>
    /// <returns>True if successful; otherwise, False.</returns>
    public virtual bool Set(Byte value)
    {
        // No accessor checks Bound. Bind must succeed first, otherwise the wrapper receives
        // IntPtr.Zero.
        return LatchWrapper.Set(m_UnmanagedLatch, value);
    }

    public virtual bool Set(UInt16 value)
    {
        return LatchWrapper.Set(m_UnmanagedLatch, value);
    }

    /// <summary>
    /// The overload is chosen by the argument's static type; a uint argument, as in DoLedBlink,
    /// lands here.
    /// </summary>
    public virtual bool Set(UInt32 value)
    {
        return LatchWrapper.Set(m_UnmanagedLatch, value);
    }

    public virtual bool Set(Int32 value)
    {
        return LatchWrapper.Set(m_UnmanagedLatch, value);
    }

    public virtual bool Set(UInt64 value)
    {
        return LatchWrapper.Set(m_UnmanagedLatch, value);
    }

    public bool Set(Int32 count, Byte[] buffer, UInt32 targetStartPos)
    {
        return LatchWrapper.Set(m_UnmanagedLatch, count, buffer, targetStartPos);
    }

    public bool Set(Int32 count, UInt16[] buffer, UInt32 targetStartPos)
    {
        return LatchWrapper.Set(m_UnmanagedLatch, count, buffer, targetStartPos);
    }

    public bool Set(Int32 count, UInt32[] buffer, UInt32 targetStartPos)
    {
        return LatchWrapper.Set(m_UnmanagedLatch, count, buffer, targetStartPos);
    }

    /// <summary>
    /// Unlike the other counted overloads, the Int32 form also takes bufferOffset.
    /// </summary>
    public bool Set(Int32 count, Int32[] buffer, UInt32 targetStartPos, UInt32 bufferOffset)
    {
        return LatchWrapper.Set(m_UnmanagedLatch, count, buffer, targetStartPos, bufferOffset);
    }

    public bool Set(Int32 count, UInt64[] buffer, UInt32 targetStartPos)
    {
        return LatchWrapper.Set(m_UnmanagedLatch, count, buffer, targetStartPos);
    }

    /// <summary>
    /// The whole-buffer forms pass no count or start position.
    /// </summary>
    public bool Set(Byte[] buffer)
    {
        return LatchWrapper.Set(m_UnmanagedLatch, buffer);
    }

    public bool Set(UInt16[] buffer)
    {
        return LatchWrapper.Set(m_UnmanagedLatch, buffer);
    }

    public bool Set(UInt32[] buffer)
    {
        return LatchWrapper.Set(m_UnmanagedLatch, buffer);
    }

    public bool Set(ulong[] buffer)
    {
        return LatchWrapper.Set(m_UnmanagedLatch, buffer);
    }

    public bool Get(ref Byte value)
    {
        return LatchWrapper.Get(m_UnmanagedLatch, ref value);
    }

    public bool Get(ref UInt16 value)
    {
        return LatchWrapper.Get(m_UnmanagedLatch, ref value);
    }

    public bool Get(ref UInt32 value)
    {
        return LatchWrapper.Get(m_UnmanagedLatch, ref value);
    }

    public bool Get(ref Int32 value)
    {
        return LatchWrapper.Get(m_UnmanagedLatch, ref value);
    }

    public bool Get(ref UInt64 value)
    {
        return LatchWrapper.Get(m_UnmanagedLatch, ref value);
    }

    public bool Get(Int32 count, Byte[] buffer, UInt32 targetStartPos)
    {
        return LatchWrapper.Get(m_UnmanagedLatch, count, buffer, targetStartPos);
    }

    public bool Get(Int32 count, UInt16[] buffer, UInt32 targetStartPos)
    {
        return LatchWrapper.Get(m_UnmanagedLatch, count, buffer, targetStartPos);
    }

    public bool Get(Int32 count, UInt32[] buffer, UInt32 targetStartPos)
    {
        return LatchWrapper.Get(m_UnmanagedLatch, count, buffer, targetStartPos);
    }

    public bool Get(Int32 count, UInt64[] buffer, UInt32 targetStartPos)
    {
        return LatchWrapper.Get(m_UnmanagedLatch, count, buffer, targetStartPos);
    }

    /// <summary>
    /// Unlike the other counted reads, the Int32 form also takes bufferOffset.
    /// </summary>
    public bool Get(Int32 count, Int32[] buffer, UInt32 targetStartPos, UInt32 bufferOffset)
    {
        return LatchWrapper.Get(m_UnmanagedLatch, count, buffer, targetStartPos, bufferOffset);
    }

    public bool Get(Byte[] buffer)
    {
        return LatchWrapper.Get(m_UnmanagedLatch, buffer);
    }

    public bool Get(UInt16[] buffer)
    {
        return LatchWrapper.Get(m_UnmanagedLatch, buffer);
    }

    public bool Get(UInt32[] buffer)
    {
        return LatchWrapper.Get(m_UnmanagedLatch, buffer);
    }

    public bool Get(UInt64[] buffer)
    {
        return LatchWrapper.Get(m_UnmanagedLatch, buffer);
    }

    public int Ctrl()
    {
        return LatchWrapper.Ctrl(m_UnmanagedLatch);
    }

    public int Ctrl(Int32 function)
    {
        return LatchWrapper.Ctrl(m_UnmanagedLatch, function);
    }

    public int Ctrl(Int32 function, ref UInt32 data)
    {
        return LatchWrapper.Ctrl(m_UnmanagedLatch, function, ref data);
    }

    public int Ctrl(Int32 function, ref Int32 data)
    {
        return LatchWrapper.Ctrl(m_UnmanagedLatch, function, ref data);
    }
}
}
#pragma warning restore 1591
