// Stand-in for the MSVC CRT's managed start-up support (msvcm90: <CrtImplementationDetails> and the
// __native_* state). .NET loads this assembly itself, so nothing here runs on a job's path.
using System;
using System.Runtime.InteropServices;
using CrtImplementationDetails;

namespace CrtImplementationDetails
{
    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct LanguageSupport
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct StringHandle
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4)]
    internal struct ObjectHandle
    {
    }

    internal class ThisModule
    {
    }

    internal class Progress
    {
        internal enum State
        {
            NotStarted,
            Started,
            Finished
        }
    }
}

internal enum __enative_startup_state
{
    __uninitialized,
    __initializing,
    __initialized
}

internal unsafe partial class Module1
{
    internal static uint __native_dllmain_reason = uint.MaxValue;
    internal static uint __native_vcclrit_reason = uint.MaxValue;
    internal static __enative_startup_state __native_startup_state;
    internal static int DomainCount;
    internal static bool DomainInitialized;
    internal static bool InitializedPerProcess;
    internal static bool InitializedNative;
    internal static bool InitializedNativeFromCctor;
    internal static delegate*<void>* ExitListBegin;
    internal static delegate*<void>* ExitListEnd;
    internal static uint ExitListSize;

    internal static bool HasPerProcess() => false;

    internal static bool HasNative() => false;

    internal static void _app_exit_callback()
    {
    }

    internal static void _exit_callback()
    {
    }

    internal static void CleanupDefaultDomain()
    {
    }

    internal static void InitializeModule(LanguageSupport* thisPtr)
    {
    }

    internal static void InitializeDefaultDomainCore()
    {
    }

    internal static bool IsAtExitLockInitialized() => true;

    internal static void InitializeAtExitLock()
    {
    }

    /// <summary>
    /// This stub returns 0 without recording func, so the function is never called at exit. The
    /// CRT's _atexit_m keeps it and runs it when the module unloads.
    /// </summary>
    internal static int _atexit_m(delegate*<void> func) => 0;

    internal static int _atexit_m_appdomain(delegate*<void> func) => 0;

    internal static void AppDomainAtExitCallback()
    {
    }

    internal static void AtExitCleanupCallback()
    {
    }

    internal static void StoreHandleValue(ObjectHandle* thisPtr, object value)
    {
        *(int*)thisPtr = (int)GCHandle.ToIntPtr(GCHandle.Alloc(value));
    }
}
