using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Win32;
using System.Security.Principal;
using System.Security.AccessControl;

namespace Agilent.Sa.Module.Control
{
/// <summary>
/// The LedControlModule base class
/// </summary>
internal abstract class LedControlModule :
    ILedControlModule
{
    #region Fields (6)

    /// <summary>
    /// The m_ AssemblySuffix
    /// </summary>
    protected int m_AssemblySuffix = -1;

    // Object data
    /// <summary>
    /// The m_ Bus Number
    /// </summary>
    protected int m_BusNumber = -1;

    /// <summary>
    /// The m_ Device Number
    /// </summary>
    protected int m_DeviceNumber = -1;

    /// <summary>
    /// The m_ Enumeration Value
    /// </summary>
    private int m_EnumerationValue;

    /// <summary>
    /// The m_ Error List
    /// </summary>
    protected List<string> m_ErrorList = new List<string>();

    /// <summary>
    /// The m_ Led Status
    /// </summary>
    protected LedStatus m_LedStatus = LedStatus.Off;

    #endregion Fields

    #region Constructors (1)

    public LedControlModule(int enumeration)
    {
        m_EnumerationValue = enumeration;
    }

    #endregion Constructors

    #region Properties (5)

    /// <summary>
    /// Gets the assembly suffix.
    /// </summary>
    /// <value>The assembly suffix.</value>
    public virtual int AssemblySuffix
    {
        get { return m_AssemblySuffix; }
    }

    /// <summary>
    /// Gets the bus number.
    /// </summary>
    /// <value>The bus number.</value>
    public virtual int BusNumber
    {
        get { return m_BusNumber; }
    }

    /// <summary>
    /// Gets the device number.
    /// </summary>
    /// <value>The device number.</value>
    public virtual int DeviceNumber
    {
        get { return m_DeviceNumber; }
    }

    /// <summary>
    /// Gets the error list.
    /// </summary>
    /// <value>The error list.</value>
    public List<string> ErrorList
    {
        get { return m_ErrorList; }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is valid.
    /// </summary>
    /// <value><c>true</c> if this instance is valid; otherwise, <c>false</c>.</value>
    public bool IsValid { get; protected set; }

    #endregion Properties

    #region Methods (4)

    // Public methods
    // Concrete methods

    protected void LogError(string error)
    {
        // Messages carry the enumeration value, so module 2 logs "Error in SecureStorage, Module
        // 2: ...".
        string id = "Error in SecureStorage, Module " + m_EnumerationValue.ToString() + ": ";
        m_ErrorList.Add(id + error);
    }

    /// <summary>
    /// Do the led blink.
    /// </summary>
    /// <param name="status">The status.</param>
    protected virtual void DoLedBlink(LedStatus status)
    {
    }

    /// <summary>
    /// Gets the current led status.
    /// </summary>
    /// <returns></returns>
    public LedStatus GetLedStatus()
    {
        // Lock Global Mutex
        GlobalMutex.Lock();
        // The status is read under the cross-process mutex so it cannot interleave with LedBlink.
        // If Lock throws, the exception reaches the caller and the mutex errors stay in this
        // thread's GlobalMutex list.
        LedStatus status = m_LedStatus;
        // Unlock Global Mutex
        GlobalMutex.Unlock();

        // GlobalMutex errors are kept per thread, so they are copied into this module's list right
        // after use and then cleared.
        m_ErrorList.AddRange(GlobalMutex.ErrorList);
        GlobalMutex.ClearErrors();

        return status;
    }

    /// <summary>
    /// Toggle LEDs on the instrument rear panel
    /// </summary>
    public void LedBlink(LedStatus status)
    {  
        // Lock Global Mutex
        GlobalMutex.Lock();
        // The status is stored before the write and kept even when DoLedBlink logs a write
        // failure. The base DoLedBlink does nothing, so a module that does not override it only
        // records the status.
        m_LedStatus = status;
        DoLedBlink(status);
        // Unlock Global Mutex
        GlobalMutex.Unlock();

        m_ErrorList.AddRange(GlobalMutex.ErrorList);
        GlobalMutex.ClearErrors();
    }

    /// <summary>
    /// The GlobalMutex
    /// </summary>
    internal static class GlobalMutex
    {
        #region Fields (6)

        // Class data

        /// <summary>
        /// The got mutex, per thread, as the mutex is owned by the thread that locked it
        /// </summary>
        [ThreadStatic]
        public static bool GotMutex = false;

        /// <summary>
        /// The is valid
        /// </summary>
        public static bool IsValid = false;

        /// <summary>
        /// The m_ Error List, per thread, of that thread's Lock and Unlock
        /// </summary>
        [ThreadStatic]
        private static List<string> m_ErrorList;

        /// <summary>
        /// The m_ Mutex
        /// </summary>
        private static Mutex m_Mutex;

        /// <summary>
        /// The m_ Mutex Name
        /// </summary>
        private static string m_MutexName = "Global\\LedControl";

        /// <summary>
        /// The m_ Mutex Timeout
        /// </summary>
        private static int m_MutexTimeout = 10000;

        #endregion Fields

        #region Constructors (1)

        /// <summary>
        /// Initializes static members of the <see cref="GlobalMutex" /> class.
        /// </summary>
        static GlobalMutex()
        {
            // The static constructor runs once per process, before the first Lock, Unlock or
            // ErrorList use.
            bool createdNew = false;

            // if there's no existing Mutex, find it or create it
            if (null == m_Mutex)
            {
                // try to open an existing Mutex
                try
                {
                    // The Global\ prefix makes the name visible across all sessions, so every
                    // process on the machine shares one mutex.
                    m_Mutex = Mutex.OpenExisting(m_MutexName);
                    createdNew = false;
                    IsValid = true;
                }
                catch (WaitHandleCannotBeOpenedException)
                {
                    // There is no mutex with this name yet, so it is created below.
                    createdNew = true;
                }
                catch (System.UnauthorizedAccessException)
                {
                    // IsValid is set to false by default, but, OK for the apps that don't need it
                    IsValid = false;
                    // m_Mutex stays null here, so creation below is also attempted on this path.
                    createdNew = false;
                }

                // create the object if necessary
                if ((createdNew) || (m_Mutex == null))
                {
                    // User requires FullControl on the object to prevent Access denied errors
                    MutexAccessRule rule = new MutexAccessRule(
                        new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                        MutexRights.FullControl,
                        AccessControlType.Allow);

                    // Necessary when Vista / UAC
                    MutexSecurity security = new MutexSecurity();
                    security.AddAccessRule(rule);

                    // The rule grants Everyone full control so processes under other accounts can
                    // open and wait on the mutex. initiallyOwned is false, so creating the mutex
                    // does not lock it.
                    m_Mutex = new Mutex(false, m_MutexName, out createdNew, security);
                }
            }
        }

        #endregion Constructors

        #region Properties (1)

        /// <summary>
        /// Gets the error list.
        /// </summary>
        /// <value>The error list.</value>
        public static List<string> ErrorList
        {
            // A ThreadStatic field initializer would run only on the first thread, so each thread
            // creates its list lazily here.
            get { return m_ErrorList ?? (m_ErrorList = new List<string>()); }
        }

        #endregion Properties

        #region Methods (4)

        // Public methods

        /// <summary>
        /// Clears the errors.
        /// </summary>
        public static void ClearErrors()
        {
            ErrorList.Clear();
        }

        /// <summary>
        /// Locks this instance.
        /// </summary>
        public static void Lock()
        {
            // block until locked
            try
            {
                // if no contention, then mutex is signalled
                GotMutex = m_Mutex.WaitOne(m_MutexTimeout, false);
            }
            catch (System.Threading.AbandonedMutexException exception)
            {
                // An abandoned mutex is still acquired by this wait, so the thread carries on as
                // owner and only logs the event.
                LogError(String.Format("Caught {0}, continuing as if OK:\n\tMsg: {1}", exception.GetType().Name,
                                       exception.Message));
                GotMutex = true;
            }
            catch (System.Exception e)
            {
                // Any other failure leaves the mutex unowned and clears IsValid; the check below
                // then throws.
                GotMutex = false;
                IsValid = false;
                LogError("Lock exception, '" + e + "'");
            }

            // This throws on a timeout and after the exception above. The message is the last
            // logged error, e.g. "Error in GlobalMutex: Lock timeout after 10 seconds.".
            if (false == GotMutex)
            {
                // "10 seconds" matches m_MutexTimeout of 10000 ms; keep the two in step.
                LogError("Lock timeout after 10 seconds.");
                throw new TimeoutException(ErrorList.Last());
            }
        }

        /// <summary>
        /// Unlocks this instance.
        /// </summary>
        public static void Unlock()
        {
            if (null != m_Mutex)
            {
                // A mutex can be released only by the thread that owns it, hence the per-thread
                // GotMutex. Unlock never throws; every problem is only logged.
                if (GotMutex == true)
                {
                    try
                    {
                        m_Mutex.ReleaseMutex();
                        GotMutex = false;
                    }
                    catch (System.Exception e)
                    {
                        GotMutex = false;
                        IsValid = false;
                        LogError("Unlock exception, '" + e + "'");
                    }
                }
                else
                {
                    LogError("Unlock exception, the Mutex is not locked.");
                }
            }
            else
            {
                LogError("Unlock exception, Mutex object is undefined, aborting.");
            }
        }

        /// <summary>
        /// Logs the error.
        /// </summary>
        /// <param name="error">The error.</param>
        private static void LogError(string error)
        {
            string id = "Error in GlobalMutex: ";
            ErrorList.Add(id + error);
        }

        #endregion Methods
    }

    #endregion Methods
}
}
