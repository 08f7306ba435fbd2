/*
 * Collects the native interop layer and runtime bookkeeping for a module that mixes managed code
 * with a native C++ object model. It does three jobs. It declares imports into the C runtime, the
 * C++ standard library, COM, kernel and window functions. It tracks load and unload state: a
 * shared DomainCount, an exit latch, encoded exit-list pointers, and a failure message kept in a
 * GC handle. It also provides many thin helpers that read and write native objects by fixed byte
 * offsets. Load runs through RunManagedInitialization, which counts the domain and calls
 * InitializeModule; on failure it unwinds through ReleaseOnFailure and rethrows as a module load
 * exception. On unload, OnAppDomainUnload runs the same exit callback once. Every list helper
 * reads first, last and end pointers at offsets 4, 8 and 12, and every checked iterator stores its
 * owning list at offset 0 and its element pointer at offset 4. Pointers are stored and compared as
 * 32-bit ints, so the helpers only hold for a 32-bit process.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using CrtImplementationDetails;

internal unsafe partial class Module1
{
    /// <summary>
    /// Exit latch for OnAppDomainUnload. Interlocked.Exchange swaps in 1, and only the caller that
    /// saw 0 runs the exit path, so later unload notifications do nothing until ResetAppExitLatch
    /// writes 0 again. FixedAddressValueType keeps each of these statics at one stable address, so
    /// native code that holds a pointer to the field keeps seeing the live value.
    /// </summary>
    [FixedAddressValueType]
    internal static int AppExitLatch;

    /// <summary>
    /// One of four Progress.State fields; inside this class the only writes to them are the
    /// Reset*ProgressState methods, each of which sets its own field back to NotStarted.
    /// </summary>
    [FixedAddressValueType]
    internal static Progress.State PrimaryProgressState;

    /// <summary>
    /// Inside this class only ResetExitPending writes this flag, and it only ever sets false.
    /// </summary>
    [FixedAddressValueType]
    internal static bool ExitPending;

    [FixedAddressValueType]
    internal static Progress.State SecondaryProgressState;

    /// <summary>
    /// Gate for OnAppDomainUnload: while this is 0 the handler returns at once, without touching
    /// the latch, DomainCount or the exit callback. ResetExitCount is the member here that writes
    /// it, and it always writes 0.
    /// </summary>
    [FixedAddressValueType]
    internal static int AppDomainExitEnabled;

    [FixedAddressValueType]
    internal static Progress.State TertiaryProgressState;

    [FixedAddressValueType]
    internal static Progress.State QuaternaryProgressState;

    /// <summary>
    /// Slot count for the app-domain exit list. _initatexit_app_domain sets it to 32, which equals
    /// its 128-byte block divided into 4-byte function-pointer slots in a 32-bit process.
    /// </summary>
    [FixedAddressValueType]
    internal static uint __exit_list_size_app_domain;

    [FixedAddressValueType]
    internal static ObjectHandle ExitListHandle;

    /// <summary>
    /// Start of the app-domain exit-list block, stored through _encode_pointer. The value is not a
    /// usable address until _decode_pointer reverses the encoding.
    /// </summary>
    [FixedAddressValueType]
    internal static delegate*<void>* __onexitbegin_app_domain;

    /// <summary>
    /// End of the used part of the app-domain exit list, also encoded. It starts equal to the begin
    /// pointer, which marks the list as empty until entries are appended.
    /// </summary>
    [FixedAddressValueType]
    internal static delegate*<void>* __onexitend_app_domain;

    /// <summary>
    /// The DllImport declarations below bind by exported name to native entry points.
    /// SuppressUnmanagedCodeSecurity skips the per-call stack walk for unmanaged-code permission.
    /// SetLastError = true lets the caller read the native error through Marshal.GetLastWin32Error
    /// after the call returns.
    /// </summary>
    [DllImport("msvcr90.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl),
     SuppressUnmanagedCodeSecurity]
    public static extern void* _getFiberPtrId();

    [DllImport("msvcr90.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl),
     SuppressUnmanagedCodeSecurity]
    public static extern void _amsg_exit(int param1);

    [DllImport("msvcr90.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl),
     SuppressUnmanagedCodeSecurity]
    public static extern void __security_init_cookie();

    [SuppressUnmanagedCodeSecurity]
    public static partial void Sleep(uint param1);

    [DllImport("msvcm90.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl),
     SuppressUnmanagedCodeSecurity]
    public static extern void ThrowModuleLoadException(string param1, Exception param2);

    [DllImport("msvcm90.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl),
     SuppressUnmanagedCodeSecurity]
    public static extern void ThrowModuleLoadException(string param1);

    [DllImport("msvcm90.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl),
     SuppressUnmanagedCodeSecurity]
    public static extern void RaiseModuleFailure();

    [DllImport("msvcm90.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl),
     SuppressUnmanagedCodeSecurity]
    public static extern void ThrowNestedModuleLoadException(Exception param1, Exception param2);

    [DllImport("msvcm90.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl),
     SuppressUnmanagedCodeSecurity]
    public static extern void RegisterModuleUninitializer(EventHandler param1);

    [DllImport("msvcr90.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl),
     SuppressUnmanagedCodeSecurity]
    public static extern void _cexit();

    [DllImport("msvcr90.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl),
     SuppressUnmanagedCodeSecurity]
    public static extern void terminate();

    /// <summary>
    /// _encode_pointer and _decode_pointer form a pair. Any pointer kept in encoded form, such as
    /// the exit-list bounds below, must be passed through _decode_pointer before it is dereferenced
    /// or compared with a raw address.
    /// </summary>
    [DllImport("msvcr90.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl),
     SuppressUnmanagedCodeSecurity]
    public static extern void* _encode_pointer(void* param1);

    [DllImport("msvcr90.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl),
     SuppressUnmanagedCodeSecurity]
    public static extern void* _decode_pointer(void* param1);

    [DllImport("msvcr90.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl),
     SuppressUnmanagedCodeSecurity]
    public static extern void* _encoded_null();

    [DllImport("msvcr90.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl),
     SuppressUnmanagedCodeSecurity]
    public static extern int __FrameUnwindFilter(_EXCEPTION_POINTERS* ep);

    /// <summary>
    /// ThisCall passes the first argument as the C++ this pointer. Every _this parameter must
    /// therefore point at a live native object of the expected class, not at raw or already
    /// destroyed storage.
    /// </summary>
    [DllImport("msvcp90.dll", SetLastError = true, CallingConvention = CallingConvention.ThisCall),
     SuppressUnmanagedCodeSecurity]
    public static extern sbyte* GetExceptionMessage(std.exception* _this);

    [DllImport("msvcp90.dll", SetLastError = true, CallingConvention = CallingConvention.ThisCall),
     SuppressUnmanagedCodeSecurity]
    public static extern void DestroyException(std.exception* _this);

    [DllImport("msvcp90.dll", SetLastError = true, CallingConvention = CallingConvention.ThisCall),
     SuppressUnmanagedCodeSecurity]
    public static extern std.exception* ConstructException(std.exception* _this, std.exception* param2);

    [DllImport("msvcp90.dll", SetLastError = true, CallingConvention = CallingConvention.ThisCall),
     SuppressUnmanagedCodeSecurity]
    public static extern std.exception* ConstructException(std.exception* _this, sbyte** param2);

    [DllImport("msvcp90.dll", SetLastError = true, CallingConvention = CallingConvention.ThisCall),
     SuppressUnmanagedCodeSecurity]
    public static extern sbyte* GetNarrowStringChars(std.NarrowString* _this);

    [DllImport("msvcp90.dll", SetLastError = true, CallingConvention = CallingConvention.ThisCall),
     SuppressUnmanagedCodeSecurity]
    public static extern std.NarrowString* ConstructNarrowString(std.NarrowString* _this, std.NarrowString* param1);

    [SuppressUnmanagedCodeSecurity]
    public static partial void _invalid_parameter_noinfo();

    [DllImport("msvcp90.dll", SetLastError = true, CallingConvention = CallingConvention.ThisCall),
     SuppressUnmanagedCodeSecurity]
    public static extern std.exception* ConstructException(std.exception* _this);

    [DllImport("msvcp90.dll", SetLastError = true, CallingConvention = CallingConvention.ThisCall),
     SuppressUnmanagedCodeSecurity]
    public static extern void DestroyNarrowString(std.NarrowString* _this);

    [DllImport("msvcp90.dll", SetLastError = true, CallingConvention = CallingConvention.ThisCall),
     SuppressUnmanagedCodeSecurity]
    public static extern std.NarrowString* ConstructNarrowString(std.NarrowString* _this, sbyte* param2);

    /// <summary>
    /// Raises a native C++ exception from the object and throw-info pair; control does not come
    /// back to the caller through a normal return.
    /// </summary>
    [DllImport("msvcr90.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall),
     SuppressUnmanagedCodeSecurity]
    public static extern void _CxxThrowException(void* param1, _s__ThrowInfo* param2);

    [SuppressUnmanagedCodeSecurity]
    public static partial void delete(void* param1);

    [SuppressUnmanagedCodeSecurity]
    public static partial void* @new(uint param1);

    [SuppressUnmanagedCodeSecurity]
    public static partial void DeleteArray(void* param1);

    [DllImport("msvcr90.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl),
     SuppressUnmanagedCodeSecurity]
    public static extern void __CxxUnregisterExceptionObject(void* param1, int param2);

    [DllImport("msvcr90.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl),
     SuppressUnmanagedCodeSecurity]
    public static extern int __CxxQueryExceptionSize();

    [DllImport("msvcr90.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl),
     SuppressUnmanagedCodeSecurity]
    public static extern int __CxxDetectRethrow(void* param1);

    [DllImport("msvcr90.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl),
     SuppressUnmanagedCodeSecurity]
    public static extern int __CxxRegisterExceptionObject(void* param1, void* param2);

    [DllImport("msvcr90.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl),
     SuppressUnmanagedCodeSecurity]
    public static extern int __CxxExceptionFilter(void* param1, void* param2, int param3, void* param4);

    [DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall),
     SuppressUnmanagedCodeSecurity]
    public static extern int GetDiskFreeSpaceExW(char* param1, _ULARGE_INTEGER* param2, _ULARGE_INTEGER* param3, _ULARGE_INTEGER* param4);

    [SuppressUnmanagedCodeSecurity]
    public static partial int memcmp(void* param1, void* param2, uint param3);

    [SuppressUnmanagedCodeSecurity]
    public static partial char* lstrcpynW(char* param1, char* param2, int param3);

    [SuppressUnmanagedCodeSecurity]
    public static partial void CoTaskMemFree(void* param1);

    [SuppressUnmanagedCodeSecurity]
    public static partial int CoCreateInstance(_GUID* param1, IUnknown* param2, uint param3, _GUID* param4, void** param5);

    [SuppressUnmanagedCodeSecurity]
    public static partial uint GetTickCount();

    [SuppressUnmanagedCodeSecurity]
    public static partial int GetTimeFormatW(uint param1, uint param2, _SYSTEMTIME* param3, char* param4, char* param5, int param6);

    [SuppressUnmanagedCodeSecurity]
    public static partial int fflush(_iobuf* param1);

    [SuppressUnmanagedCodeSecurity]
    public static partial int fclose(_iobuf* param1);

    [SuppressUnmanagedCodeSecurity]
    public static partial int _wfopen_s(_iobuf** param1, char* param2, char* param3);

    [SuppressUnmanagedCodeSecurity]
    public static partial int memmove_s(void* param1, uint param2, void* param3, uint param4);

    [SuppressUnmanagedCodeSecurity]
    public static partial int _localtime64_s(tm* param1, long* param2);

    [SuppressUnmanagedCodeSecurity]
    public static partial long _mktime64(tm* param1);

    /// <summary>
    /// These wide-string imports work on std.WideString objects. The list helpers further down step
    /// through those objects at a 28-byte stride, so that is the object size this code relies on.
    /// </summary>
    [DllImport("msvcp90.dll", SetLastError = true, CallingConvention = CallingConvention.ThisCall),
     SuppressUnmanagedCodeSecurity]
    public static extern uint FindInWideString(std.WideString* _this, char* param1, uint param2);

    [DllImport("msvcp90.dll", SetLastError = true, CallingConvention = CallingConvention.ThisCall),
     SuppressUnmanagedCodeSecurity]
    public static extern int CompareWideStrings(std.WideString* _this, std.WideString* param1);

    [DllImport("msvcp90.dll", SetLastError = true, CallingConvention = CallingConvention.ThisCall),
     SuppressUnmanagedCodeSecurity]
    public static extern std.WideString* AssignWideString(std.WideString* _this, std.WideString* param1);

    /// <summary>
    /// Exchanges the contents of two wide strings. The backward copy and move helpers use this swap
    /// instead of assignment, so the source slots end up holding the former destination contents.
    /// </summary>
    [DllImport("msvcp90.dll", SetLastError = true, CallingConvention = CallingConvention.ThisCall),
     SuppressUnmanagedCodeSecurity]
    public static extern void SwapWideStrings(std.WideString* _this, std.WideString* param1);

    [DllImport("msvcp90.dll", SetLastError = true, CallingConvention = CallingConvention.ThisCall),
     SuppressUnmanagedCodeSecurity]
    public static extern std.WideString* ConstructWideString(std.WideString* _this);

    [DllImport("msvcp90.dll", SetLastError = true, CallingConvention = CallingConvention.ThisCall),
     SuppressUnmanagedCodeSecurity]
    public static extern std.WideString* ConstructWideString(std.WideString* _this, std.WideString* param1);

    [SuppressUnmanagedCodeSecurity]
    public static partial int DefWindowProcW(HWND__* param1, uint Msg, uint wParam, int lParam);

    [SuppressUnmanagedCodeSecurity]
    public static partial int GetWindowLongW(HWND__* param1, int _Index);

    [SuppressUnmanagedCodeSecurity]
    public static partial int UnregisterClassW(char* param1, HINSTANCE__* param2);

    [SuppressUnmanagedCodeSecurity]
    public static partial int DestroyWindow(HWND__* param1);

    [SuppressUnmanagedCodeSecurity]
    public static partial HWND__* CreateWindowExW(uint param1, char* param2, char* param3, uint param4, int param5, int param6, int param7, int param8, HWND__* param9, HMENU__* param10, HINSTANCE__* param11, void* param12);

    [SuppressUnmanagedCodeSecurity]
    public static partial ushort RegisterClassW(tagWNDCLASSW* param1);

    [DllImport("msvcp90.dll", SetLastError = true, CallingConvention = CallingConvention.ThisCall),
     SuppressUnmanagedCodeSecurity]
    public static extern void DestroyWideString(std.WideString* _this);

    [DllImport("msvcp90.dll", SetLastError = true, CallingConvention = CallingConvention.ThisCall),
     SuppressUnmanagedCodeSecurity]
    public static extern std.WideString* ConstructWideString(std.WideString* _this, char* param2);

    [SuppressUnmanagedCodeSecurity]
    public static partial void SysFreeString(char* param1);

    [SuppressUnmanagedCodeSecurity]
    public static partial char* SysAllocString(char* param1);

    [DllImport("ole32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall),
     SuppressUnmanagedCodeSecurity]
    public static extern int CreateItemMoniker(char* param1, char* param2, IMoniker** param3);

    [DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall),
     SuppressUnmanagedCodeSecurity]
    public static extern uint GetCurrentProcessId();

    [DllImport("ole32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall),
     SuppressUnmanagedCodeSecurity]
    public static extern int GetRunningObjectTable(uint param1, IRunningObjectTable** param2);

    [DllImport("ole32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall),
     SuppressUnmanagedCodeSecurity]
    public static extern int StringFromGUID2(_GUID* param1, char* param2, int param3);

    [SuppressUnmanagedCodeSecurity]
    public static partial int InterlockedDecrement(int* param1);

    [SuppressUnmanagedCodeSecurity]
    public static partial int InterlockedIncrement(int* param1);

    [SuppressUnmanagedCodeSecurity]
    public static partial int CloseHandle(void* param1);

    [SuppressUnmanagedCodeSecurity]
    public static partial int SetEvent(void* param1);

    [DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall),
     SuppressUnmanagedCodeSecurity]
    public static extern uint GetLastError();

    [SuppressUnmanagedCodeSecurity]
    public static partial void* CreateEventW(_SECURITY_ATTRIBUTES* param1, int param2, int param3, char* param4);

    [SuppressUnmanagedCodeSecurity]
    public static partial uint WaitForSingleObject(void* param1, uint param2);

    [SuppressUnmanagedCodeSecurity]
    public static partial int ResetEvent(void* param1);

    [SuppressUnmanagedCodeSecurity]
    public static partial void* AllocateRawMemory(uint param1);

    [SuppressUnmanagedCodeSecurity]
    public static partial int WMCreateReader(IUnknown* param1, uint dwRights, IWMReader** ppReader);

    [SuppressUnmanagedCodeSecurity]
    public static partial int lstrlenW(char* param1);

    [SuppressUnmanagedCodeSecurity]
    public static partial int _wmakepath_s(char* _Path, uint param2, char* _Drive, char* _Dir, char* _Filename, char* _Ext);

    [SuppressUnmanagedCodeSecurity]
    public static partial int _wsplitpath_s(char* _Path, char* _Drive, uint _DriveSize, char* _Dir, uint _DirSize, char* _Filename, uint _FilenameSize, char* _Ext, uint _ExtSize);

    [SuppressUnmanagedCodeSecurity]
    public static partial void CoUninitialize();

    [SuppressUnmanagedCodeSecurity]
    public static partial int CoInitialize(void* _Reserved);

    [DllImport("msvcp90.dll", SetLastError = true, CallingConvention = CallingConvention.ThisCall),
     SuppressUnmanagedCodeSecurity]
    public static extern std.DataTable* CopyDataTable(std.DataTable* _this, std.DataTable* param1);

    [DllImport("msvcp90.dll", SetLastError = true, CallingConvention = CallingConvention.ThisCall),
     SuppressUnmanagedCodeSecurity]
    public static extern std.DebugInfo* CopyDebugInfo(std.DebugInfo* _this, std.DebugInfo* param1);

    [DllImport("kernel32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall),
     SuppressUnmanagedCodeSecurity]
    public static extern void DeleteCriticalSection(_RTL_CRITICAL_SECTION* param1);

    [DllImport("oleaut32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall),
     SuppressUnmanagedCodeSecurity]
    public static extern uint SysStringByteLen(char* param1);

    [SuppressUnmanagedCodeSecurity]
    public static partial int memcpy_s(void* param1, uint param2, void* param3, uint param4);

    [DllImport("oleaut32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall),
     SuppressUnmanagedCodeSecurity]
    public static extern char* SysAllocStringByteLen(sbyte* param1, uint param2);

    [DllImport("oleaut32.dll", SetLastError = true, CallingConvention = CallingConvention.StdCall),
     SuppressUnmanagedCodeSecurity]
    public static extern int VariantCopy(tagVARIANT* param1, tagVARIANT* param2);

    /// <summary>
    /// Returns true whenever the recorded DllMain reason is anything other than uint.MaxValue, the
    /// value CanSkipNativeInit checks first.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsDllMainReasonUnset() => __native_dllmain_reason != uint.MaxValue;

    /// <summary>
    /// Compares against 1 and 0, the DllMain reason codes for process attach and process detach.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsDllMainReasonAttach() => __native_dllmain_reason == 1u;

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsDllMainReasonDetach() => __native_dllmain_reason == 0u;

    /// <summary>
    /// Same test as IsDllMainReasonUnset, but applied to the vcclrit reason field.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsVcclritReasonUnset() => __native_vcclrit_reason != uint.MaxValue;

    /// <summary>
    /// Returns true in three cases. The DllMain reason is still uint.MaxValue, or a vcclrit reason
    /// has been recorded, or the DllMain reason is neither attach (1) nor detach (0). Example:
    /// reason 2 with vcclrit at MaxValue gives true; reason 1 with vcclrit at MaxValue gives false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool CanSkipNativeInit()
    {
        if (__native_dllmain_reason == uint.MaxValue)
        {
            return true;
        }
        if (__native_vcclrit_reason != uint.MaxValue)
        {
            return true;
        }
        return __native_dllmain_reason != 1u && __native_dllmain_reason != 0u;
    }

    /// <summary>
    /// Ignores the cookie and always returns 0. The KeepAlive call only touches a freshly boxed
    /// integer, so it keeps nothing of the caller's alive.
    /// </summary>
    internal static int NoOpCookieCallback(void* cookie)
    {
        GC.KeepAlive(0x7fffffff);
        return 0;
    }

    /// <summary>
    /// True when a per-process part exists but is not yet initialized. Also true when a native part
    /// exists, is not initialized, and the native startup state is still __uninitialized.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool ShouldRunAtExitHandlers() => (HasPerProcess() && !InitializedPerProcess) || (HasNative() && !InitializedNative && __native_startup_state == __enative_startup_state.__uninitialized);

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsInitialized() => DomainInitialized;

    /// <summary>
    /// Clears AppDomainExitEnabled. From then on OnAppDomainUnload does nothing until some code
    /// sets the field nonzero again.
    /// </summary>
    internal static void ResetExitCount() => AppDomainExitEnabled = 0;

    internal static void ResetAppExitLatch() => AppExitLatch = 0;

    internal static void ResetExitPending() => ExitPending = false;

    internal static void ResetPrimaryProgressState() => PrimaryProgressState = Progress.State.NotStarted;

    internal static void ResetSecondaryProgressState() => SecondaryProgressState = Progress.State.NotStarted;

    internal static void ResetQuaternaryProgressState() => QuaternaryProgressState = Progress.State.NotStarted;

    internal static void ResetTertiaryProgressState() => TertiaryProgressState = Progress.State.NotStarted;

    /// <summary>
    /// Stores the failure text before the default-domain work starts. If
    /// InitializeDefaultDomainCore throws, any handler that reads GetHandleMessage reports this
    /// stage-specific message.
    /// </summary>
    internal static void ReportAppDomainInitFailure(LanguageSupport* thisPtr)
    {
        SetHandleMessage((StringHandle*)thisPtr, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
        InitializeDefaultDomainCore();
    }

    /// <summary>
    /// Sets the stage message first, then asks the native runtime to call OnAppDomainUnload when
    /// the domain unloads. A failure during registration therefore carries this message.
    /// </summary>
    [DebuggerStepThrough]
    internal static void RegisterUnloadEvents(LanguageSupport* thisPtr)
    {
        SetHandleMessage((StringHandle*)thisPtr, "The C++ module failed to load during registration for the unload events.\n");
        RegisterModuleUninitializer(new EventHandler(OnAppDomainUnload));
    }

    /// <summary>
    /// Thin wrapper that ReleaseOnFailure uses to run the app exit callback.
    /// </summary>
    internal static void RunAppExitCallback()
    {
        _app_exit_callback();
    }

    /// <summary>
    /// Runs the exit callback, then clears the per-process flag. Only when native startup was
    /// triggered from the class constructor does it also call _cexit and reset the native startup
    /// state to __uninitialized. InitializedNative is cleared in both cases. It ignores the cookie
    /// and returns 0.
    /// </summary>
    internal static int RunExitCallback(void* cookie)
    {
        _exit_callback();
        InitializedPerProcess = false;
        if (InitializedNativeFromCctor)
        {
            _cexit();
            __native_startup_state = __enative_startup_state.__uninitialized;
            InitializedNativeFromCctor = false;
        }
        InitializedNative = false;
        return 0;
    }

    /// <summary>
    /// ReliabilityContract and PrePrepareMethod have the method compiled ahead of time, so it can
    /// run during unload without JIT work. Both conditions must hold before it acts: exit must be
    /// enabled, and this call must be the one that flips the latch from 0 to 1.
    /// </summary>
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [PrePrepareMethod]
    internal static void OnAppDomainUnload(object source, EventArgs arguments)
    {
        if (AppDomainExitEnabled != 0 && Interlocked.Exchange(ref AppExitLatch, 1) == 0)
        {
            // The decrement happens before the callback, so the cleanup decision uses the count
            // after this domain is gone. Example: DomainCount 1 becomes 0, the callback runs, then
            // CleanupDefaultDomain runs; from 2 it becomes 1 and cleanup is skipped.
            bool value = Interlocked.Decrement(ref DomainCount) == 0;
            _app_exit_callback();
            if (value)
            {
                CleanupDefaultDomain();
            }
        }
    }

    /// <summary>
    /// Undoes the DomainCount increment from RunManagedInitialization, runs the exit callback, and
    /// cleans up the default domain when the count reaches zero. If that cleanup itself throws, the
    /// new exception and the original load failure are raised together as a nested module load
    /// exception.
    /// </summary>
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [DebuggerStepThrough]
    internal static void ReleaseOnFailure(LanguageSupport* thisPtr, Exception innerException)
    {
        try
        {
            bool flag = Interlocked.Decrement(ref DomainCount) == 0;
            RunAppExitCallback();
            if (flag)
            {
                CleanupDefaultDomain();
            }
        }
        catch (Exception target)
        {
            // A managed exception during cleanup is passed along with the original failure, so
            // neither error is lost.
            ThrowNestedModuleLoadException(innerException, target);
        }
        catch
        {
            // The untyped catch covers throws that are not System.Exception objects; there is no
            // object to attach, so null is passed as the second exception.
            ThrowNestedModuleLoadException(innerException, null);
        }
    }

    /// <summary>
    /// Runs one domain's managed initialization. It records the generic failure message, counts the
    /// domain, then calls InitializeModule. On any failure it releases the count only if the count
    /// was taken, then throws a module load exception that carries the message current at the time
    /// of failure.
    /// </summary>
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [DebuggerStepThrough]
    internal static void RunManagedInitialization(LanguageSupport* thisPtr)
    {
        bool needDecrement = false;
        RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            SetHandleMessage((StringHandle*)thisPtr, "The C++ module failed to load.\n");
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
            }
            finally
            {
                // The increment sits in the finally of an empty constrained try. A thread abort
                // cannot land between the increment and setting needDecrement, so the flag always
                // matches whether the count was raised.
                Interlocked.Increment(ref DomainCount);
                needDecrement = true;
            }
            // InitializeModule may replace the handle message with a more specific one; the catch
            // blocks read it back with GetHandleMessage.
            InitializeModule(thisPtr);
        }
        catch (Exception target)
        {
            if (needDecrement)
            {
                ReleaseOnFailure(thisPtr, target);
            }
            ThrowModuleLoadException(GetHandleMessage((StringHandle*)thisPtr), target);
        }
        catch
        {
            if (needDecrement)
            {
                ReleaseOnFailure(thisPtr, null);
            }
            ThrowModuleLoadException(GetHandleMessage((StringHandle*)thisPtr), null);
        }
    }

    /// <summary>
    /// Allocates the GC handle at the start of the object and returns the same pointer. This must
    /// run before any SetHandleMessage or GetHandleMessage on that object.
    /// </summary>
    internal static LanguageSupport* AllocateHandleCookie(LanguageSupport* thisPtr)
    {
        AllocGCHandle((StringHandle*)thisPtr);
        return thisPtr;
    }

    /// <summary>
    /// Releases the handle that AllocateHandleCookie created; after this, the message calls must
    /// not be used on the object.
    /// </summary>
    internal static void FreeHandleCookie(LanguageSupport* thisPtr)
    {
        FreeGCHandle((StringHandle*)thisPtr);
    }

    /// <summary>
    /// Allocates a normal GC handle with a null target and stores its IntPtr, cut to 32 bits, in
    /// the first four bytes of the object. The native object can then refer to a managed string
    /// without the GC moving or collecting it.
    /// </summary>
    [DebuggerStepThrough]
    internal static StringHandle* AllocGCHandle(StringHandle* thisPtr)
    {
        nint value = GCHandle.ToIntPtr(GCHandle.Alloc(null));
        *(int*)thisPtr = (int)value;
        return thisPtr;
    }

    /// <summary>
    /// Rebuilds the GCHandle from the stored int, frees it, then zeroes the slot, so the object no
    /// longer refers to the released handle.
    /// </summary>
    [DebuggerStepThrough]
    internal static void FreeGCHandle(StringHandle* thisPtr)
    {
        nint value = *(int*)thisPtr;
        GCHandle value2 = GCHandle.FromIntPtr(value);
        value2.Free();
        *(int*)thisPtr = 0;
    }

    /// <summary>
    /// Rebuilds the handle from the stored int and replaces its target. The previous string becomes
    /// collectable, and the new one stays reachable through the handle.
    /// </summary>
    [DebuggerStepThrough]
    internal static StringHandle* SetHandleMessage(StringHandle* thisPtr, string target)
    {
        nint value = *(int*)thisPtr;
        GCHandle value2 = GCHandle.FromIntPtr(value);
        value2.Target = target;
        return thisPtr;
    }

    /// <summary>
    /// Reads the handle target and casts it to string; a null target yields null.
    /// </summary>
    internal static string GetHandleMessage(StringHandle* thisPtr)
    {
        nint value = *(int*)thisPtr;
        GCHandle value2 = GCHandle.FromIntPtr(value);
        return (string)value2.Target;
    }

    /// <summary>
    /// Passes the address of a managed static method as an unmanaged-style function pointer, so the
    /// app-domain exit list can call AppDomainAtExitCallback later.
    /// </summary>
    internal static void RegisterAtExitAppDomain()
    {
        _atexit_m_appdomain((delegate*<void>)(&AppDomainAtExitCallback));
    }

    /// <summary>
    /// Initializes the at-exit lock only if needed, then checks again. The result reports whether
    /// the lock is actually ready, so callers get false if initialization failed.
    /// </summary>
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool EnsureAtExitInitialized()
    {
        if (!IsAtExitLockInitialized())
        {
            InitializeAtExitLock();
        }
        return IsAtExitLockInitialized();
    }

    /// <summary>
    /// Prepares the process exit list only when the lock is ready, and returns 1 on success and 0
    /// otherwise. The 128-byte block holds 32 slots of 4 bytes; begin and end start equal, so the
    /// list is empty.
    /// </summary>
    [DebuggerStepThrough]
    internal static int _initatexit_m()
    {
        int num = 0;
        if (EnsureAtExitInitialized())
        {
            IntPtr source = Marshal.AllocHGlobal(128);
            // The block address is stored encoded. Readers of ExitListBegin must decode it before
            // use, and ExitListEnd copies the encoded value, not a raw one.
            ExitListBegin = (delegate*<void>*)_encode_pointer(source.ToPointer());
            ExitListEnd = ExitListBegin;
            ExitListSize = 32u;
            num = 1;
        }
        return num;
    }

    /// <summary>
    /// Sets up the app-domain exit list the same way as _initatexit_m. It returns 1 even when the
    /// lock could not be initialized, in which case it leaves the three fields as they were.
    /// </summary>
    [DebuggerStepThrough]
    internal static int _initatexit_app_domain()
    {
        if (EnsureAtExitInitialized())
        {
            IntPtr source = Marshal.AllocHGlobal(128);
            __onexitbegin_app_domain = (delegate*<void>*)_encode_pointer(source.ToPointer());
            __onexitend_app_domain = __onexitbegin_app_domain;
            __exit_list_size_app_domain = 32u;
        }
        return 1;
    }

    /// <summary>
    /// Zeroes the stored handle slot first, so StoreHandleValue sees an empty slot when it stores
    /// the new value.
    /// </summary>
    [DebuggerStepThrough]
    internal static void SetHandleValue(ObjectHandle* thisPtr, object value)
    {
        *(int*)thisPtr = 0;
        StoreHandleValue(thisPtr, value);
    }

    /// <summary>
    /// A zero slot means no handle and yields null. Otherwise the GCHandle struct itself is boxed
    /// and returned as a ValueType; its target is not returned.
    /// </summary>
    [DebuggerStepThrough]
    internal static ValueType GetHandleValueObject(ObjectHandle* thisPtr)
    {
        int num = *(int*)thisPtr;
        if (num != 0)
        {
            nint value = num;
            return (ValueType)GCHandle.FromIntPtr(value);
        }
        return null;
    }

    /// <summary>
    /// Uses typeof(ThisModule) to find the module this code is compiled into, so token lookups
    /// resolve against that module's metadata.
    /// </summary>
    [DebuggerStepThrough]
    internal static ModuleHandle GetCurrentModuleHandle()
    {
        return typeof(ThisModule).Module.ModuleHandle;
    }

    /// <summary>
    /// Treats the numeric value of the passed pointer as a metadata method token, not as an
    /// address. It resolves that token in the current module and returns the method's native entry
    /// point.
    /// </summary>
    [DebuggerStepThrough]
    internal static delegate*<void*> ResolveMethodPointer(delegate*<void*> methodToken)
    {
        IntPtr intPtr = GetCurrentModuleHandle().ResolveMethodHandle((int)(void*)methodToken).GetFunctionPointer();
        return (delegate*<void*>)intPtr.ToPointer();
    }

    /// <summary>
    /// Reads the graph builder interface pointer stored at byte offset 2032 of the graph object;
    /// the value is returned as stored, with no null check.
    /// </summary>
    internal static IGraphBuilder* GetGraphBuilder(DshowGraph* thisPtr)
    {
        return (IGraphBuilder*)*(int*)((byte*)thisPtr + 2032);
    }

    /// <summary>
    /// Returns the status code that the MPEG graph keeps at byte offset 20.
    /// </summary>
    internal static int GetMpegStatus(CCustomMPEGraph* thisPtr)
    {
        return *(int*)((byte*)thisPtr + 20);
    }

    /// <summary>
    /// A negative stored status is a failure HRESULT; it is returned as is and both output flags
    /// are left untouched. Otherwise the bytes at offsets 16 and 17 are copied into the video and
    /// audio flags, and 0 is returned.
    /// </summary>
    internal static int GetMpegStreamFlags(CCustomMPEGraph* thisPtr, bool* bVideo, bool* bAudio)
    {
        int num = *(int*)((byte*)thisPtr + 20);
        if (num < 0)
        {
            return num;
        }
        *(byte*)bVideo = *((byte*)thisPtr + 16);
        *(byte*)bAudio = *((byte*)thisPtr + 17);
        return 0;
    }

    /// <summary>
    /// The Access*, *PtrValue and *PtrAddress helpers in this class share one layout: the smart
    /// pointer holds a 32-bit interface pointer at offset 0. Access and Value return the stored
    /// pointer, and Address returns the slot itself so a call can fill it.
    /// </summary>
    internal static ATL.ComPointerAAccess* AccessComPointerA(ATL.ComPointerA* thisPtr)
    {
        return (ATL.ComPointerAAccess*)*(int*)thisPtr;
    }

    /// <summary>
    /// True when the stored interface pointer is 0, i.e. the smart pointer holds nothing.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsNullHandle(ATL.ComPointerA* thisPtr)
    {
        return *(int*)thisPtr == 0;
    }

    /// <summary>
    /// First pointer at 4, last at 8, 16-byte elements. Example: first 0x1000 and last 0x1040 give
    /// 0x40 &gt;&gt; 4 = 4 elements. A zero first pointer means storage was never allocated, so the
    /// result is 0.
    /// </summary>
    internal static uint GetVectorCount(std.TrimFragmentList* thisPtr)
    {
        uint num = (uint)*(int*)((byte*)thisPtr + 4);
        int num2;
        if (num == 0u)
        {
            num2 = 0;
        }
        else
        {
            num2 = (*(int*)((byte*)thisPtr + 8) - (int)num) >> 4;
        }
        return (uint)num2;
    }

    internal static ATL.ComPointerBAccess* AccessComPointerB(ATL.ComPointerB* thisPtr)
    {
        return (ATL.ComPointerBAccess*)*(int*)thisPtr;
    }

    /// <summary>
    /// Each Init*Ptr helper in this class zeroes the interface slot and returns the same pointer,
    /// so a later release or null test sees an empty smart pointer.
    /// </summary>
    internal static ATL.ComPointerC* InitComPointerC(ATL.ComPointerC* thisPtr)
    {
        *(int*)thisPtr = 0;
        return thisPtr;
    }

    internal static ATL.ComPointerD* InitComPointerD(ATL.ComPointerD* thisPtr)
    {
        *(int*)thisPtr = 0;
        return thisPtr;
    }

    internal static IPin* PinPtrValue(ATL.PinPtr* thisPtr)
    {
        return (IPin*)*(int*)thisPtr;
    }

    internal static IPin** PinPtrAddress(ATL.PinPtr* thisPtr)
    {
        return (IPin**)thisPtr;
    }

    /// <summary>
    /// Uses the end-of-storage pointer at offset 12 instead of the last pointer. Example: first
    /// 0x1000 and end 0x1080 give 0x80 &gt;&gt; 4 = 8 slots, even if fewer are filled.
    /// </summary>
    internal static uint FrameInfoListCapacity(std.FrameInfoList* thisPtr)
    {
        uint num = (uint)*(int*)((byte*)thisPtr + 4);
        int num2;
        if (num == 0u)
        {
            num2 = 0;
        }
        else
        {
            num2 = (*(int*)((byte*)thisPtr + 12) - (int)num) >> 4;
        }
        return (uint)num2;
    }

    /// <summary>
    /// Builds a checked iterator: the container at offset 0 and the first element at offset 4. The
    /// container slot is cleared first. A first pointer above the last pointer goes to the
    /// invalid-parameter handler.
    /// </summary>
    internal static std.FrameInfoIterator* FrameInfoListBegin(std.FrameInfoList* thisPtr, std.FrameInfoIterator* result)
    {
        DllWmv2Avi.FramesInfo.Info* itPtr = (DllWmv2Avi.FramesInfo.Info*)*(int*)((byte*)thisPtr + 4);
        *(int*)result = 0;
        if ((uint)itPtr > (uint)*(int*)((byte*)thisPtr + 8))
        {
            _invalid_parameter_noinfo();
        }
        *(int*)result = (int)thisPtr;
        *(int*)((byte*)result + 4) = (int)itPtr;
        return result;
    }

    /// <summary>
    /// Builds the one-past-last iterator from the pointer at offset 8. The same ordering rule
    /// applies: first must not lie above last.
    /// </summary>
    internal static std.FrameInfoIterator* FrameInfoListEnd(std.FrameInfoList* thisPtr, std.FrameInfoIterator* result)
    {
        DllWmv2Avi.FramesInfo.Info* itPtr = (DllWmv2Avi.FramesInfo.Info*)*(int*)((byte*)thisPtr + 8);
        *(int*)result = 0;
        if ((uint)*(int*)((byte*)thisPtr + 4) > (uint)itPtr)
        {
            _invalid_parameter_noinfo();
        }
        *(int*)result = (int)thisPtr;
        *(int*)((byte*)result + 4) = (int)itPtr;
        return result;
    }

    /// <summary>
    /// Counts filled elements, not capacity, by using the last pointer at offset 8 and dividing the
    /// byte span by 16.
    /// </summary>
    internal static uint FrameInfoListSize(std.FrameInfoList* thisPtr)
    {
        uint num = (uint)*(int*)((byte*)thisPtr + 4);
        int num2;
        if (num == 0u)
        {
            num2 = 0;
        }
        else
        {
            num2 = (*(int*)((byte*)thisPtr + 8) - (int)num) >> 4;
        }
        return (uint)num2;
    }

    /// <summary>
    /// Allocator copies carry no state here; the target pointer is returned unchanged.
    /// </summary>
    [SpecialName]
    internal static std.FrameInfoAllocator* CopyFrameInfoAllocator(std.FrameInfoAllocator* thisPtr, std.FrameInfoAllocator* param1)
    {
        return thisPtr;
    }

    internal static ATL.ComPointerE* InitComPointerE(ATL.ComPointerE* thisPtr)
    {
        *(int*)thisPtr = 0;
        return thisPtr;
    }

    internal static std.TrimFragmentIterator* TrimFragmentListBegin(std.TrimFragmentList* thisPtr, std.TrimFragmentIterator* result)
    {
        DllWmv2Avi.TFragment* vcPtr = (DllWmv2Avi.TFragment*)*(int*)((byte*)thisPtr + 4);
        *(int*)result = 0;
        if ((uint)vcPtr > (uint)*(int*)((byte*)thisPtr + 8))
        {
            _invalid_parameter_noinfo();
        }
        *(int*)result = (int)thisPtr;
        *(int*)((byte*)result + 4) = (int)vcPtr;
        return result;
    }

    internal static ATL.ComPointerF* InitComPointerF(ATL.ComPointerF* thisPtr)
    {
        *(int*)thisPtr = 0;
        return thisPtr;
    }

    internal static ATL.ComPointerG* InitComPointerG(ATL.ComPointerG* thisPtr)
    {
        *(int*)thisPtr = 0;
        return thisPtr;
    }

    internal static ATL.PinPtr* InitPinPtr(ATL.PinPtr* thisPtr)
    {
        *(int*)thisPtr = 0;
        return thisPtr;
    }

    /// <summary>
    /// Upper limit on element count; AllocateFrameInfoList passes any larger capacity to
    /// ThrowFrameInfoListLength.
    /// </summary>
    internal static uint FrameInfoListMaxSize(std.FrameInfoList* thisPtr)
    {
        return 268435455u;
    }

    /// <summary>
    /// Frame-info elements get no per-element teardown. Destroying a range does nothing, and
    /// clearing only frees the block, unlike the wide-string list, which destroys each item.
    /// </summary>
    internal static void DestroyFrameInfoRange(std.FrameInfoList* thisPtr, DllWmv2Avi.FramesInfo.Info* _First, DllWmv2Avi.FramesInfo.Info* _Last)
    {
    }

    /// <summary>
    /// The element count is ignored; the whole block is released with delete.
    /// </summary>
    internal static void DeallocateFrameInfos(std.FrameInfoAllocator* thisPtr, DllWmv2Avi.FramesInfo.Info* _Ptr, uint __unnamed001)
    {
        delete(_Ptr);
    }

    internal static ATL.ComPointerA* InitComPointerA(ATL.ComPointerA* thisPtr)
    {
        *(int*)thisPtr = 0;
        return thisPtr;
    }

    internal static ATL.ComPointerB* InitComPointerB(ATL.ComPointerB* thisPtr)
    {
        *(int*)thisPtr = 0;
        return thisPtr;
    }

    /// <summary>
    /// Accepts any pointer from the container's first element up to and including one past its
    /// last, so end() is a valid position. Example: first 0x1000 and last 0x1040 accept 0x1040 but
    /// reject 0x1050 and 0x0FF0. A null container also goes to the handler.
    /// </summary>
    internal static std.FrameInfoIterator* InitFrameInfoIterator(std.FrameInfoIterator* result, DllWmv2Avi.FramesInfo.Info* _Ptr, std._Container_base* _Pvector)
    {
        *(int*)result = 0;
        if (_Pvector == null || (uint)*(int*)((byte*)_Pvector + 4) > (uint)_Ptr || (uint)_Ptr > (uint)*(int*)((byte*)_Pvector + 8))
        {
            _invalid_parameter_noinfo();
        }
        *(int*)result = (int)_Pvector;
        *(int*)((byte*)result + 4) = (int)_Ptr;
        return result;
    }

    /// <summary>
    /// Both iterators must name the same non-null container, or the invalid-parameter handler is
    /// called. The byte difference is then divided by 16. Example: 0x1030 minus 0x1010 is 0x20
    /// &gt;&gt; 4 = 2.
    /// </summary>
    internal static int FrameInfoIteratorDistance(std.FrameInfoIterator* thisPtr, std.FrameInfoConstIterator* _Right)
    {
        uint num = (uint)*(int*)thisPtr;
        if (num == 0u || (int)num != *(int*)_Right)
        {
            _invalid_parameter_noinfo();
        }
        return (*(int*)((byte*)thisPtr + 4) - *(int*)((byte*)_Right + 4)) >> 4;
    }

    /// <summary>
    /// Same container check as the distance helper, then compares only the element pointers at
    /// offset 4.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool FrameInfoIteratorsDiffer(std.FrameInfoConstIterator* thisPtr, std.FrameInfoConstIterator* _Right)
    {
        uint num = (uint)*(int*)thisPtr;
        if (num == 0u || (int)num != *(int*)_Right)
        {
            _invalid_parameter_noinfo();
        }
        return *(int*)((byte*)thisPtr + 4) != *(int*)((byte*)_Right + 4);
    }

    /// <summary>
    /// Same range check as InitFrameInfoIterator, for trim-fragment lists: from first up to one
    /// past last.
    /// </summary>
    internal static std.TrimFragmentIterator* InitTrimFragmentIterator(std.TrimFragmentIterator* result, DllWmv2Avi.TFragment* _Ptr, std._Container_base* _Pvector)
    {
        *(int*)result = 0;
        if (_Pvector == null || (uint)*(int*)((byte*)_Pvector + 4) > (uint)_Ptr || (uint)_Ptr > (uint)*(int*)((byte*)_Pvector + 8))
        {
            _invalid_parameter_noinfo();
        }
        *(int*)result = (int)_Pvector;
        *(int*)((byte*)result + 4) = (int)_Ptr;
        return result;
    }

    internal static uint FrameInfoAllocatorMaxSize(std.FrameInfoAllocator* thisPtr)
    {
        return 268435455u;
    }

    internal static std.FrameInfoConstIterator* InitFrameInfoConstIterator(std.FrameInfoConstIterator* result, DllWmv2Avi.FramesInfo.Info* _Ptr, std._Container_base* _Pvector)
    {
        *(int*)result = 0;
        if (_Pvector == null || (uint)*(int*)((byte*)_Pvector + 4) > (uint)_Ptr || (uint)_Ptr > (uint)*(int*)((byte*)_Pvector + 8))
        {
            _invalid_parameter_noinfo();
        }
        *(int*)result = (int)_Pvector;
        *(int*)((byte*)result + 4) = (int)_Ptr;
        return result;
    }

    /// <summary>
    /// Const form of the frame-info distance; it keeps the same container check and 16-byte
    /// divisor.
    /// </summary>
    internal static int FrameInfoConstIteratorDistance(std.FrameInfoConstIterator* thisPtr, std.FrameInfoConstIterator* _Right)
    {
        uint num = (uint)*(int*)thisPtr;
        if (num == 0u || (int)num != *(int*)_Right)
        {
            _invalid_parameter_noinfo();
        }
        return (*(int*)((byte*)thisPtr + 4) - *(int*)((byte*)_Right + 4)) >> 4;
    }

    /// <summary>
    /// Equality is the negation of FrameInfoIteratorsDiffer. Both raise the handler for mismatched
    /// or null containers before comparing positions.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool FrameInfoIteratorsEqual(std.FrameInfoConstIterator* thisPtr, std.FrameInfoConstIterator* _Right)
    {
        uint num = (uint)*(int*)thisPtr;
        if (num == 0u || (int)num != *(int*)_Right)
        {
            _invalid_parameter_noinfo();
        }
        return *(int*)((byte*)thisPtr + 4) == *(int*)((byte*)_Right + 4);
    }

    internal static std.TrimFragmentConstIterator* InitTrimFragmentConstIterator(std.TrimFragmentConstIterator* result, DllWmv2Avi.TFragment* _Ptr, std._Container_base* _Pvector)
    {
        *(int*)result = 0;
        if (_Pvector == null || (uint)*(int*)((byte*)_Pvector + 4) > (uint)_Ptr || (uint)_Ptr > (uint)*(int*)((byte*)_Pvector + 8))
        {
            _invalid_parameter_noinfo();
        }
        *(int*)result = (int)_Pvector;
        *(int*)((byte*)result + 4) = (int)_Ptr;
        return result;
    }

    /// <summary>
    /// Zeroes the first four bytes and returns the same pointer, leaving the checked pointer empty.
    /// </summary>
    internal static std.CheckedPointerA* InitCheckedPointerA(std.CheckedPointerA* thisPtr)
    {
        *(int*)thisPtr = 0;
        return thisPtr;
    }

    internal static std.CheckedPointerB* InitCheckedPointerB(std.CheckedPointerB* thisPtr)
    {
        *(int*)thisPtr = 0;
        return thisPtr;
    }

    /// <summary>
    /// No work: frame-info elements need no destruction, so the first and last bounds are ignored.
    /// </summary>
    internal static void DestroyFrameInfos(DllWmv2Avi.FramesInfo.Info* _First, DllWmv2Avi.FramesInfo.Info* _Last, std.FrameInfoAllocator* _Al)
    {
    }

    /// <summary>
    /// Unwrap helpers return the raw element pointer the iterator slot holds, removing the checked
    /// wrapper.
    /// </summary>
    internal static DllWmv2Avi.FramesInfo.Info* UnwrapFrameInfoIterator(DllWmv2Avi.FramesInfo.Info** _It)
    {
        return *_It;
    }

    /// <summary>
    /// Iterator tags carry no data. These category helpers return the caller's tag buffer, or a
    /// default tag, only so the right overload is picked.
    /// </summary>
    internal static std.random_access_iterator_tag* FrameInfoIteratorCategory(std.random_access_iterator_tag* result, DllWmv2Avi.FramesInfo.Info** param1, DllWmv2Avi.FramesInfo.Info** param2)
    {
        return result;
    }

    internal static std._Nonscalar_ptr_iterator_tag FrameInfoPointerCategory(DllWmv2Avi.FramesInfo.Info** param1, DllWmv2Avi.FramesInfo.Info** param2)
    {
        return default(std._Nonscalar_ptr_iterator_tag);
    }

    internal static void DestroyFrameInfos(DllWmv2Avi.FramesInfo.Info* _First, DllWmv2Avi.FramesInfo.Info* _Last, std.FrameInfoAllocator* _Al, std._Nonscalar_ptr_iterator_tag param3)
    {
    }

    internal static std._Undefined_move_tag FrameInfoMoveCategory(DllWmv2Avi.FramesInfo.Info** param1)
    {
        return default(std._Undefined_move_tag);
    }

    internal static void DestroyFrameInfo(std.FrameInfoAllocator* thisPtr, DllWmv2Avi.FramesInfo.Info* _Ptr)
    {
    }

    internal static DllWmv2Avi.FramesInfo.Info* UnwrapFrameInfoIterator(DllWmv2Avi.FramesInfo.Info** _It, std._Unchanged_checked_iterator_base_type_tag value)
    {
        return *_It;
    }

    internal static void DestroyFrameInfoItem(DllWmv2Avi.FramesInfo.Info* _Ptr)
    {
    }

    /// <summary>
    /// Placement form: it allocates nothing and returns the storage it was given, so a constructor
    /// can run at that address.
    /// </summary>
    internal static void* @new(uint param1, void* param2)
    {
        return param2;
    }

    /// <summary>
    /// Clears the container link at offset 0, so the new iterator is not attached to any container.
    /// </summary>
    internal static std._Iterator_base* InitIteratorBase(std._Iterator_base* thisPtr)
    {
        *(int*)thisPtr = 0;
        return thisPtr;
    }

    /// <summary>
    /// The message is a narrow string member that starts 12 bytes into the exception object; its
    /// characters are fetched with GetNarrowStringChars.
    /// </summary>
    internal static sbyte* GetLogicErrorMessage(std.logic_error* _this)
    {
        return GetNarrowStringChars((std.NarrowString*)((byte*)_this + 12));
    }

    /// <summary>
    /// Same 12-byte offset as the logic-error message helper.
    /// </summary>
    internal static sbyte* GetRuntimeErrorMessage(std.runtime_error* _this)
    {
        return GetNarrowStringChars((std.NarrowString*)((byte*)_this + 12));
    }

    /// <summary>
    /// Input and output lookups share GetPin and differ only in the pin direction passed; nPin
    /// selects which pin of that direction.
    /// </summary>
    internal static int GetInputPin(IBaseFilter* pFilter, int nPin, IPin** ppPin)
    {
        return GetPin(pFilter, _PinDirection.PINDIR_INPUT, nPin, ppPin);
    }

    internal static int GetOutputPin(IBaseFilter* pFilter, int nPin, IPin** ppPin)
    {
        return GetPin(pFilter, _PinDirection.PINDIR_OUTPUT, nPin, ppPin);
    }

    /// <summary>
    /// BeforeGraphRun and AfterGraphStop are empty hooks; calling them has no effect.
    /// </summary>
    internal static void BeforeGraphRun(DshowGraph* pGraph)
    {
    }

    internal static void AfterGraphStop(DshowGraph* pGraph)
    {
    }

    /// <summary>
    /// The graph's 64-bit timestamp is kept at byte offset 16.
    /// </summary>
    internal static long GetGraphTimestamp(DshowGraph* thisPtr)
    {
        return *(long*)((byte*)thisPtr + 16);
    }

    /// <summary>
    /// lstrcpynW copies at most 999 characters plus a terminator into the 1000-character buffer at
    /// offset 28, so long texts are cut off instead of overrunning. That buffer ends at byte 2028,
    /// before the graph builder pointer at 2032. The HRESULT goes in at offset 24.
    /// </summary>
    internal static void SetGraphError(DshowGraph* thisPtr, int hr, char* szError)
    {
        lstrcpynW((char*)((byte*)thisPtr + 28), szError, 1000);
        *(int*)((byte*)thisPtr + 24) = hr;
    }

    /// <summary>
    /// A null buffer skips the copy but still returns the stored HRESULT. A non-null buffer must
    /// hold 1000 characters.
    /// </summary>
    internal static int GetGraphErrorText(DshowGraph* thisPtr, char* szError)
    {
        if (szError != null)
        {
            lstrcpynW(szError, (char*)((byte*)thisPtr + 28), 1000);
        }
        return *(int*)((byte*)thisPtr + 24);
    }

    /// <summary>
    /// Only negative HRESULTs count as failure: they are recorded with their text, and false is
    /// returned. A positive code such as S_FALSE (1) returns true and leaves the stored error
    /// untouched.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool CheckGraphHResult(DshowGraph* thisPtr, int hr, char* szErrTxt)
    {
        if (hr < 0)
        {
            lstrcpynW((char*)((byte*)thisPtr + 28), szErrTxt, 1000);
            *(int*)((byte*)thisPtr + 24) = hr;
            return false;
        }
        return true;
    }

    /// <summary>
    /// Loads the graph builder from offset 2032 and passes it to the builder-based overload.
    /// </summary>
    internal static int GetFilterFromGraph(DshowGraph* thisPtr, IBaseFilter** ppFilter)
    {
        return GetFilterFromGraph((IGraphBuilder*)*(int*)((byte*)thisPtr + 2032), ppFilter);
    }

    internal static ATL.BaseFilterPtrBase* InitBaseFilterPtrBase(ATL.BaseFilterPtrBase* thisPtr)
    {
        *(int*)thisPtr = 0;
        return thisPtr;
    }

    /// <summary>
    /// Returns the stored filter pointer without adding a reference; the smart pointer still owns
    /// it.
    /// </summary>
    internal static IBaseFilter* BaseFilterPtrValue(ATL.BaseFilterPtr* thisPtr)
    {
        return (IBaseFilter*)*(int*)thisPtr;
    }

    internal static IBaseFilter** BaseFilterPtrAddress(ATL.BaseFilterPtr* thisPtr)
    {
        return (IBaseFilter**)thisPtr;
    }

    internal static ATL.FileSinkFilter2PtrBase* InitFileSinkFilter2PtrBase(ATL.FileSinkFilter2PtrBase* thisPtr)
    {
        *(int*)thisPtr = 0;
        return thisPtr;
    }

    internal static IFileSinkFilter2** FileSinkFilter2PtrAddress(ATL.FileSinkFilter2Ptr* thisPtr)
    {
        return (IFileSinkFilter2**)thisPtr;
    }

    internal static ATL.FileSinkFilter2Access* AccessFileSinkFilter2Ptr(ATL.FileSinkFilter2Ptr* thisPtr)
    {
        return (ATL.FileSinkFilter2Access*)*(int*)thisPtr;
    }

    internal static ATL.FileSinkFilterPtrBase* InitFileSinkFilterPtrBase(ATL.FileSinkFilterPtrBase* thisPtr)
    {
        *(int*)thisPtr = 0;
        return thisPtr;
    }

    internal static IFileSinkFilter** FileSinkFilterPtrAddress(ATL.FileSinkFilterPtr* thisPtr)
    {
        return (IFileSinkFilter**)thisPtr;
    }

    internal static ATL.FileSinkFilterAccess* AccessFileSinkFilterPtr(ATL.FileSinkFilterPtr* thisPtr)
    {
        return (ATL.FileSinkFilterAccess*)*(int*)thisPtr;
    }

    internal static ATL.EnumFiltersPtrBase* InitEnumFiltersPtrBase(ATL.EnumFiltersPtrBase* thisPtr)
    {
        *(int*)thisPtr = 0;
        return thisPtr;
    }

    internal static IEnumFilters** EnumFiltersPtrAddress(ATL.EnumFiltersPtr* thisPtr)
    {
        return (IEnumFilters**)thisPtr;
    }

    internal static ATL.EnumFiltersAccess* AccessEnumFiltersPtr(ATL.EnumFiltersPtr* thisPtr)
    {
        return (ATL.EnumFiltersAccess*)*(int*)thisPtr;
    }

    internal static ATL.BaseFilterPtr* InitBaseFilterPtr(ATL.BaseFilterPtr* thisPtr)
    {
        *(int*)thisPtr = 0;
        return thisPtr;
    }

    internal static ATL.FileSinkFilter2Ptr* InitFileSinkFilter2Ptr(ATL.FileSinkFilter2Ptr* thisPtr)
    {
        *(int*)thisPtr = 0;
        return thisPtr;
    }

    internal static ATL.FileSinkFilterPtr* InitFileSinkFilterPtr(ATL.FileSinkFilterPtr* thisPtr)
    {
        *(int*)thisPtr = 0;
        return thisPtr;
    }

    internal static ATL.EnumFiltersPtr* InitEnumFiltersPtr(ATL.EnumFiltersPtr* thisPtr)
    {
        *(int*)thisPtr = 0;
        return thisPtr;
    }

    /// <summary>
    /// Plain forwarder to IsEqualGUID, returning 1 or 0.
    /// </summary>
    internal static int IsEqualGuidFast(_GUID* guidOne, _GUID* guidOther)
    {
        return IsEqualGUID(guidOne, guidOther);
    }

    /// <summary>
    /// Compares the 16 bytes of the GUID in order and returns 0 at the first mismatch, 1 if all
    /// match. No field-by-field interpretation is done.
    /// </summary>
    internal static int IsEqualGUID(_GUID* rguid1, _GUID* rguid2)
    {
        byte* left = (byte*)rguid1;
        byte* right = (byte*)rguid2;
        for (uint i = 0u; i < 16u; i++)
        {
            if (left[i] != right[i])
            {
                return 0;
            }
        }
        return 1;
    }

    /// <summary>
    /// Inverts IsEqualGUID: 1 when any byte differs.
    /// </summary>
    internal static int IsNotEqualGuid(_GUID* guidOne, _GUID* guidOther)
    {
        return IsEqualGUID(guidOne, guidOther) == 0 ? 1 : 0;
    }

    /// <summary>
    /// Clears the log object's first two bytes. If a global logger exists, this raises the client
    /// count at its offset 4 by one, stopping at 99. Example: 98 becomes 99, and 99 stays 99.
    /// </summary>
    internal static MyLog* ConstructLog(MyLog* _this)
    {
        *(byte*)_this = 0;
        *((byte*)_this + 1) = 0;
        if (g_pLogger != null)
        {
            int* clients = (int*)((byte*)g_pLogger + 4);
            uint num = (uint)*clients;
            if (num < 99u)
            {
                *clients = (int)num + 1;
            }
        }
        return _this;
    }

    /// <summary>
    /// With no global logger, the event text is silently dropped.
    /// </summary>
    internal static void LogEvent(MyLog* _this, char* strEvent)
    {
        if (g_pLogger != null)
        {
            WriteLoggerEvent(g_pLogger, strEvent);
        }
    }

    /// <summary>
    /// Closes the file stored at offset 0; the pointer left there is not cleared.
    /// </summary>
    internal static void CloseLogger(MyLogger* thisPtr)
    {
        fclose((_iobuf*)*(int*)thisPtr);
    }

    /// <summary>
    /// Same capped increment as in ConstructLog: the count never goes above 99.
    /// </summary>
    internal static void AddLoggerClient(MyLogger* thisPtr)
    {
        uint num = (uint)*(int*)((byte*)thisPtr + 4);
        if (num < 99u)
        {
            *(int*)((byte*)thisPtr + 4) = (int)num + 1;
        }
    }

    /// <summary>
    /// Lowers the client count, never below 0; at 0 the call does nothing.
    /// </summary>
    internal static void RemoveLoggerClient(MyLogger* thisPtr)
    {
        uint num = (uint)*(int*)((byte*)thisPtr + 4);
        if (num != 0u)
        {
            *(int*)((byte*)thisPtr + 4) = (int)num - 1;
        }
    }

    /// <summary>
    /// Timestamps are 8-byte longs, so the byte span is shifted right by 3. Example: first 0x2000
    /// and last 0x2028 give 0x28 &gt;&gt; 3 = 5 entries.
    /// </summary>
    internal static uint TimestampListSize(std.TimestampList* thisPtr)
    {
        uint num = (uint)*(int*)((byte*)thisPtr + 4);
        int num2;
        if (num == 0u)
        {
            num2 = 0;
        }
        else
        {
            num2 = (*(int*)((byte*)thisPtr + 8) - (int)num) >> 3;
        }
        return (uint)num2;
    }

    /// <summary>
    /// Any index at or beyond the size, or an unallocated list, goes to the invalid-parameter
    /// handler. The address is first plus index times 8. Example: index 2 and first 0x2000 give
    /// 0x2010.
    /// </summary>
    internal static long* TimestampAt(std.TimestampList* thisPtr, uint _Pos)
    {
        uint num = (uint)*(int*)((byte*)thisPtr + 4);
        if (num == 0u || _Pos >= (uint)((*(int*)((byte*)thisPtr + 8) - (int)num) >> 3))
        {
            _invalid_parameter_noinfo();
        }
        return (long*)((int)(_Pos * 8u) + *(int*)((byte*)thisPtr + 4));
    }

    /// <summary>
    /// Capacity reads the end pointer at offset 12 with the same 8-byte divisor.
    /// </summary>
    internal static uint TimestampListCapacity(std.TimestampList* thisPtr)
    {
        uint num = (uint)*(int*)((byte*)thisPtr + 4);
        int num2;
        if (num == 0u)
        {
            num2 = 0;
        }
        else
        {
            num2 = (*(int*)((byte*)thisPtr + 12) - (int)num) >> 3;
        }
        return (uint)num2;
    }

    /// <summary>
    /// Begin iterator for timestamps: first must not lie above last.
    /// </summary>
    internal static std.TimestampIterator* TimestampListBegin(std.TimestampList* thisPtr, std.TimestampIterator* result)
    {
        long* first = (long*)*(int*)((byte*)thisPtr + 4);
        *(int*)result = 0;
        if ((uint)first > (uint)*(int*)((byte*)thisPtr + 8))
        {
            _invalid_parameter_noinfo();
        }
        *(int*)result = (int)thisPtr;
        *(int*)((byte*)result + 4) = (int)first;
        return result;
    }

    /// <summary>
    /// End iterator for timestamps, built from the last pointer at offset 8.
    /// </summary>
    internal static std.TimestampIterator* TimestampListEnd(std.TimestampList* thisPtr, std.TimestampIterator* result)
    {
        long* last = (long*)*(int*)((byte*)thisPtr + 8);
        *(int*)result = 0;
        if ((uint)*(int*)((byte*)thisPtr + 4) > (uint)last)
        {
            _invalid_parameter_noinfo();
        }
        *(int*)result = (int)thisPtr;
        *(int*)((byte*)result + 4) = (int)last;
        return result;
    }

    /// <summary>
    /// Writes *_Val into _Count consecutive slots. The value is read again on each pass, so a _Val
    /// that points into the range being filled sees the updates.
    /// </summary>
    internal static long* FillTimestamps(std.TimestampList* thisPtr, long* _Ptr, uint _Count, long* _Val)
    {
        uint num = _Count;
        long* ptr2 = _Ptr;
        if (0u < _Count)
        {
            do
            {
                *ptr2 = *_Val;
                num--;
                ptr2++;
            }
            while (num > 0u);
        }
        // The return value is one past the filled range. Example: count 3 from 0x2000 returns
        // 0x2018; count 0 returns _Ptr unchanged.
        return (long*)((int)(_Count * 8u) + (nint)_Ptr);
    }

    [SpecialName]
    internal static std.TimestampAllocator* CopyTimestampAllocator(std.TimestampAllocator* thisPtr, std.TimestampAllocator* param1)
    {
        return thisPtr;
    }

    /// <summary>
    /// Upper limit on timestamp count; AllocateTimestampList passes larger capacities to
    /// ThrowTimestampListLength.
    /// </summary>
    internal static uint TimestampListMaxSize(std.TimestampList* thisPtr)
    {
        return 536870911u;
    }

    internal static void DestroyTimestampRange(std.TimestampList* thisPtr, long* _First, long* _Last)
    {
    }

    /// <summary>
    /// The count is ignored; the whole block is released with delete.
    /// </summary>
    internal static void DeallocateTimestamps(std.TimestampAllocator* thisPtr, long* _Ptr, uint __unnamed001)
    {
        delete(_Ptr);
    }

    /// <summary>
    /// Same range rule as the other iterator initializers, with timestamp pointers.
    /// </summary>
    internal static std.TimestampIterator* InitTimestampIterator(std.TimestampIterator* result, long* _Ptr, std._Container_base* _Pvector)
    {
        *(int*)result = 0;
        if (_Pvector == null || (uint)*(int*)((byte*)_Pvector + 4) > (uint)_Ptr || (uint)_Ptr > (uint)*(int*)((byte*)_Pvector + 8))
        {
            _invalid_parameter_noinfo();
        }
        *(int*)result = (int)_Pvector;
        *(int*)((byte*)result + 4) = (int)_Ptr;
        return result;
    }

    /// <summary>
    /// Requires the same non-null container, then divides the byte difference by 8.
    /// </summary>
    internal static int TimestampIteratorDistance(std.TimestampIterator* thisPtr, std.TimestampConstIterator* _Right)
    {
        uint num = (uint)*(int*)thisPtr;
        if (num == 0u || (int)num != *(int*)_Right)
        {
            _invalid_parameter_noinfo();
        }
        return (*(int*)((byte*)thisPtr + 4) - *(int*)((byte*)_Right + 4)) >> 3;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TimestampIteratorsDiffer(std.TimestampConstIterator* thisPtr, std.TimestampConstIterator* _Right)
    {
        uint num = (uint)*(int*)thisPtr;
        if (num == 0u || (int)num != *(int*)_Right)
        {
            _invalid_parameter_noinfo();
        }
        return *(int*)((byte*)thisPtr + 4) != *(int*)((byte*)_Right + 4);
    }

    internal static uint TimestampAllocatorMaxSize(std.TimestampAllocator* thisPtr)
    {
        return 536870911u;
    }

    internal static std.TimestampConstIterator* InitTimestampConstIterator(std.TimestampConstIterator* result, long* _Ptr, std._Container_base* _Pvector)
    {
        *(int*)result = 0;
        if (_Pvector == null || (uint)*(int*)((byte*)_Pvector + 4) > (uint)_Ptr || (uint)_Ptr > (uint)*(int*)((byte*)_Pvector + 8))
        {
            _invalid_parameter_noinfo();
        }
        *(int*)result = (int)_Pvector;
        *(int*)((byte*)result + 4) = (int)_Ptr;
        return result;
    }

    internal static int TimestampConstIteratorDistance(std.TimestampConstIterator* thisPtr, std.TimestampConstIterator* _Right)
    {
        uint num = (uint)*(int*)thisPtr;
        if (num == 0u || (int)num != *(int*)_Right)
        {
            _invalid_parameter_noinfo();
        }
        return (*(int*)((byte*)thisPtr + 4) - *(int*)((byte*)_Right + 4)) >> 3;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TimestampIteratorsEqual(std.TimestampConstIterator* thisPtr, std.TimestampConstIterator* _Right)
    {
        uint num = (uint)*(int*)thisPtr;
        if (num == 0u || (int)num != *(int*)_Right)
        {
            _invalid_parameter_noinfo();
        }
        return *(int*)((byte*)thisPtr + 4) == *(int*)((byte*)_Right + 4);
    }

    internal static std.TimestampCheckedIterator* InitTimestampCheckedIterator(std.TimestampCheckedIterator* thisPtr)
    {
        *(int*)thisPtr = 0;
        return thisPtr;
    }

    /// <summary>
    /// Copies [_First, _Last) to _Dest with memmove_s, so overlapping ranges are handled. It
    /// returns the end of the destination. Example: 3 longs is 24 bytes, so dest 0x3000 returns
    /// 0x3018. An empty or reversed range copies nothing but still returns the computed address.
    /// </summary>
    internal static long* CopyTimestamps(long* _First, long* _Last, long* _Dest)
    {
        int count = (int)(((nint)_Last - (nint)_First) >> 3);
        int num = count * 8;
        nint result = num + (nint)_Dest;
        if (count > 0)
        {
            memmove_s(_Dest, (uint)num, _First, (uint)num);
        }
        return (long*)result;
    }

    /// <summary>
    /// Same fill as FillTimestamps, without a return value; the allocator argument is not used.
    /// </summary>
    internal static void FillTimestampsUninitialized(long* _First, uint _Count, long* _Val, std.TimestampAllocator* _Al)
    {
        uint num = _Count;
        long* ptr2 = _First;
        if (0u < _Count)
        {
            do
            {
                *ptr2 = *_Val;
                num--;
                ptr2++;
            }
            while (num > 0u);
        }
    }

    internal static void DestroyTimestamps(long* _First, long* _Last, std.TimestampAllocator* _Al)
    {
    }

    /// <summary>
    /// List-member form of CopyTimestamps: the same byte count, memmove_s and returned end.
    /// </summary>
    internal static long* CopyTimestampsInto(std.TimestampList* thisPtr, long* _First, long* _Last, long* _Ptr)
    {
        uint num = (uint)(int)(((nint)_Last - (nint)_First) >> 3);
        int num2 = (int)num * 8;
        nint result = num2 + (nint)_Ptr;
        if (num > 0u)
        {
            memmove_s(_Ptr, (uint)num2, _First, (uint)num2);
        }
        return (long*)result;
    }

    /// <summary>
    /// Fills until the pointer reaches _Last, so _First equal to _Last writes nothing. _Last must
    /// be reachable from _First in 8-byte steps.
    /// </summary>
    internal static void FillTimestampRange(long* _First, long* _Last, long* _Val)
    {
        long* ptr = _First;
        if (_First != _Last)
        {
            do
            {
                *ptr = *_Val;
                ptr++;
            }
            while (ptr != _Last);
        }
    }

    /// <summary>
    /// _Dest marks the end of the destination. The start is _Dest minus the byte count, and
    /// memmove_s copies the whole block at once, so overlap is handled without a backward loop.
    /// Example: 2 longs with dest 0x3010 copy to 0x3000 and return 0x3000.
    /// </summary>
    internal static long* CopyTimestampsBackward(long* _First, long* _Last, long* _Dest)
    {
        int count = (int)(((nint)_Last - (nint)_First) >> 3);
        int num = count * 8;
        long* num2 = (long*)((byte*)_Dest - num);
        if (count > 0)
        {
            memmove_s(num2, (uint)num, _First, (uint)num);
        }
        return num2;
    }

    internal static long* UnwrapTimestampIterator(long** _It)
    {
        return *_It;
    }

    internal static std.random_access_iterator_tag* TimestampIteratorCategory(std.random_access_iterator_tag* result, long** param1, long** param2)
    {
        return result;
    }

    internal static std._Scalar_ptr_iterator_tag TimestampPointerCategory(long** param1, long** param2)
    {
        return default(std._Scalar_ptr_iterator_tag);
    }

    /// <summary>
    /// Same as CopyTimestamps; the tag parameters only pick this overload.
    /// </summary>
    internal static long* CopyTimestampsChecked(long* _First, long* _Last, long* _Dest, std.random_access_iterator_tag param3, std._Scalar_ptr_iterator_tag param4, std._Range_checked_iterator_tag param5)
    {
        int count = (int)(((nint)_Last - (nint)_First) >> 3);
        int num = count * 8;
        nint result = num + (nint)_Dest;
        if (count > 0)
        {
            memmove_s(_Dest, (uint)num, _First, (uint)num);
        }
        return (long*)result;
    }

    /// <summary>
    /// Same counted fill; the allocator and tag parameters are unused.
    /// </summary>
    internal static void FillTimestampsChecked(long* _First, uint _Count, long* _Val, std.TimestampAllocator* param3, std._Scalar_ptr_iterator_tag param4, std._Range_checked_iterator_tag param5)
    {
        uint num = _Count;
        long* ptr2 = _First;
        if (0u < _Count)
        {
            do
            {
                *ptr2 = *_Val;
                num--;
                ptr2++;
            }
            while (num > 0u);
        }
    }

    internal static void DestroyTimestamps(long* _First, long* _Last, std.TimestampAllocator* _Al, std._Scalar_ptr_iterator_tag param3)
    {
    }

    /// <summary>
    /// Same forward block copy as CopyTimestamps, into storage that need not hold values yet; longs
    /// need no construction, so a byte move is enough.
    /// </summary>
    internal static long* UninitializedCopyTimestamps(long* _First, long* _Last, long* _Dest, std.TimestampAllocator* _Al)
    {
        uint num = (uint)(int)(((nint)_Last - (nint)_First) >> 3);
        int num2 = (int)num * 8;
        nint result = num2 + (nint)_Dest;
        if (num > 0u)
        {
            memmove_s(_Dest, (uint)num2, _First, (uint)num2);
        }
        return (long*)result;
    }

    /// <summary>
    /// Same fill-to-end loop as FillTimestampRange, moving _First itself instead of a copy.
    /// </summary>
    internal static void FillTimestampRangeChecked(long* _First, long* _Last, long* _Val)
    {
        if (_First != _Last)
        {
            do
            {
                *_First = *_Val;
                _First++;
            }
            while (_First != _Last);
        }
    }

    internal static std._Undefined_move_tag TimestampMoveCategory(long** param1)
    {
        return default(std._Undefined_move_tag);
    }

    /// <summary>
    /// Same as CopyTimestampsBackward; the tags only pick this overload.
    /// </summary>
    internal static long* CopyTimestampsBackwardChecked(long* _First, long* _Last, long* _Dest, std.random_access_iterator_tag param3, std._Undefined_move_tag param4, std._Range_checked_iterator_tag param5)
    {
        int count = (int)(((nint)_Last - (nint)_First) >> 3);
        int num = count * 8;
        long* num2 = (long*)((byte*)_Dest - num);
        if (count > 0)
        {
            memmove_s(num2, (uint)num, _First, (uint)num);
        }
        return num2;
    }

    internal static long* UnwrapTimestampIterator(long** _It, std._Unchanged_checked_iterator_base_type_tag value)
    {
        return *_It;
    }

    /// <summary>
    /// Counted fill with the same rereading of *_Val on each pass.
    /// </summary>
    internal static void FillTimestampCount(long* _First, uint _Count, long* _Val)
    {
        uint num = _Count;
        long* ptr2 = _First;
        if (0u < _Count)
        {
            do
            {
                *ptr2 = *_Val;
                num--;
                ptr2++;
            }
            while (num > 0u);
        }
    }

    /// <summary>
    /// A move of longs is a plain copy here, done with memmove_s like the other forward copies.
    /// </summary>
    internal static long* UninitializedMoveTimestamps(long* _First, long* _Last, long* _Dest, std.TimestampAllocator* _Al, std._Undefined_move_tag param4, std._Range_checked_iterator_tag param5)
    {
        uint num = (uint)(int)(((nint)_Last - (nint)_First) >> 3);
        int num2 = (int)num * 8;
        nint result = num2 + (nint)_Dest;
        if (num > 0u)
        {
            memmove_s(_Dest, (uint)num2, _First, (uint)num2);
        }
        return (long*)result;
    }

    /// <summary>
    /// Another tagged copy of CopyTimestampsBackward, with the same start computation and returned
    /// start.
    /// </summary>
    internal static long* CopyTimestampsBackwardScalar(long* _First, long* _Last, long* _Dest, std.random_access_iterator_tag param3, std._Scalar_ptr_iterator_tag param4, std._Range_checked_iterator_tag param5)
    {
        int count = (int)(((nint)_Last - (nint)_First) >> 3);
        int num = count * 8;
        long* num2 = (long*)((byte*)_Dest - num);
        if (count > 0)
        {
            memmove_s(num2, (uint)num, _First, (uint)num);
        }
        return num2;
    }

    internal static std.random_access_iterator_tag* TimestampIteratorCategoryOf(std.random_access_iterator_tag* result, long** param1)
    {
        return result;
    }

    /// <summary>
    /// Counted fill again; both tags are unused.
    /// </summary>
    internal static void FillTimestampCountChecked(long* _First, uint _Count, long* _Val, std.random_access_iterator_tag param3, std._Range_checked_iterator_tag param4)
    {
        uint num = _Count;
        long* ptr2 = _First;
        if (0u < _Count)
        {
            do
            {
                *ptr2 = *_Val;
                num--;
                ptr2++;
            }
            while (num > 0u);
        }
    }

    /// <summary>
    /// Same forward block copy and returned end as the other uninitialized copies.
    /// </summary>
    internal static long* UninitializedCopyTimestampsUnchecked(long* _First, long* _Last, long* _Dest, std.TimestampAllocator* _Al)
    {
        uint num = (uint)(int)(((nint)_Last - (nint)_First) >> 3);
        int num2 = (int)num * 8;
        nint result = num2 + (nint)_Dest;
        if (num > 0u)
        {
            memmove_s(_Dest, (uint)num2, _First, (uint)num2);
        }
        return (long*)result;
    }

    /// <summary>
    /// Counted fill that moves _First and _Count directly; count 0 writes nothing.
    /// </summary>
    internal static void FillTimestampCountChecked(long* _First, uint _Count, long* _Val, std._Range_checked_iterator_tag param3)
    {
        if (_Count > 0u)
        {
            do
            {
                *_First = *_Val;
                _Count--;
                _First++;
            }
            while (_Count > 0u);
        }
    }

    /// <summary>
    /// Tagged copy of UninitializedCopyTimestamps; the allocator and tags are unused.
    /// </summary>
    internal static long* UninitializedCopyTimestampsScalar(long* _First, long* _Last, long* _Dest, std.TimestampAllocator* param3, std._Scalar_ptr_iterator_tag param4, std._Range_checked_iterator_tag param5)
    {
        uint num = (uint)(int)(((nint)_Last - (nint)_First) >> 3);
        int num2 = (int)num * 8;
        nint result = num2 + (nint)_Dest;
        if (num > 0u)
        {
            memmove_s(_Dest, (uint)num2, _First, (uint)num2);
        }
        return (long*)result;
    }

    /// <summary>
    /// Stores the HRESULT as the exception object's only field.
    /// </summary>
    internal static ATL.CAtlException* InitAtlException(ATL.CAtlException* thisPtr, int hr)
    {
        *(int*)thisPtr = hr;
        return thisPtr;
    }

    /// <summary>
    /// The time span is a single 64-bit value at offset 0; set and get copy it directly.
    /// </summary>
    internal static ATL.CTimeSpan* SetTimeSpan(ATL.CTimeSpan* thisPtr, long time)
    {
        *(long*)thisPtr = time;
        return thisPtr;
    }

    internal static long GetTimeSpan(ATL.CTimeSpan* thisPtr)
    {
        return *(long*)thisPtr;
    }

    /// <summary>
    /// AddRef and Release return fixed values and keep no count, so these calls never destroy the
    /// trimmer object.
    /// </summary>
    internal static uint AddTrimmerMpegRef(TrimmerMPEG* thisPtr)
    {
        return 2u;
    }

    internal static uint ReleaseTrimmerMpegRef(TrimmerMPEG* thisPtr)
    {
        return 1u;
    }

    /// <summary>
    /// The created-filter notification accepts every filter by returning 0.
    /// </summary>
    internal static int OnMpegFilterCreated(TrimmerMPEG* thisPtr, IBaseFilter* pFil)
    {
        return 0;
    }

    internal static IAMGraphBuilderCallback* AsGraphBuilderCallback(IAMGraphBuilderCallback* result)
    {
        return result;
    }

    /// <summary>
    /// For message 32769 it reads the window long at index -6 as a trimmer pointer and handles the
    /// graph event when that pointer is non-null. Every message, including that one, is then passed
    /// to DefWindowProcW.
    /// </summary>
    internal static int TrimmerMpegWndProc(HWND__* hwnd, uint Msg, uint wParam, int lParam)
    {
        if (Msg == 32769u)
        {
            TrimmerMPEG* ptr = (TrimmerMPEG*)GetWindowLongW(hwnd, -6);
            if (ptr != null)
            {
                HandleMpegGraphEvent(ptr);
            }
        }
        return DefWindowProcW(hwnd, Msg, wParam, lParam);
    }

    /// <summary>
    /// Clears the first, last and end pointers at offsets 4, 8 and 12; offset 0 is left as it was.
    /// </summary>
    internal static std.WideStringList* InitWideStringList(std.WideStringList* thisPtr)
    {
        *(int*)((byte*)thisPtr + 4) = 0;
        *(int*)((byte*)thisPtr + 8) = 0;
        *(int*)((byte*)thisPtr + 12) = 0;
        return thisPtr;
    }

    /// <summary>
    /// Destroying the list is a full clear: elements are destroyed, then the block is freed.
    /// </summary>
    internal static void DestroyWideStringList(std.WideStringList* thisPtr)
    {
        ClearWideStringList(thisPtr);
    }

    /// <summary>
    /// Wide strings take 28 bytes each, so the span is divided by 28. Example: first 0x3000 and
    /// last 0x3054 give 84 / 28 = 3 strings.
    /// </summary>
    internal static uint WideStringListSize(std.WideStringList* thisPtr)
    {
        uint num = (uint)*(int*)((byte*)thisPtr + 4);
        int num2;
        if (num == 0u)
        {
            num2 = 0;
        }
        else
        {
            num2 = (*(int*)((byte*)thisPtr + 8) - (int)num) / 28;
        }
        return (uint)num2;
    }

    /// <summary>
    /// Bounds-checked like TimestampAt, with a stride of 28. Example: index 2 and first 0x3000 give
    /// 0x3038.
    /// </summary>
    internal static std.WideString* WideStringAt(std.WideStringList* thisPtr, uint _Pos)
    {
        uint num = (uint)*(int*)((byte*)thisPtr + 4);
        if (num == 0u || _Pos >= (uint)((*(int*)((byte*)thisPtr + 8) - (int)num) / 28))
        {
            _invalid_parameter_noinfo();
        }
        return (std.WideString*)((int)(_Pos * 28u) + *(int*)((byte*)thisPtr + 4));
    }

    /// <summary>
    /// Like the other Init*PtrBase helpers, this leaves the slot empty.
    /// </summary>
    internal static ATL.MediaEventExPtrBase* InitMediaEventExPtrBase(ATL.MediaEventExPtrBase* thisPtr)
    {
        *(int*)thisPtr = 0;
        return thisPtr;
    }

    internal static IMediaEventEx** MediaEventExPtrAddress(ATL.MediaEventExPtr* thisPtr)
    {
        return (IMediaEventEx**)thisPtr;
    }

    internal static ATL.MediaEventExAccess* AccessMediaEventExPtr(ATL.MediaEventExPtr* thisPtr)
    {
        return (ATL.MediaEventExAccess*)*(int*)thisPtr;
    }

    internal static ATL.TimelineObjPtrBase* InitTimelineObjPtrBase(ATL.TimelineObjPtrBase* thisPtr)
    {
        *(int*)thisPtr = 0;
        return thisPtr;
    }

    internal static IAMTimelineObj* TimelineObjPtrValue(ATL.TimelineObjPtr* thisPtr)
    {
        return (IAMTimelineObj*)*(int*)thisPtr;
    }

    internal static IAMTimelineObj** TimelineObjPtrAddress(ATL.TimelineObjPtr* thisPtr)
    {
        return (IAMTimelineObj**)thisPtr;
    }

    internal static ATL.TimelineObjAccess* AccessTimelineObjPtr(ATL.TimelineObjPtr* thisPtr)
    {
        return (ATL.TimelineObjAccess*)*(int*)thisPtr;
    }

    internal static ATL.TimelineGroupPtrBase* InitTimelineGroupPtrBase(ATL.TimelineGroupPtrBase* thisPtr)
    {
        *(int*)thisPtr = 0;
        return thisPtr;
    }

    internal static IAMTimelineGroup* TimelineGroupPtrValue(ATL.TimelineGroupPtr* thisPtr)
    {
        return (IAMTimelineGroup*)*(int*)thisPtr;
    }

    internal static IAMTimelineGroup** TimelineGroupPtrAddress(ATL.TimelineGroupPtr* thisPtr)
    {
        return (IAMTimelineGroup**)thisPtr;
    }

    internal static ATL.TimelineGroupAccess* AccessTimelineGroupPtr(ATL.TimelineGroupPtr* thisPtr)
    {
        return (ATL.TimelineGroupAccess*)*(int*)thisPtr;
    }

    internal static ATL.TimelineCompPtrBase* InitTimelineCompPtrBase(ATL.TimelineCompPtrBase* thisPtr)
    {
        *(int*)thisPtr = 0;
        return thisPtr;
    }

    internal static IAMTimelineComp* TimelineCompPtrValue(ATL.TimelineCompPtr* thisPtr)
    {
        return (IAMTimelineComp*)*(int*)thisPtr;
    }

    internal static IAMTimelineComp** TimelineCompPtrAddress(ATL.TimelineCompPtr* thisPtr)
    {
        return (IAMTimelineComp**)thisPtr;
    }

    internal static ATL.TimelineCompAccess* AccessTimelineCompPtr(ATL.TimelineCompPtr* thisPtr)
    {
        return (ATL.TimelineCompAccess*)*(int*)thisPtr;
    }

    internal static ATL.TimelineTrackPtrBase* InitTimelineTrackPtrBase(ATL.TimelineTrackPtrBase* thisPtr)
    {
        *(int*)thisPtr = 0;
        return thisPtr;
    }

    internal static IAMTimelineTrack* TimelineTrackPtrValue(ATL.TimelineTrackPtr* thisPtr)
    {
        return (IAMTimelineTrack*)*(int*)thisPtr;
    }

    internal static IAMTimelineTrack** TimelineTrackPtrAddress(ATL.TimelineTrackPtr* thisPtr)
    {
        return (IAMTimelineTrack**)thisPtr;
    }

    internal static ATL.TimelineTrackAccess* AccessTimelineTrackPtr(ATL.TimelineTrackPtr* thisPtr)
    {
        return (ATL.TimelineTrackAccess*)*(int*)thisPtr;
    }

    internal static ATL.TimelineSrcPtrBase* InitTimelineSrcPtrBase(ATL.TimelineSrcPtrBase* thisPtr)
    {
        *(int*)thisPtr = 0;
        return thisPtr;
    }

    internal static IAMTimelineSrc* TimelineSrcPtrValue(ATL.TimelineSrcPtr* thisPtr)
    {
        return (IAMTimelineSrc*)*(int*)thisPtr;
    }

    internal static IAMTimelineSrc** TimelineSrcPtrAddress(ATL.TimelineSrcPtr* thisPtr)
    {
        return (IAMTimelineSrc**)thisPtr;
    }

    internal static ATL.TimelineSrcAccess* AccessTimelineSrcPtr(ATL.TimelineSrcPtr* thisPtr)
    {
        return (ATL.TimelineSrcAccess*)*(int*)thisPtr;
    }

    internal static IObjectWithSite* ObjectWithSitePtrValue(ATL.ObjectWithSitePtr* thisPtr)
    {
        return (IObjectWithSite*)*(int*)thisPtr;
    }

    internal static ATL.ObjectWithSiteAccess* AccessObjectWithSitePtr(ATL.ObjectWithSitePtr* thisPtr)
    {
        return (ATL.ObjectWithSiteAccess*)*(int*)thisPtr;
    }

    internal static ATL.ObjectWithSitePtrBase* InitObjectWithSitePtrBase(ATL.ObjectWithSitePtrBase* thisPtr)
    {
        *(int*)thisPtr = 0;
        return thisPtr;
    }

    internal static IMediaFilter** MediaFilterPtrAddress(ATL.MediaFilterPtr* thisPtr)
    {
        return (IMediaFilter**)thisPtr;
    }

    internal static ATL.MediaFilterAccess* AccessMediaFilterPtr(ATL.MediaFilterPtr* thisPtr)
    {
        return (ATL.MediaFilterAccess*)*(int*)thisPtr;
    }

    internal static ATL.MediaFilterPtrBase* InitMediaFilterPtrBase(ATL.MediaFilterPtrBase* thisPtr)
    {
        *(int*)thisPtr = 0;
        return thisPtr;
    }

    internal static IMediaControl** MediaControlPtrAddress(ATL.MediaControlPtr* thisPtr)
    {
        return (IMediaControl**)thisPtr;
    }

    internal static ATL.MediaControlAccess* AccessMediaControlPtr(ATL.MediaControlPtr* thisPtr)
    {
        return (ATL.MediaControlAccess*)*(int*)thisPtr;
    }

    internal static ATL.MediaControlPtrBase* InitMediaControlPtrBase(ATL.MediaControlPtrBase* thisPtr)
    {
        *(int*)thisPtr = 0;
        return thisPtr;
    }

    internal static ATL.InterfaceAccess* AccessInterfacePtr(ATL.InterfacePtr* thisPtr)
    {
        return (ATL.InterfaceAccess*)*(int*)thisPtr;
    }

    /// <summary>
    /// Capacity from the end pointer at offset 12, divided by 28.
    /// </summary>
    internal static uint WideStringListCapacity(std.WideStringList* thisPtr)
    {
        uint num = (uint)*(int*)((byte*)thisPtr + 4);
        int num2;
        if (num == 0u)
        {
            num2 = 0;
        }
        else
        {
            num2 = (*(int*)((byte*)thisPtr + 12) - (int)num) / 28;
        }
        return (uint)num2;
    }

    /// <summary>
    /// End iterator for wide strings; first must not lie above last.
    /// </summary>
    internal static std.WideStringIterator* WideStringListEnd(std.WideStringList* thisPtr, std.WideStringIterator* result)
    {
        std.WideString* it = (std.WideString*)*(int*)((byte*)thisPtr + 8);
        *(int*)result = 0;
        if ((uint)*(int*)((byte*)thisPtr + 4) > (uint)it)
        {
            _invalid_parameter_noinfo();
        }
        *(int*)result = (int)thisPtr;
        *(int*)((byte*)result + 4) = (int)it;
        return result;
    }

    /// <summary>
    /// Always resets the three pointers. Capacity 0 returns false and leaves the list empty; above
    /// 153391689 the length error is thrown. Otherwise storage is allocated, first and last point
    /// to it (zero size), and end = start + capacity * 28. Example: capacity 4 gives end = start +
    /// 112.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool AllocateWideStringList(std.WideStringList* thisPtr, uint _Capacity)
    {
        *(int*)((byte*)thisPtr + 4) = 0;
        *(int*)((byte*)thisPtr + 8) = 0;
        *(int*)((byte*)thisPtr + 12) = 0;
        if (_Capacity == 0u)
        {
            return false;
        }
        // This check runs before the allocation, so the multiplication by 28 is only reached for
        // capacities within the limit.
        if (153391689u < _Capacity)
        {
            ThrowWideStringListLength();
        }
        std.WideString* value = AllocateWideStrings((std.WideStringAllocator*)thisPtr, _Capacity);
        *(int*)((byte*)thisPtr + 4) = (int)value;
        *(int*)((byte*)thisPtr + 8) = (int)value;
        *(int*)((byte*)thisPtr + 12) = (int)_Capacity * 28 + (int)value;
        return true;
    }

    /// <summary>
    /// Destroys only the filled range [first, last), then frees the block and zeroes all three
    /// pointers. An unallocated list skips straight to the zeroing.
    /// </summary>
    internal static void ClearWideStringList(std.WideStringList* thisPtr)
    {
        uint first = (uint)*(int*)((byte*)thisPtr + 4);
        if (first != 0u)
        {
            std.WideString* it2 = (std.WideString*)*(int*)((byte*)thisPtr + 8);
            std.WideString* it3 = (std.WideString*)first;
            if (it3 != it2)
            {
                do
                {
                    DestroyWideString(it3);
                    // Steps by the 28-byte element size; the loop stops exactly at last.
                    it3 = (std.WideString*)((byte*)it3 + 28);
                }
                while (it3 != it2);
            }
            // The block address is read again from offset 4 here, after every element is
            // destroyed.
            delete((void*)*(int*)((byte*)thisPtr + 4));
        }
        *(int*)((byte*)thisPtr + 4) = 0;
        *(int*)((byte*)thisPtr + 8) = 0;
        *(int*)((byte*)thisPtr + 12) = 0;
    }

    /// <summary>
    /// Allocator copies carry no state; the target is returned unchanged.
    /// </summary>
    internal static std.WideStringAllocatorRebind* CopyWideStringAllocatorRebind(std.WideStringAllocatorRebind* thisPtr, std.WideStringAllocator* param1)
    {
        return thisPtr;
    }

    internal static std.WideStringAllocator* CopyWideStringAllocator(std.WideStringAllocator* thisPtr)
    {
        return thisPtr;
    }

    [SpecialName]
    internal static std.WideStringAllocator* CopyWideStringAllocator(std.WideStringAllocator* thisPtr, std.WideStringAllocator* param1)
    {
        return thisPtr;
    }

    internal static ATL.MediaEventExPtr* InitMediaEventExPtr(ATL.MediaEventExPtr* thisPtr)
    {
        *(int*)thisPtr = 0;
        return thisPtr;
    }

    internal static ATL.TimelineObjPtr* InitTimelineObjPtr(ATL.TimelineObjPtr* thisPtr)
    {
        *(int*)thisPtr = 0;
        return thisPtr;
    }

    internal static ATL.TimelineGroupPtr* InitTimelineGroupPtr(ATL.TimelineGroupPtr* thisPtr)
    {
        *(int*)thisPtr = 0;
        return thisPtr;
    }

    internal static ATL.TimelineCompPtr* InitTimelineCompPtr(ATL.TimelineCompPtr* thisPtr)
    {
        *(int*)thisPtr = 0;
        return thisPtr;
    }

    internal static ATL.TimelineTrackPtr* InitTimelineTrackPtr(ATL.TimelineTrackPtr* thisPtr)
    {
        *(int*)thisPtr = 0;
        return thisPtr;
    }

    internal static ATL.TimelineSrcPtr* InitTimelineSrcPtr(ATL.TimelineSrcPtr* thisPtr)
    {
        *(int*)thisPtr = 0;
        return thisPtr;
    }

    internal static ATL.InterfacePtrBase* InitInterfacePtrBase(ATL.InterfacePtrBase* thisPtr)
    {
        *(int*)thisPtr = 0;
        return thisPtr;
    }

    internal static ATL.MediaFilterPtr* InitMediaFilterPtr(ATL.MediaFilterPtr* thisPtr)
    {
        *(int*)thisPtr = 0;
        return thisPtr;
    }

    internal static ATL.MediaControlPtr* InitMediaControlPtr(ATL.MediaControlPtr* thisPtr)
    {
        *(int*)thisPtr = 0;
        return thisPtr;
    }

    internal static ATL.InterfacePtr* InitInterfacePtr(ATL.InterfacePtr* thisPtr)
    {
        *(int*)thisPtr = 0;
        return thisPtr;
    }

    internal static std.WideStringIterator* WideStringListBegin(std.WideStringList* thisPtr, std.WideStringIterator* result)
    {
        std.WideString* it = (std.WideString*)*(int*)((byte*)thisPtr + 4);
        *(int*)result = 0;
        if ((uint)it > (uint)*(int*)((byte*)thisPtr + 8))
        {
            _invalid_parameter_noinfo();
        }
        *(int*)result = (int)thisPtr;
        *(int*)((byte*)result + 4) = (int)it;
        return result;
    }

    internal static uint WideStringListMaxSize(std.WideStringList* thisPtr)
    {
        return 153391689u;
    }

    /// <summary>
    /// Runs DestroyWideString on every element in [_First, _Last) at the 28-byte stride; an empty
    /// range does nothing.
    /// </summary>
    internal static void DestroyWideStringRange(std.WideStringList* thisPtr, std.WideString* _First, std.WideString* _Last)
    {
        std.WideString* it = _First;
        if (_First != _Last)
        {
            do
            {
                DestroyWideString(it);
                it = (std.WideString*)((byte*)it + 28);
            }
            while (it != _Last);
        }
    }

    /// <summary>
    /// The element count is ignored; elements must already be destroyed before this frees the
    /// block.
    /// </summary>
    internal static void DeallocateWideStrings(std.WideStringAllocator* thisPtr, std.WideString* _Ptr, uint param2)
    {
        delete(_Ptr);
    }

    internal static ATL.ObjectWithSitePtr* InitObjectWithSitePtr(ATL.ObjectWithSitePtr* thisPtr)
    {
        *(int*)thisPtr = 0;
        return thisPtr;
    }

    /// <summary>
    /// Same range rule as the other iterator initializers, with wide-string pointers.
    /// </summary>
    internal static std.WideStringIterator* InitWideStringIterator(std.WideStringIterator* result, std.WideString* _Ptr, std._Container_base* _Pvector)
    {
        *(int*)result = 0;
        if (_Pvector == null || (uint)*(int*)((byte*)_Pvector + 4) > (uint)_Ptr || (uint)_Ptr > (uint)*(int*)((byte*)_Pvector + 8))
        {
            _invalid_parameter_noinfo();
        }
        *(int*)result = (int)_Pvector;
        *(int*)((byte*)result + 4) = (int)_Ptr;
        return result;
    }

    /// <summary>
    /// Same container check, then the byte difference divided by 28. Example: 0x3054 minus 0x3000
    /// gives 84 / 28 = 3.
    /// </summary>
    internal static int WideStringIteratorDistance(std.WideStringIterator* thisPtr, std.WideStringConstIterator* _Right)
    {
        uint num = (uint)*(int*)thisPtr;
        if (num == 0u || (int)num != *(int*)_Right)
        {
            _invalid_parameter_noinfo();
        }
        return (*(int*)((byte*)thisPtr + 4) - *(int*)((byte*)_Right + 4)) / 28;
    }

    internal static uint WideStringAllocatorMaxSize(std.WideStringAllocator* thisPtr)
    {
        return 153391689u;
    }

    internal static std.WideStringConstIterator* InitWideStringConstIterator(std.WideStringConstIterator* result, std.WideString* _Ptr, std._Container_base* _Pvector)
    {
        *(int*)result = 0;
        if (_Pvector == null || (uint)*(int*)((byte*)_Pvector + 4) > (uint)_Ptr || (uint)_Ptr > (uint)*(int*)((byte*)_Pvector + 8))
        {
            _invalid_parameter_noinfo();
        }
        *(int*)result = (int)_Pvector;
        *(int*)((byte*)result + 4) = (int)_Ptr;
        return result;
    }

    internal static int WideStringConstIteratorDistance(std.WideStringConstIterator* thisPtr, std.WideStringConstIterator* _Right)
    {
        uint num = (uint)*(int*)thisPtr;
        if (num == 0u || (int)num != *(int*)_Right)
        {
            _invalid_parameter_noinfo();
        }
        return (*(int*)((byte*)thisPtr + 4) - *(int*)((byte*)_Right + 4)) / 28;
    }

    internal static std.WideStringCheckedIterator* InitWideStringCheckedIterator(std.WideStringCheckedIterator* result)
    {
        *(int*)result = 0;
        return result;
    }

    /// <summary>
    /// Same destroy loop as DestroyWideStringRange; the allocator is unused.
    /// </summary>
    internal static void DestroyWideStrings(std.WideString* _First, std.WideString* _Last, std.WideStringAllocator* _Al)
    {
        std.WideString* it = _First;
        if (_First != _Last)
        {
            do
            {
                DestroyWideString(it);
                it = (std.WideString*)((byte*)it + 28);
            }
            while (it != _Last);
        }
    }

    /// <summary>
    /// Assigns *_Val into each existing string in the range. The targets must already be
    /// constructed, because assignment does not build a new object.
    /// </summary>
    internal static void FillWideStrings(std.WideString* _First, std.WideString* _Last, std.WideString* _Val)
    {
        std.WideString* it = _First;
        if (_First != _Last)
        {
            do
            {
                AssignWideString(it, _Val);
                it = (std.WideString*)((byte*)it + 28);
            }
            while (it != _Last);
        }
    }

    /// <summary>
    /// Walks back from _Last and swaps each source string into the slot at the same distance before
    /// _Dest, so the source slots end up holding the former destination contents. It returns the
    /// new start: _Dest minus count * 28. Example: 2 strings with dest 0x4038 fill 0x4000 to 0x4038
    /// and return 0x4000.
    /// </summary>
    internal static std.WideString* CopyWideStringsBackward(std.WideString* _First, std.WideString* _Last, std.WideString* _Dest)
    {
        std.WideString* result = (std.WideString*)((byte*)_Dest - ((nint)_Last - (nint)_First) / 28 * 28);
        std.WideString* it = _Last;
        if (_First != _Last)
        {
            // One fixed byte offset maps each source slot to its destination, so only one pointer
            // moves inside the loop.
            nint offset = (nint)_Dest - (nint)_Last;
            do
            {
                it = (std.WideString*)((byte*)it - 28);
                SwapWideStrings((std.WideString*)((byte*)it + offset), it);
            }
            while (it != _First);
        }
        return result;
    }

    internal static std._Nonscalar_ptr_iterator_tag WideStringPointerCategory(std.WideString** param1, std.WideString** param2)
    {
        return default(std._Nonscalar_ptr_iterator_tag);
    }

    /// <summary>
    /// Destroy loop that moves _First itself at the 28-byte stride.
    /// </summary>
    internal static void DestroyWideStrings(std.WideString* _First, std.WideString* _Last, std.WideStringAllocator* _Al, std._Nonscalar_ptr_iterator_tag param3)
    {
        if (_First != _Last)
        {
            do
            {
                DestroyWideString(_First);
                _First = (std.WideString*)((byte*)_First + 28);
            }
            while (_First != _Last);
        }
    }

    internal static std.WideString* UnwrapWideStringIterator(std.WideString** _It)
    {
        return *_It;
    }

    internal static void FillWideStringRange(std.WideString* _First, std.WideString* _Last, std.WideString* _Val)
    {
        if (_First != _Last)
        {
            do
            {
                AssignWideString(_First, _Val);
                _First = (std.WideString*)((byte*)_First + 28);
            }
            while (_First != _Last);
        }
    }

    internal static std.random_access_iterator_tag* WideStringIteratorCategory(std.random_access_iterator_tag* result, std.WideString** param1, std.WideString** param2)
    {
        return result;
    }

    /// <summary>
    /// Selects the swap-based move overloads for wide strings.
    /// </summary>
    internal static std._Swap_move_tag WideStringMoveCategory(std.WideString** param1)
    {
        return default(std._Swap_move_tag);
    }

    /// <summary>
    /// Same swap-based backward copy as CopyWideStringsBackward; the tags only pick this overload.
    /// </summary>
    internal static std.WideString* CopyWideStringsBackwardChecked(std.WideString* _First, std.WideString* _Last, std.WideString* _Dest, std.random_access_iterator_tag param3, std._Swap_move_tag param4, std._Range_checked_iterator_tag param5)
    {
        std.WideString* result = (std.WideString*)((byte*)_Dest - ((nint)_Last - (nint)_First) / 28 * 28);
        std.WideString* it = _Last;
        if (_First != _Last)
        {
            nint offset = (nint)_Dest - (nint)_Last;
            do
            {
                it = (std.WideString*)((byte*)it - 28);
                SwapWideStrings((std.WideString*)((byte*)it + offset), it);
            }
            while (it != _First);
        }
        return result;
    }

    /// <summary>
    /// Copy-constructs *_Val into _Ptr when _Ptr is non-null. The flag marks success; if
    /// construction throws, the finally calls the two-argument delete, whose body is empty, so the
    /// exception continues up and nothing is freed here.
    /// </summary>
    internal static void ConstructWideStringAt(std.WideStringAllocator* thisPtr, std.WideString* _Ptr, std.WideString* _Val)
    {
        std.WideString* value = _Ptr;
        void* where = _Ptr;
        bool flag = false;
        try
        {
            if (_Ptr != null)
            {
                ConstructWideString(_Ptr, _Val);
            }
            flag = true;
        }
        finally
        {
            if (!flag)
            {
                delete(value, where);
            }
        }
    }

    internal static void DestroyWideStringAt(std.WideStringAllocator* thisPtr, std.WideString* _Ptr)
    {
        DestroyWideString(_Ptr);
    }

    internal static std.WideString* UnwrapWideStringIterator(std.WideString** _It, std._Unchanged_checked_iterator_base_type_tag param2)
    {
        return *_It;
    }

    /// <summary>
    /// Moves both pointers back one 28-byte step before each swap, and returns the final _Dest, the
    /// start of the moved block.
    /// </summary>
    internal static std.WideString* MoveWideStringsBackward(std.WideString* _First, std.WideString* _Last, std.WideString* _Dest, std.forward_iterator_tag param3, std._Swap_move_tag param4, std._Range_checked_iterator_tag param5)
    {
        if (_First != _Last)
        {
            do
            {
                _Last = (std.WideString*)((byte*)_Last - 28);
                _Dest = (std.WideString*)((byte*)_Dest - 28);
                SwapWideStrings(_Dest, _Last);
            }
            while (_Last != _First);
        }
        return _Dest;
    }

    /// <summary>
    /// Free-standing form of ConstructWideStringAt, with the same null test and the same empty
    /// cleanup on failure.
    /// </summary>
    internal static void ConstructWideStringInPlace(std.WideString* _Ptr, std.WideString* _Val)
    {
        std.WideString* value = _Ptr;
        void* where = _Ptr;
        bool flag = false;
        try
        {
            if (_Ptr != null)
            {
                ConstructWideString(_Ptr, _Val);
            }
            flag = true;
        }
        finally
        {
            if (!flag)
            {
                delete(value, where);
            }
        }
    }

    internal static void DestroyWideStringInPlace(std.WideString* _Ptr)
    {
        DestroyWideString(_Ptr);
    }

    /// <summary>
    /// Always runs the destructor; the memory is freed only when bit 0 of param1 is set. Example: 1
    /// destroys and frees, 0 only destroys and leaves the storage to its owner.
    /// </summary>
    internal static void* DeleteWideString(std.WideString* thisPtr, uint param1)
    {
        DestroyWideString(thisPtr);
        if ((param1 & 1u) != 0u)
        {
            delete(thisPtr);
        }
        return thisPtr;
    }

    internal static void SwapWideStringValues(std.WideString* _Left, std.WideString* _Right)
    {
        SwapWideStrings(_Left, _Right);
    }

    /// <summary>
    /// Placement partner of the two-argument new; it frees nothing.
    /// </summary>
    internal static void delete(void* caller, void* ptr)
    {
    }

    internal static IUnknown* AsUnknown(IUnknown* thisPtr)
    {
        return thisPtr;
    }

    /// <summary>
    /// Same dispatch as the MPEG window procedure, for the WMV trimmer: message 32769, pointer from
    /// window long index -6, then DefWindowProcW for every message.
    /// </summary>
    internal static int TrimmerWmvWndProc(HWND__* hwnd, uint Msg, uint wParam, int lParam)
    {
        if (Msg == 32769u)
        {
            TrimmerWMV* ptr = (TrimmerWMV*)GetWindowLongW(hwnd, -6);
            if (ptr != null)
            {
                HandleWmvGraphEvent(ptr);
            }
        }
        return DefWindowProcW(hwnd, Msg, wParam, lParam);
    }

    /// <summary>
    /// Any nonzero byte at offset 48 counts as done.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsFrameCounterDone(WmvFrameCounter* thisPtr)
    {
        return *((byte*)thisPtr + 48) != 0;
    }

    /// <summary>
    /// Reads the 64-bit value at offset 80 as unsigned and caps it at 100. Example: 250 returns 100
    /// and 42 returns 42; a negative stored value reads as a large unsigned number and also returns
    /// 100.
    /// </summary>
    internal static int GetFrameProgressPercent(WmvFrameCounter* thisPtr)
    {
        ulong num = (ulong)*(long*)((byte*)thisPtr + 80);
        if (num > 100ul)
        {
            return 100;
        }
        return (int)num;
    }

    internal static IWMReaderCallback* AsReaderCallback(IWMReaderCallback* result)
    {
        return result;
    }

    internal static IWMReaderCallbackAdvanced* AsReaderCallbackAdvanced(IWMReaderCallbackAdvanced* result)
    {
        return result;
    }

    internal static IWMStatusCallback* AsStatusCallback(IWMStatusCallback* result)
    {
        return result;
    }

    /// <summary>
    /// Ignores the sample. It stores a fixed HRESULT at offset 40, then signals the event whose
    /// handle is at offset 36, so a thread waiting on that event wakes up and can read the stored
    /// code.
    /// </summary>
    internal static int OnSampleReceived(WmvFrameCounter* thisPtr, uint dwOutputNum, ulong qwSampleTime, ulong qwSampleDuration, uint dwFlags, INSSBuffer* pSample, void* pvContext)
    {
        *(int*)((byte*)thisPtr + 40) = -2147418113;
        SetEvent((void*)*(int*)((byte*)thisPtr + 36));
        return 0;
    }

    /// <summary>
    /// Stream-selection and output-change notifications are accepted by returning 0, with no change
    /// to state.
    /// </summary>
    internal static int OnStreamSelection(WmvFrameCounter* thisPtr, ushort wStreamCount, ushort* pStreamNumbers, WMT_STREAM_SELECTION* pSelections, void* pvContext)
    {
        return 0;
    }

    internal static int OnOutputPropsChanged(WmvFrameCounter* thisPtr, uint dwOutputNum, _WMMediaType* pMediaType, void* pvContext)
    {
        return 0;
    }

    /// <summary>
    /// Both allocation callbacks return the same fixed negative HRESULT and leave ppBuffer
    /// untouched, so the reader does not use a caller-supplied buffer.
    /// </summary>
    internal static int AllocateForOutput(WmvFrameCounter* thisPtr, uint dwOutputNum, uint cbBuffer, INSSBuffer** ppBuffer, void* pvContext)
    {
        return -2147467263;
    }

    internal static int AllocateForStream(WmvFrameCounter* thisPtr, ushort wStreamNum, uint cbBuffer, INSSBuffer** ppBuffer, void* pvContext)
    {
        return -2147467263;
    }

    /// <summary>
    /// Interlocked increment of the count at offset 52; returns the new count.
    /// </summary>
    internal static uint AddFrameCounterRef(WmvFrameCounter* thisPtr)
    {
        return (uint)InterlockedIncrement((int*)((byte*)thisPtr + 52));
    }

    /// <summary>
    /// Interlocked decrement. When it reaches 0 the counter is destroyed and freed, so the caller
    /// must not touch the object after a zero result. The returned count is taken from the
    /// decrement, not read from the freed object.
    /// </summary>
    internal static uint ReleaseFrameCounterRef(WmvFrameCounter* thisPtr)
    {
        int* numPtr = (int*)((byte*)thisPtr + 52);
        int remaining = InterlockedDecrement(numPtr);
        if (remaining == 0 && thisPtr != null)
        {
            DestructFrameCounter(thisPtr);
            delete(thisPtr);
        }
        return (uint)remaining;
    }

    /// <summary>
    /// Same bit-0 rule as DeleteWideString: always destroy, and free only when the bit is set.
    /// </summary>
    internal static void* DeleteFrameCounter(WmvFrameCounter* thisPtr, uint param1)
    {
        DestructFrameCounter(thisPtr);
        if ((param1 & 1u) != 0u)
        {
            delete(thisPtr);
        }
        return thisPtr;
    }

    /// <summary>
    /// Allocates 112 bytes and runs the constructor only when allocation gave a non-null block; a
    /// null block stores a null counter. If the constructor throws, the finally frees the raw block
    /// before the exception continues.
    /// </summary>
    internal static WmvFrameCounterWrapper* CreateFrameCounterWrapper(WmvFrameCounterWrapper* thisPtr)
    {
        WmvFrameCounter* ptr = (WmvFrameCounter*)@new(112u);
        bool flag = false;
        WmvFrameCounter* value;
        try
        {
            if (ptr != null)
            {
                value = ConstructFrameCounter(ptr);
            }
            else
            {
                value = null;
            }
            flag = true;
        }
        finally
        {
            if (!flag)
            {
                // On this path the constructor never finished, so the memory is freed without
                // running the destructor.
                delete(ptr);
            }
        }
        *(int*)thisPtr = (int)value;
        return thisPtr;
    }

    /// <summary>
    /// Destroys and frees the held counter when one exists; with a null counter it does nothing.
    /// </summary>
    internal static void DisposeFrameCounterWrapper(WmvFrameCounterWrapper* thisPtr)
    {
        WmvFrameCounter* ptr = (WmvFrameCounter*)*(int*)thisPtr;
        if (ptr != null)
        {
            DestructFrameCounter(ptr);
            delete(ptr);
        }
    }

    /// <summary>
    /// Forwards to CloseFrameCounter on the counter held at offset 0.
    /// </summary>
    internal static void CloseFrameCounterWrapper(WmvFrameCounterWrapper* thisPtr)
    {
        CloseFrameCounter((WmvFrameCounter*)*(int*)thisPtr);
    }

    /// <summary>
    /// The sample list lies 92 bytes into the counter; its 16-byte list header ends at byte 108,
    /// inside the 112 bytes that CreateFrameCounterWrapper allocates.
    /// </summary>
    internal static std.SampleInfoList* GetFrameCounterSamples(WmvFrameCounterWrapper* thisPtr)
    {
        return (std.SampleInfoList*)(*(int*)thisPtr + 92);
    }

    /// <summary>
    /// The signed maximum duration is passed as unsigned, so a negative value becomes a very large
    /// limit.
    /// </summary>
    internal static int OpenWmvInputFile(WmvFrameCounterWrapper* thisPtr, char* pwszInputFile, long qwMaxDuration)
    {
        return OpenFrameCounterInput((WmvFrameCounter*)*(int*)thisPtr, pwszInputFile, (ulong)qwMaxDuration);
    }

    internal static std.SampleInfoList* InitSampleInfoList(std.SampleInfoList* thisPtr)
    {
        *(int*)((byte*)thisPtr + 4) = 0;
        *(int*)((byte*)thisPtr + 8) = 0;
        *(int*)((byte*)thisPtr + 12) = 0;
        return thisPtr;
    }

    /// <summary>
    /// Sample infos need no per-element teardown; the block is freed and the three pointers are
    /// zeroed.
    /// </summary>
    internal static void DestroySampleInfoList(std.SampleInfoList* thisPtr)
    {
        uint num = (uint)*(int*)((byte*)thisPtr + 4);
        if (num != 0u)
        {
            delete((void*)num);
        }
        *(int*)((byte*)thisPtr + 4) = 0;
        *(int*)((byte*)thisPtr + 8) = 0;
        *(int*)((byte*)thisPtr + 12) = 0;
    }

    /// <summary>
    /// Sample infos are 16 bytes each, so the span is shifted right by 4.
    /// </summary>
    internal static uint SampleInfoListSize(std.SampleInfoList* thisPtr)
    {
        uint num = (uint)*(int*)((byte*)thisPtr + 4);
        int num2;
        if (num == 0u)
        {
            num2 = 0;
        }
        else
        {
            num2 = (*(int*)((byte*)thisPtr + 8) - (int)num) >> 4;
        }
        return (uint)num2;
    }

    internal static uint SampleInfoListCapacity(std.SampleInfoList* thisPtr)
    {
        uint num = (uint)*(int*)((byte*)thisPtr + 4);
        int num2;
        if (num == 0u)
        {
            num2 = 0;
        }
        else
        {
            num2 = (*(int*)((byte*)thisPtr + 12) - (int)num) >> 4;
        }
        return (uint)num2;
    }

    internal static std.SampleInfoIterator* SampleInfoListBegin(std.SampleInfoList* thisPtr, std.SampleInfoIterator* result)
    {
        TSampleInfo* it = (TSampleInfo*)*(int*)((byte*)thisPtr + 4);
        *(int*)result = 0;
        if ((uint)it > (uint)*(int*)((byte*)thisPtr + 8))
        {
            _invalid_parameter_noinfo();
        }
        *(int*)result = (int)thisPtr;
        *(int*)((byte*)result + 4) = (int)it;
        return result;
    }

    internal static std.SampleInfoIterator* SampleInfoListEnd(std.SampleInfoList* thisPtr, std.SampleInfoIterator* result)
    {
        TSampleInfo* it = (TSampleInfo*)*(int*)((byte*)thisPtr + 8);
        *(int*)result = 0;
        if ((uint)*(int*)((byte*)thisPtr + 4) > (uint)it)
        {
            _invalid_parameter_noinfo();
        }
        *(int*)result = (int)thisPtr;
        *(int*)((byte*)result + 4) = (int)it;
        return result;
    }

    /// <summary>
    /// Same contract as AllocateFrameInfoList: reset, false for 0, throw above 268435455, otherwise
    /// end = start + capacity * 16. Example: capacity 10 gives end = start + 160.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool AllocateSampleInfoList(std.SampleInfoList* thisPtr, uint _Capacity)
    {
        *(int*)((byte*)thisPtr + 4) = 0;
        *(int*)((byte*)thisPtr + 8) = 0;
        *(int*)((byte*)thisPtr + 12) = 0;
        if (_Capacity == 0u)
        {
            return false;
        }
        if (268435455u < _Capacity)
        {
            ThrowSampleInfoListLength();
        }
        TSampleInfo* value = AllocateSampleInfos((std.SampleInfoAllocator*)thisPtr, _Capacity);
        *(int*)((byte*)thisPtr + 4) = (int)value;
        *(int*)((byte*)thisPtr + 8) = (int)value;
        *(int*)((byte*)thisPtr + 12) = (int)_Capacity * 16 + (int)value;
        return true;
    }

    /// <summary>
    /// Same release-and-zero sequence as DestroySampleInfoList.
    /// </summary>
    internal static void ClearSampleInfoList(std.SampleInfoList* thisPtr)
    {
        uint num = (uint)*(int*)((byte*)thisPtr + 4);
        if (num != 0u)
        {
            delete((void*)num);
        }
        *(int*)((byte*)thisPtr + 4) = 0;
        *(int*)((byte*)thisPtr + 8) = 0;
        *(int*)((byte*)thisPtr + 12) = 0;
    }

    internal static std.SampleInfoAllocatorRebind* CopySampleInfoAllocatorRebind(std.SampleInfoAllocatorRebind* thisPtr, std.SampleInfoAllocator* param1)
    {
        return thisPtr;
    }

    internal static std.SampleInfoAllocator* CopySampleInfoAllocator(std.SampleInfoAllocator* thisPtr)
    {
        return thisPtr;
    }

    [SpecialName]
    internal static std.SampleInfoAllocator* CopySampleInfoAllocator(std.SampleInfoAllocator* thisPtr, std.SampleInfoAllocator* param1)
    {
        return thisPtr;
    }

    internal static uint SampleInfoListMaxSize(std.SampleInfoList* thisPtr)
    {
        return 268435455u;
    }

    /// <summary>
    /// No per-element work for sample infos; the range bounds are ignored.
    /// </summary>
    internal static void DestroySampleInfoRange(std.SampleInfoList* thisPtr, TSampleInfo* _First, TSampleInfo* _Last)
    {
    }

    internal static void DeallocateSampleInfos(std.SampleInfoAllocator* thisPtr, TSampleInfo* _Ptr, uint param2)
    {
        delete(_Ptr);
    }

    internal static std.SampleInfoIterator* InitSampleInfoIterator(std.SampleInfoIterator* result, TSampleInfo* _Ptr, std._Container_base* _Pvector)
    {
        *(int*)result = 0;
        if (_Pvector == null || (uint)*(int*)((byte*)_Pvector + 4) > (uint)_Ptr || (uint)_Ptr > (uint)*(int*)((byte*)_Pvector + 8))
        {
            _invalid_parameter_noinfo();
        }
        *(int*)result = (int)_Pvector;
        *(int*)((byte*)result + 4) = (int)_Ptr;
        return result;
    }

    /// <summary>
    /// Same container check, then the byte difference divided by 16.
    /// </summary>
    internal static int SampleInfoIteratorDistance(std.SampleInfoIterator* thisPtr, std.SampleInfoConstIterator* _Right)
    {
        uint num = (uint)*(int*)thisPtr;
        if (num == 0u || (int)num != *(int*)_Right)
        {
            _invalid_parameter_noinfo();
        }
        return (*(int*)((byte*)thisPtr + 4) - *(int*)((byte*)_Right + 4)) >> 4;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool SampleInfoIteratorsDiffer(std.SampleInfoConstIterator* thisPtr, std.SampleInfoConstIterator* _Right)
    {
        uint num = (uint)*(int*)thisPtr;
        if (num == 0u || (int)num != *(int*)_Right)
        {
            _invalid_parameter_noinfo();
        }
        return *(int*)((byte*)thisPtr + 4) != *(int*)((byte*)_Right + 4);
    }

    internal static uint SampleInfoAllocatorMaxSize(std.SampleInfoAllocator* thisPtr)
    {
        return 268435455u;
    }

    internal static std.SampleInfoConstIterator* InitSampleInfoConstIterator(std.SampleInfoConstIterator* result, TSampleInfo* _Ptr, std._Container_base* _Pvector)
    {
        *(int*)result = 0;
        if (_Pvector == null || (uint)*(int*)((byte*)_Pvector + 4) > (uint)_Ptr || (uint)_Ptr > (uint)*(int*)((byte*)_Pvector + 8))
        {
            _invalid_parameter_noinfo();
        }
        *(int*)result = (int)_Pvector;
        *(int*)((byte*)result + 4) = (int)_Ptr;
        return result;
    }

    internal static int SampleInfoConstIteratorDistance(std.SampleInfoConstIterator* thisPtr, std.SampleInfoConstIterator* _Right)
    {
        uint num = (uint)*(int*)thisPtr;
        if (num == 0u || (int)num != *(int*)_Right)
        {
            _invalid_parameter_noinfo();
        }
        return (*(int*)((byte*)thisPtr + 4) - *(int*)((byte*)_Right + 4)) >> 4;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool SampleInfoIteratorsEqual(std.SampleInfoConstIterator* thisPtr, std.SampleInfoConstIterator* _Right)
    {
        uint num = (uint)*(int*)thisPtr;
        if (num == 0u || (int)num != *(int*)_Right)
        {
            _invalid_parameter_noinfo();
        }
        return *(int*)((byte*)thisPtr + 4) == *(int*)((byte*)_Right + 4);
    }

    internal static std.SampleInfoCheckedIterator* InitSampleInfoCheckedIterator(std.SampleInfoCheckedIterator* thisPtr)
    {
        *(int*)thisPtr = 0;
        return thisPtr;
    }

    internal static void DestroySampleInfos(TSampleInfo* _First, TSampleInfo* _Last, std.SampleInfoAllocator* _Al)
    {
    }

    internal static TSampleInfo* UnwrapSampleInfoIterator(TSampleInfo** _It)
    {
        return *_It;
    }

    internal static std.random_access_iterator_tag* SampleInfoIteratorCategory(std.random_access_iterator_tag* result, TSampleInfo** param1, TSampleInfo** param2)
    {
        return result;
    }

    internal static std._Nonscalar_ptr_iterator_tag SampleInfoPointerCategory(TSampleInfo** param1, TSampleInfo** param2)
    {
        return default(std._Nonscalar_ptr_iterator_tag);
    }

    internal static void DestroySampleInfos(TSampleInfo* _First, TSampleInfo* _Last, std.SampleInfoAllocator* _Al, std._Nonscalar_ptr_iterator_tag param3)
    {
    }

    internal static std._Undefined_move_tag SampleInfoMoveCategory(TSampleInfo** param1)
    {
        return default(std._Undefined_move_tag);
    }

    internal static void DestroySampleInfoAt(std.SampleInfoAllocator* thisPtr, TSampleInfo* _Ptr)
    {
    }

    internal static TSampleInfo* UnwrapSampleInfoIterator(TSampleInfo** _It, std._Unchanged_checked_iterator_base_type_tag param1)
    {
        return *_It;
    }

    internal static void DestroySampleInfoItem(TSampleInfo* _Ptr)
    {
    }

    /// <summary>
    /// Zero and negative inputs, taken as int, are returned unchanged. Positive codes keep their
    /// low 16 bits, OR'd with 0x80070000. Example: 5 becomes 0x80070005, and 0x12345 becomes
    /// 0x80072345 because only 0x2345 survives the mask.
    /// </summary>
    internal static int HRESULT_FROM_WIN32(uint x)
    {
        return (int)(((int)x <= 0) ? x : ((x & 0xFFFFu) | 0x80070000u));
    }

    /// <summary>
    /// Measures the string with lstrlenW, then appends one character at a time. An empty native
    /// string yields null rather than an empty string, and each append builds a new string.
    /// </summary>
    internal static string WideStringToString(char* wsz)
    {
        string text = null;
        int num = lstrlenW(wsz);
        int i;
        for (i = 0; i < num; i++)
        {
            // string.Concat accepts a null first argument, so the first character yields a
            // one-character string.
            text = string.Concat(text, wsz[i]);
        }
        return text;
    }

    /// <summary>
    /// Closes the file at offset 0, then frees the logger only when bit 0 of param1 is set.
    /// </summary>
    internal static void* DeleteLogger(MyLogger* thisPtr, uint param1)
    {
        fclose((_iobuf*)*(int*)thisPtr);
        if ((param1 & 1u) != 0u)
        {
            delete(thisPtr);
        }
        return thisPtr;
    }

    /// <summary>
    /// Frees the block, zeroes the three pointers, then frees the list itself when bit 0 is set;
    /// elements get no per-element teardown.
    /// </summary>
    internal static void* DeleteTrimFragmentList(std.TrimFragmentList* thisPtr, uint param1)
    {
        uint num = (uint)*(int*)((byte*)thisPtr + 4);
        if (num != 0u)
        {
            delete((void*)num);
        }
        *(int*)((byte*)thisPtr + 4) = 0;
        *(int*)((byte*)thisPtr + 8) = 0;
        *(int*)((byte*)thisPtr + 12) = 0;
        if ((param1 & 1u) != 0u)
        {
            delete(thisPtr);
        }
        return thisPtr;
    }

    /// <summary>
    /// Same sequence as DeleteTrimFragmentList, for the millisecond-fragment list.
    /// </summary>
    internal static void* DeleteTrimFragmentListDouble(std.TrimFragmentListDouble* thisPtr, uint param1)
    {
        uint num = (uint)*(int*)((byte*)thisPtr + 4);
        if (num != 0u)
        {
            delete((void*)num);
        }
        *(int*)((byte*)thisPtr + 4) = 0;
        *(int*)((byte*)thisPtr + 8) = 0;
        *(int*)((byte*)thisPtr + 12) = 0;
        if ((param1 & 1u) != 0u)
        {
            delete(thisPtr);
        }
        return thisPtr;
    }

    /// <summary>
    /// Frees the held counter, as DisposeFrameCounterWrapper does, then frees the wrapper itself
    /// only when bit 0 is set.
    /// </summary>
    internal static void* DeleteFrameCounterWrapper(WmvFrameCounterWrapper* thisPtr, uint param1)
    {
        WmvFrameCounter* ptr = (WmvFrameCounter*)*(int*)thisPtr;
        if (ptr != null)
        {
            DestructFrameCounter(ptr);
            delete(ptr);
        }
        if ((param1 & 1u) != 0u)
        {
            delete(thisPtr);
        }
        return thisPtr;
    }

    internal static std.FrameInfoList* InitFrameInfoList(std.FrameInfoList* thisPtr)
    {
        *(int*)((byte*)thisPtr + 4) = 0;
        *(int*)((byte*)thisPtr + 8) = 0;
        *(int*)((byte*)thisPtr + 12) = 0;
        return thisPtr;
    }

    internal static void DestroyFrameInfoList(std.FrameInfoList* thisPtr)
    {
        uint num = (uint)*(int*)((byte*)thisPtr + 4);
        if (num != 0u)
        {
            delete((void*)num);
        }
        *(int*)((byte*)thisPtr + 4) = 0;
        *(int*)((byte*)thisPtr + 8) = 0;
        *(int*)((byte*)thisPtr + 12) = 0;
    }

    /// <summary>
    /// Bounds-checked element access with a 16-byte stride. Example: index 3 and first 0x5000 give
    /// 0x5030.
    /// </summary>
    internal static DllWmv2Avi.FramesInfo.Info* FrameInfoAt(std.FrameInfoList* thisPtr, uint _Pos)
    {
        uint num = (uint)*(int*)((byte*)thisPtr + 4);
        if (num == 0u || _Pos >= (uint)((*(int*)((byte*)thisPtr + 8) - (int)num) >> 4))
        {
            _invalid_parameter_noinfo();
        }
        return (DllWmv2Avi.FramesInfo.Info*)((int)(_Pos * 16u) + *(int*)((byte*)thisPtr + 4));
    }

    internal static std.TrimFragmentList* InitTrimFragmentList(std.TrimFragmentList* thisPtr)
    {
        *(int*)((byte*)thisPtr + 4) = 0;
        *(int*)((byte*)thisPtr + 8) = 0;
        *(int*)((byte*)thisPtr + 12) = 0;
        return thisPtr;
    }

    internal static void DestroyTrimFragmentList(std.TrimFragmentList* thisPtr)
    {
        uint num = (uint)*(int*)((byte*)thisPtr + 4);
        if (num != 0u)
        {
            delete((void*)num);
        }
        *(int*)((byte*)thisPtr + 4) = 0;
        *(int*)((byte*)thisPtr + 8) = 0;
        *(int*)((byte*)thisPtr + 12) = 0;
    }

    /// <summary>
    /// Same bounds check and 16-byte stride for trim fragments.
    /// </summary>
    internal static DllWmv2Avi.TFragment* TrimFragmentAt(std.TrimFragmentList* thisPtr, uint _Pos)
    {
        uint num = (uint)*(int*)((byte*)thisPtr + 4);
        if (num == 0u || _Pos >= (uint)((*(int*)((byte*)thisPtr + 8) - (int)num) >> 4))
        {
            _invalid_parameter_noinfo();
        }
        return (DllWmv2Avi.TFragment*)((int)(_Pos * 16u) + *(int*)((byte*)thisPtr + 4));
    }

    internal static std.TrimFragmentListDouble* InitTrimFragmentListDouble(std.TrimFragmentListDouble* thisPtr)
    {
        *(int*)((byte*)thisPtr + 4) = 0;
        *(int*)((byte*)thisPtr + 8) = 0;
        *(int*)((byte*)thisPtr + 12) = 0;
        return thisPtr;
    }

    internal static void DestroyTrimFragmentListDouble(std.TrimFragmentListDouble* thisPtr)
    {
        uint num = (uint)*(int*)((byte*)thisPtr + 4);
        if (num != 0u)
        {
            delete((void*)num);
        }
        *(int*)((byte*)thisPtr + 4) = 0;
        *(int*)((byte*)thisPtr + 8) = 0;
        *(int*)((byte*)thisPtr + 12) = 0;
    }

    internal static uint TrimFragmentMsListSize(std.TrimFragmentListDouble* thisPtr)
    {
        uint num = (uint)*(int*)((byte*)thisPtr + 4);
        int num2;
        if (num == 0u)
        {
            num2 = 0;
        }
        else
        {
            num2 = (*(int*)((byte*)thisPtr + 8) - (int)num) >> 4;
        }
        return (uint)num2;
    }

    /// <summary>
    /// The millisecond fragments share the 16-byte stride and the same bounds rule.
    /// </summary>
    internal static DllWmv2Avi.TFragment_ms* TrimFragmentMsAt(std.TrimFragmentListDouble* thisPtr, uint _Pos)
    {
        uint num = (uint)*(int*)((byte*)thisPtr + 4);
        if (num == 0u || _Pos >= (uint)((*(int*)((byte*)thisPtr + 8) - (int)num) >> 4))
        {
            _invalid_parameter_noinfo();
        }
        return (DllWmv2Avi.TFragment_ms*)((int)(_Pos * 16u) + *(int*)((byte*)thisPtr + 4));
    }

    /// <summary>
    /// Sample-info access follows the same pattern: handler on an out-of-range index, otherwise
    /// first + index * 16.
    /// </summary>
    internal static TSampleInfo* SampleInfoAt(std.SampleInfoList* thisPtr, uint _Pos)
    {
        uint num = (uint)*(int*)((byte*)thisPtr + 4);
        if (num == 0u || _Pos >= (uint)((*(int*)((byte*)thisPtr + 8) - (int)num) >> 4))
        {
            _invalid_parameter_noinfo();
        }
        return (TSampleInfo*)((int)(_Pos * 16u) + *(int*)((byte*)thisPtr + 4));
    }

    /// <summary>
    /// Reset first; capacity 0 returns false; above 268435455 throws through
    /// ThrowFrameInfoListLength; otherwise first = last = new block and end = block + capacity *
    /// 16.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool AllocateFrameInfoList(std.FrameInfoList* thisPtr, uint _Capacity)
    {
        *(int*)((byte*)thisPtr + 4) = 0;
        *(int*)((byte*)thisPtr + 8) = 0;
        *(int*)((byte*)thisPtr + 12) = 0;
        if (_Capacity == 0u)
        {
            return false;
        }
        if (268435455u < _Capacity)
        {
            ThrowFrameInfoListLength();
        }
        DllWmv2Avi.FramesInfo.Info* value = AllocateFrameInfos((std.FrameInfoAllocator*)thisPtr, _Capacity);
        *(int*)((byte*)thisPtr + 4) = (int)value;
        *(int*)((byte*)thisPtr + 8) = (int)value;
        *(int*)((byte*)thisPtr + 12) = (int)_Capacity * 16 + (int)value;
        return true;
    }

    internal static void ClearFrameInfoList(std.FrameInfoList* thisPtr)
    {
        uint num = (uint)*(int*)((byte*)thisPtr + 4);
        if (num != 0u)
        {
            delete((void*)num);
        }
        *(int*)((byte*)thisPtr + 4) = 0;
        *(int*)((byte*)thisPtr + 8) = 0;
        *(int*)((byte*)thisPtr + 12) = 0;
    }

    internal static std.FrameInfoAllocatorRebind* CopyFrameInfoAllocatorRebind(std.FrameInfoAllocatorRebind* thisPtr, std.FrameInfoAllocator* param1)
    {
        return thisPtr;
    }

    internal static std.FrameInfoAllocator* CopyFrameInfoAllocator(std.FrameInfoAllocator* thisPtr)
    {
        return thisPtr;
    }

    internal static uint TrimFragmentListCapacity(std.TrimFragmentList* thisPtr)
    {
        uint num = (uint)*(int*)((byte*)thisPtr + 4);
        int num2;
        if (num == 0u)
        {
            num2 = 0;
        }
        else
        {
            num2 = (*(int*)((byte*)thisPtr + 12) - (int)num) >> 4;
        }
        return (uint)num2;
    }

    internal static std.TrimFragmentIterator* TrimFragmentListEnd(std.TrimFragmentList* thisPtr, std.TrimFragmentIterator* result)
    {
        DllWmv2Avi.TFragment* last = (DllWmv2Avi.TFragment*)*(int*)((byte*)thisPtr + 8);
        *(int*)result = 0;
        if ((uint)*(int*)((byte*)thisPtr + 4) > (uint)last)
        {
            _invalid_parameter_noinfo();
        }
        *(int*)result = (int)thisPtr;
        *(int*)((byte*)result + 4) = (int)last;
        return result;
    }

    /// <summary>
    /// Same allocation contract for trim fragments, with the same 268435455 limit and 16-byte
    /// elements.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool AllocateTrimFragmentList(std.TrimFragmentList* thisPtr, uint _Capacity)
    {
        *(int*)((byte*)thisPtr + 4) = 0;
        *(int*)((byte*)thisPtr + 8) = 0;
        *(int*)((byte*)thisPtr + 12) = 0;
        if (_Capacity == 0u)
        {
            return false;
        }
        if (268435455u < _Capacity)
        {
            ThrowTrimFragmentListLength();
        }
        DllWmv2Avi.TFragment* value = AllocateTrimFragments((std.TrimFragmentAllocator*)thisPtr, _Capacity);
        *(int*)((byte*)thisPtr + 4) = (int)value;
        *(int*)((byte*)thisPtr + 8) = (int)value;
        *(int*)((byte*)thisPtr + 12) = (int)_Capacity * 16 + (int)value;
        return true;
    }

    internal static void ClearTrimFragmentList(std.TrimFragmentList* thisPtr)
    {
        uint num = (uint)*(int*)((byte*)thisPtr + 4);
        if (num != 0u)
        {
            delete((void*)num);
        }
        *(int*)((byte*)thisPtr + 4) = 0;
        *(int*)((byte*)thisPtr + 8) = 0;
        *(int*)((byte*)thisPtr + 12) = 0;
    }

    internal static std.TrimFragmentAllocatorRebind* CopyTrimFragmentAllocatorRebind(std.TrimFragmentAllocatorRebind* thisPtr, std.TrimFragmentAllocator* param1)
    {
        return thisPtr;
    }

    internal static std.TrimFragmentAllocator* CopyTrimFragmentAllocator(std.TrimFragmentAllocator* thisPtr)
    {
        return thisPtr;
    }

    [SpecialName]
    internal static std.TrimFragmentAllocator* CopyTrimFragmentAllocator(std.TrimFragmentAllocator* thisPtr, std.TrimFragmentAllocator* param1)
    {
        return thisPtr;
    }

    internal static uint TrimFragmentMsListCapacity(std.TrimFragmentListDouble* thisPtr)
    {
        uint num = (uint)*(int*)((byte*)thisPtr + 4);
        int num2;
        if (num == 0u)
        {
            num2 = 0;
        }
        else
        {
            num2 = (*(int*)((byte*)thisPtr + 12) - (int)num) >> 4;
        }
        return (uint)num2;
    }

    internal static std.TrimFragmentMsIterator* TrimFragmentMsListBegin(std.TrimFragmentListDouble* thisPtr, std.TrimFragmentMsIterator* result)
    {
        DllWmv2Avi.TFragment_ms* first = (DllWmv2Avi.TFragment_ms*)*(int*)((byte*)thisPtr + 4);
        *(int*)result = 0;
        if ((uint)first > (uint)*(int*)((byte*)thisPtr + 8))
        {
            _invalid_parameter_noinfo();
        }
        *(int*)result = (int)thisPtr;
        *(int*)((byte*)result + 4) = (int)first;
        return result;
    }

    internal static std.TrimFragmentMsIterator* TrimFragmentMsListEnd(std.TrimFragmentListDouble* thisPtr, std.TrimFragmentMsIterator* result)
    {
        DllWmv2Avi.TFragment_ms* last = (DllWmv2Avi.TFragment_ms*)*(int*)((byte*)thisPtr + 8);
        *(int*)result = 0;
        if ((uint)*(int*)((byte*)thisPtr + 4) > (uint)last)
        {
            _invalid_parameter_noinfo();
        }
        *(int*)result = (int)thisPtr;
        *(int*)((byte*)result + 4) = (int)last;
        return result;
    }

    /// <summary>
    /// Same allocation contract for the millisecond-fragment list.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool AllocateTrimFragmentMsList(std.TrimFragmentListDouble* thisPtr, uint _Capacity)
    {
        *(int*)((byte*)thisPtr + 4) = 0;
        *(int*)((byte*)thisPtr + 8) = 0;
        *(int*)((byte*)thisPtr + 12) = 0;
        if (_Capacity == 0u)
        {
            return false;
        }
        if (268435455u < _Capacity)
        {
            ThrowTrimFragmentMsListLength();
        }
        DllWmv2Avi.TFragment_ms* value = AllocateTrimFragmentsMs((std.TrimFragmentMsAllocator*)thisPtr, _Capacity);
        *(int*)((byte*)thisPtr + 4) = (int)value;
        *(int*)((byte*)thisPtr + 8) = (int)value;
        *(int*)((byte*)thisPtr + 12) = (int)_Capacity * 16 + (int)value;
        return true;
    }

    internal static void ClearTrimFragmentMsList(std.TrimFragmentListDouble* thisPtr)
    {
        uint num = (uint)*(int*)((byte*)thisPtr + 4);
        if (num != 0u)
        {
            delete((void*)num);
        }
        *(int*)((byte*)thisPtr + 4) = 0;
        *(int*)((byte*)thisPtr + 8) = 0;
        *(int*)((byte*)thisPtr + 12) = 0;
    }

    internal static std.TrimFragmentMsAllocatorRebind* CopyTrimFragmentMsAllocatorRebind(std.TrimFragmentMsAllocatorRebind* thisPtr, std.TrimFragmentMsAllocator* param1)
    {
        return thisPtr;
    }

    internal static std.TrimFragmentMsAllocator* CopyTrimFragmentMsAllocator(std.TrimFragmentMsAllocator* thisPtr)
    {
        return thisPtr;
    }

    [SpecialName]
    internal static std.TrimFragmentMsAllocator* CopyTrimFragmentMsAllocator(std.TrimFragmentMsAllocator* thisPtr, std.TrimFragmentMsAllocator* param1)
    {
        return thisPtr;
    }

    /// <summary>
    /// The limit that AllocateTrimFragmentList checks against.
    /// </summary>
    internal static uint TrimFragmentListMaxSize(std.TrimFragmentList* thisPtr)
    {
        return 268435455u;
    }

    internal static void DestroyTrimFragmentRange(std.TrimFragmentList* thisPtr, DllWmv2Avi.TFragment* _First, DllWmv2Avi.TFragment* _Last)
    {
    }

    internal static void DeallocateTrimFragments(std.TrimFragmentAllocator* thisPtr, DllWmv2Avi.TFragment* _Ptr, uint param2)
    {
        delete(_Ptr);
    }

    internal static uint TrimFragmentMsListMaxSize(std.TrimFragmentListDouble* thisPtr)
    {
        return 268435455u;
    }

    internal static void DestroyTrimFragmentMsRange(std.TrimFragmentListDouble* thisPtr, DllWmv2Avi.TFragment_ms* _First, DllWmv2Avi.TFragment_ms* _Last)
    {
    }

    internal static void DeallocateTrimFragmentsMs(std.TrimFragmentMsAllocator* thisPtr, DllWmv2Avi.TFragment_ms* _Ptr, uint param2)
    {
        delete(_Ptr);
    }

    internal static int TrimFragmentIteratorDistance(std.TrimFragmentIterator* thisPtr, std.TrimFragmentConstIterator* _Right)
    {
        uint num = (uint)*(int*)thisPtr;
        if (num == 0u || (int)num != *(int*)_Right)
        {
            _invalid_parameter_noinfo();
        }
        return (*(int*)((byte*)thisPtr + 4) - *(int*)((byte*)_Right + 4)) >> 4;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TrimFragmentIteratorsDiffer(std.TrimFragmentConstIterator* thisPtr, std.TrimFragmentConstIterator* _Right)
    {
        uint num = (uint)*(int*)thisPtr;
        if (num == 0u || (int)num != *(int*)_Right)
        {
            _invalid_parameter_noinfo();
        }
        return *(int*)((byte*)thisPtr + 4) != *(int*)((byte*)_Right + 4);
    }

    /// <summary>
    /// Same range check as the other iterator initializers; here the container arrives as param2.
    /// </summary>
    internal static std.TrimFragmentMsIterator* InitTrimFragmentMsIterator(std.TrimFragmentMsIterator* result, DllWmv2Avi.TFragment_ms* _Ptr, std._Container_base* param2)
    {
        *(int*)result = 0;
        if (param2 == null || (uint)*(int*)((byte*)param2 + 4) > (uint)_Ptr || (uint)_Ptr > (uint)*(int*)((byte*)param2 + 8))
        {
            _invalid_parameter_noinfo();
        }
        *(int*)result = (int)param2;
        *(int*)((byte*)result + 4) = (int)_Ptr;
        return result;
    }

    internal static int TrimFragmentMsIteratorDistance(std.TrimFragmentMsIterator* thisPtr, std.TrimFragmentMsConstIterator* _Right)
    {
        uint num = (uint)*(int*)thisPtr;
        if (num == 0u || (int)num != *(int*)_Right)
        {
            _invalid_parameter_noinfo();
        }
        return (*(int*)((byte*)thisPtr + 4) - *(int*)((byte*)_Right + 4)) >> 4;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TrimFragmentMsIteratorsDiffer(std.TrimFragmentMsConstIterator* thisPtr, std.TrimFragmentMsConstIterator* _Right)
    {
        uint num = (uint)*(int*)thisPtr;
        if (num == 0u || (int)num != *(int*)_Right)
        {
            _invalid_parameter_noinfo();
        }
        return *(int*)((byte*)thisPtr + 4) != *(int*)((byte*)_Right + 4);
    }

    internal static uint TrimFragmentAllocatorMaxSize(std.TrimFragmentAllocator* thisPtr)
    {
        return 268435455u;
    }

    internal static uint TrimFragmentMsAllocatorMaxSize(std.TrimFragmentMsAllocator* thisPtr)
    {
        return 268435455u;
    }

    internal static int TrimFragmentConstIteratorDistance(std.TrimFragmentConstIterator* thisPtr, std.TrimFragmentConstIterator* _Right)
    {
        uint num = (uint)*(int*)thisPtr;
        if (num == 0u || (int)num != *(int*)_Right)
        {
            _invalid_parameter_noinfo();
        }
        return (*(int*)((byte*)thisPtr + 4) - *(int*)((byte*)_Right + 4)) >> 4;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TrimFragmentIteratorsEqual(std.TrimFragmentConstIterator* thisPtr, std.TrimFragmentConstIterator* _Right)
    {
        uint num = (uint)*(int*)thisPtr;
        if (num == 0u || (int)num != *(int*)_Right)
        {
            _invalid_parameter_noinfo();
        }
        return *(int*)((byte*)thisPtr + 4) == *(int*)((byte*)_Right + 4);
    }

    internal static std.TrimFragmentMsConstIterator* InitTrimFragmentMsConstIterator(std.TrimFragmentMsConstIterator* result, DllWmv2Avi.TFragment_ms* _Ptr, std._Container_base* param2)
    {
        *(int*)result = 0;
        if (param2 == null || (uint)*(int*)((byte*)param2 + 4) > (uint)_Ptr || (uint)_Ptr > (uint)*(int*)((byte*)param2 + 8))
        {
            _invalid_parameter_noinfo();
        }
        *(int*)result = (int)param2;
        *(int*)((byte*)result + 4) = (int)_Ptr;
        return result;
    }

    internal static int TrimFragmentMsConstIteratorDistance(std.TrimFragmentMsConstIterator* thisPtr, std.TrimFragmentMsConstIterator* _Right)
    {
        uint num = (uint)*(int*)thisPtr;
        if (num == 0u || (int)num != *(int*)_Right)
        {
            _invalid_parameter_noinfo();
        }
        return (*(int*)((byte*)thisPtr + 4) - *(int*)((byte*)_Right + 4)) >> 4;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TrimFragmentMsIteratorsEqual(std.TrimFragmentMsConstIterator* thisPtr, std.TrimFragmentMsConstIterator* _Right)
    {
        uint num = (uint)*(int*)thisPtr;
        if (num == 0u || (int)num != *(int*)_Right)
        {
            _invalid_parameter_noinfo();
        }
        return *(int*)((byte*)thisPtr + 4) == *(int*)((byte*)_Right + 4);
    }

    internal static std.TrimFragmentMsCheckedIterator* InitTrimFragmentMsCheckedIterator(std.TrimFragmentMsCheckedIterator* thisPtr)
    {
        *(int*)thisPtr = 0;
        return thisPtr;
    }

    internal static void DestroyTrimFragments(DllWmv2Avi.TFragment* _First, DllWmv2Avi.TFragment* _Last, std.TrimFragmentAllocator* _Al)
    {
    }

    internal static void DestroyTrimFragmentsMs(DllWmv2Avi.TFragment_ms* _First, DllWmv2Avi.TFragment_ms* _Last, std.TrimFragmentMsAllocator* _Al)
    {
    }

    internal static DllWmv2Avi.TFragment* UnwrapTrimFragmentIterator(DllWmv2Avi.TFragment** _It)
    {
        return *_It;
    }

    internal static std.random_access_iterator_tag* TrimFragmentIteratorCategory(std.random_access_iterator_tag* result, DllWmv2Avi.TFragment** param1, DllWmv2Avi.TFragment** param2)
    {
        return result;
    }

    internal static std._Nonscalar_ptr_iterator_tag TrimFragmentPointerCategory(DllWmv2Avi.TFragment** param1, DllWmv2Avi.TFragment** param2)
    {
        return default(std._Nonscalar_ptr_iterator_tag);
    }

    internal static DllWmv2Avi.TFragment_ms* UnwrapTrimFragmentMsIterator(DllWmv2Avi.TFragment_ms** _It)
    {
        return *_It;
    }

    internal static std.random_access_iterator_tag* TrimFragmentMsIteratorCategory(std.random_access_iterator_tag* result, DllWmv2Avi.TFragment_ms** param1, DllWmv2Avi.TFragment_ms** param2)
    {
        return result;
    }

    internal static std._Nonscalar_ptr_iterator_tag TrimFragmentMsPointerCategory(DllWmv2Avi.TFragment_ms** param1, DllWmv2Avi.TFragment_ms** param2)
    {
        return default(std._Nonscalar_ptr_iterator_tag);
    }

    internal static void DestroyTrimFragments(DllWmv2Avi.TFragment* _First, DllWmv2Avi.TFragment* _Last, std.TrimFragmentAllocator* _Al, std._Nonscalar_ptr_iterator_tag param3)
    {
    }

    internal static std._Undefined_move_tag TrimFragmentMoveCategory(DllWmv2Avi.TFragment** param1)
    {
        return default(std._Undefined_move_tag);
    }

    internal static void DestroyTrimFragmentsMs(DllWmv2Avi.TFragment_ms* _First, DllWmv2Avi.TFragment_ms* _Last, std.TrimFragmentMsAllocator* _Al, std._Nonscalar_ptr_iterator_tag param3)
    {
    }

    internal static std._Undefined_move_tag TrimFragmentMsMoveCategory(DllWmv2Avi.TFragment_ms** param1)
    {
        return default(std._Undefined_move_tag);
    }

    internal static void DestroyTrimFragmentAt(std.TrimFragmentAllocator* thisPtr, DllWmv2Avi.TFragment* _Ptr)
    {
    }

    internal static void DestroyTrimFragmentMsAt(std.TrimFragmentMsAllocator* thisPtr, DllWmv2Avi.TFragment_ms* _Ptr)
    {
    }

    internal static DllWmv2Avi.TFragment* UnwrapTrimFragmentIterator(DllWmv2Avi.TFragment** _It, std._Unchanged_checked_iterator_base_type_tag param1)
    {
        return *_It;
    }

    internal static DllWmv2Avi.TFragment_ms* UnwrapTrimFragmentMsIterator(DllWmv2Avi.TFragment_ms** _It, std._Unchanged_checked_iterator_base_type_tag param1)
    {
        return *_It;
    }

    internal static void DestroyTrimFragmentItem(DllWmv2Avi.TFragment* _Ptr)
    {
    }

    internal static void DestroyTrimFragmentMsItem(DllWmv2Avi.TFragment_ms* _Ptr)
    {
    }

    /// <summary>
    /// Plain, non-interlocked increment of the count at offset 2064, unlike the frame counter,
    /// which uses InterlockedIncrement; AddRef and Release must not race on the same object.
    /// </summary>
    internal static uint AddTimestampRef(TimestampGraph* thisPtr)
    {
        *(int*)((byte*)thisPtr + 2064) = *(int*)((byte*)thisPtr + 2064) + 1;
        return (uint)*(int*)((byte*)thisPtr + 2064);
    }

    /// <summary>
    /// At 0 the graph is destroyed and freed; the returned value comes from the local, not from the
    /// freed object.
    /// </summary>
    internal static uint ReleaseTimestampRef(TimestampGraph* thisPtr)
    {
        int remaining = *(int*)((byte*)thisPtr + 2064) - 1;
        *(int*)((byte*)thisPtr + 2064) = remaining;
        if (remaining == 0)
        {
            DestructTimestampGraph(thisPtr);
            delete(thisPtr);
        }
        return (uint)remaining;
    }

    /// <summary>
    /// Accepts every buffer and returns 0 without reading it.
    /// </summary>
    internal static int OnTimestampBuffer(TimestampGraph* thisPtr, double SampleTime, byte* pBuffer, int BufferLen)
    {
        return 0;
    }

    internal static ISampleGrabberCB* AsSampleGrabberCallback(ISampleGrabberCB* result)
    {
        return result;
    }

    /// <summary>
    /// Same bit-0 rule: always destroy, and free only when the bit is set.
    /// </summary>
    internal static void* DeleteTimestampGraph(TimestampGraph* thisPtr, uint param1)
    {
        DestructTimestampGraph(thisPtr);
        if ((param1 & 1u) != 0u)
        {
            delete(thisPtr);
        }
        return thisPtr;
    }

    internal static std.TimestampList* InitTimestampList(std.TimestampList* thisPtr)
    {
        *(int*)((byte*)thisPtr + 4) = 0;
        *(int*)((byte*)thisPtr + 8) = 0;
        *(int*)((byte*)thisPtr + 12) = 0;
        return thisPtr;
    }

    internal static void DestroyTimestampList(std.TimestampList* thisPtr)
    {
        uint num = (uint)*(int*)((byte*)thisPtr + 4);
        if (num != 0u)
        {
            delete((void*)num);
        }
        *(int*)((byte*)thisPtr + 4) = 0;
        *(int*)((byte*)thisPtr + 8) = 0;
        *(int*)((byte*)thisPtr + 12) = 0;
    }

    /// <summary>
    /// Same allocation contract with 8-byte elements and a 536870911 limit. Example: capacity 6
    /// gives end = start + 48.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool AllocateTimestampList(std.TimestampList* thisPtr, uint _Capacity)
    {
        *(int*)((byte*)thisPtr + 4) = 0;
        *(int*)((byte*)thisPtr + 8) = 0;
        *(int*)((byte*)thisPtr + 12) = 0;
        if (_Capacity == 0u)
        {
            return false;
        }
        if (536870911u < _Capacity)
        {
            ThrowTimestampListLength();
        }
        long* value = AllocateTimestamps((std.TimestampAllocator*)thisPtr, _Capacity);
        *(int*)((byte*)thisPtr + 4) = (int)value;
        *(int*)((byte*)thisPtr + 8) = (int)value;
        *(int*)((byte*)thisPtr + 12) = (int)_Capacity * 8 + (int)value;
        return true;
    }

    internal static void ClearTimestampList(std.TimestampList* thisPtr)
    {
        uint num = (uint)*(int*)((byte*)thisPtr + 4);
        if (num != 0u)
        {
            delete((void*)num);
        }
        *(int*)((byte*)thisPtr + 4) = 0;
        *(int*)((byte*)thisPtr + 8) = 0;
        *(int*)((byte*)thisPtr + 12) = 0;
    }

    internal static std.TimestampAllocatorRebind* CopyTimestampAllocatorRebind(std.TimestampAllocatorRebind* thisPtr, std.TimestampAllocator* param1)
    {
        return thisPtr;
    }

    internal static std.TimestampAllocator* CopyTimestampAllocator(std.TimestampAllocator* thisPtr)
    {
        return thisPtr;
    }

    /// <summary>
    /// Clears the 64-bit time value to 0.
    /// </summary>
    internal static ATL.CTime* InitTime(ATL.CTime* thisPtr)
    {
        *(long*)thisPtr = 0L;
        return thisPtr;
    }

    /// <summary>
    /// DeleteTrimmerWmv and DeleteTrimmerMpeg follow the same bit-0 rule: destroy always, free only
    /// when the bit is set.
    /// </summary>
    internal static void* DeleteTrimmerWmv(TrimmerWMV* thisPtr, uint param1)
    {
        DestructTrimmerWmv(thisPtr);
        if ((param1 & 1u) != 0u)
        {
            delete(thisPtr);
        }
        return thisPtr;
    }

    internal static void* DeleteTrimmerMpeg(TrimmerMPEG* thisPtr, uint param1)
    {
        DestructTrimmerMpeg(thisPtr);
        if ((param1 & 1u) != 0u)
        {
            delete(thisPtr);
        }
        return thisPtr;
    }

    /// <summary>
    /// Deletes the critical section and always reports 0.
    /// </summary>
    internal static int TermCriticalSection(ATL.CComCriticalSection* thisPtr)
    {
        DeleteCriticalSection((_RTL_CRITICAL_SECTION*)thisPtr);
        return 0;
    }

    /// <summary>
    /// A null source gives a null copy. Otherwise the copy uses the source's byte length, so
    /// embedded nulls and odd byte counts are kept. If the source was non-null but allocation
    /// failed, the null result is stored before the throw, so the target is left as an empty
    /// string.
    /// </summary>
    [SpecialName]
    internal static ATL.CComBSTR* CopyComBstr(ATL.CComBSTR* thisPtr, ATL.CComBSTR* src)
    {
        char* value;
        char* source = (char*)*(int*)src;
        if (source == null)
        {
            value = null;
        }
        else
        {
            value = SysAllocStringByteLen((sbyte*)source, SysStringByteLen(source));
        }
        *(int*)thisPtr = (int)value;
        // A null result is a failure only when the source was non-null; copying a null BSTR is not
        // an error.
        if (*(int*)src != 0 && value == null)
        {
            AtlThrow(-2147024882);
        }
        return thisPtr;
    }

    /// <summary>
    /// Returns a new BSTR that the caller owns and must free with SysFreeString; a null source
    /// returns null with no allocation.
    /// </summary>
    internal static char* CopyBstr(ATL.CComBSTR* thisPtr)
    {
        char* source = (char*)*(int*)thisPtr;
        if (source == null)
        {
            return null;
        }
        return SysAllocStringByteLen((sbyte*)source, SysStringByteLen(source));
    }

    /// <summary>
    /// Tests only for a null pointer, so a non-null zero-length BSTR counts as non-empty.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsBstrEmpty(ATL.CComBSTR* thisPtr)
    {
        return *(int*)thisPtr == 0;
    }

    /// <summary>
    /// The type field is zeroed first so VariantCopy sees an empty destination and has nothing to
    /// clear. On a negative result the type is set to 10 and the code is stored at offset 8, then
    /// the error is thrown, so the object holds the failure code.
    /// </summary>
    [SpecialName]
    internal static ATL.CComVariant* CopyComVariant(ATL.CComVariant* thisPtr, ATL.CComVariant* varSrc)
    {
        *(short*)thisPtr = 0;
        int num = VariantCopy((tagVARIANT*)thisPtr, (tagVARIANT*)varSrc);
        if (num < 0)
        {
            *(short*)thisPtr = 10;
            *(int*)((byte*)thisPtr + 8) = num;
            AtlThrow(num);
        }
        return thisPtr;
    }

    internal static int CopyVariant(ATL.CComVariant* thisPtr, tagVARIANT* pSrc)
    {
        return VariantCopy((tagVARIANT*)thisPtr, pSrc);
    }

    /// <summary>
    /// Same failure handling as CopyComVariant, on an already initialized variant and without a
    /// return value.
    /// </summary>
    internal static void CopyVariantOrThrow(ATL.CComVariant* thisPtr, tagVARIANT* pSrc)
    {
        int num = VariantCopy((tagVARIANT*)thisPtr, pSrc);
        if (num < 0)
        {
            *(short*)thisPtr = 10;
            *(int*)((byte*)thisPtr + 8) = num;
            AtlThrow(num);
        }
    }

    /// <summary>
    /// Takes the source handle and zeroes the source, so only one object holds it afterwards. Any
    /// handle the target held before is overwritten, not closed.
    /// </summary>
    [SpecialName]
    internal static ATL.CHandle* MoveHandle(ATL.CHandle* thisPtr, ATL.CHandle* h)
    {
        int num = *(int*)h;
        *(int*)h = 0;
        *(int*)thisPtr = num;
        return thisPtr;
    }

    internal static void AttachHandle(ATL.CHandle* thisPtr, void* h)
    {
        *(int*)thisPtr = (int)h;
    }

    /// <summary>
    /// Returns the stored handle and zeroes the slot; from then on the caller owns it and must
    /// close it.
    /// </summary>
    internal static void* DetachHandle(ATL.CHandle* thisPtr)
    {
        int num = *(int*)thisPtr;
        *(int*)thisPtr = 0;
        return (void*)num;
    }

    internal static ATL.CAtlReleaseManagedClassFactories* InitReleaseManagedClassFactories(ATL.CAtlReleaseManagedClassFactories* thisPtr)
    {
        return thisPtr;
    }

    /// <summary>
    /// Registers AtExitCleanupCallback on the process exit list, in the same way
    /// RegisterAtExitAppDomain does for the app-domain list.
    /// </summary>
    internal static void RegisterAtExitCleanup()
    {
        _atexit_m((delegate*<void>)(&AtExitCleanupCallback));
    }

    /// <summary>
    /// Same ownership transfer as MoveHandle, for registry keys: the source is zeroed, and the
    /// target's prior key is overwritten.
    /// </summary>
    [SpecialName]
    internal static ATL.CRegKey* MoveRegKey(ATL.CRegKey* thisPtr, ATL.CRegKey* key)
    {
        int value = *(int*)key;
        *(int*)key = 0;
        *(int*)thisPtr = value;
        return thisPtr;
    }

    internal static HKEY__* DetachRegKey(ATL.CRegKey* thisPtr)
    {
        int num = *(int*)thisPtr;
        *(int*)thisPtr = 0;
        return (HKEY__*)num;
    }

    internal static void AttachRegKey(ATL.CRegKey* thisPtr, HKEY__* hKey)
    {
        *(int*)thisPtr = (int)hKey;
    }

    /// <summary>
    /// Characters start 16 bytes past the string header. The string helpers below rely on this
    /// fixed offset when moving between header and character pointers.
    /// </summary>
    internal static void* GetStringDataChars(ATL.CStringData* thisPtr)
    {
        return (byte*)thisPtr + 16;
    }

    /// <summary>
    /// Interlocked increment of the reference count at header offset 12.
    /// </summary>
    internal static void AddStringDataRef(ATL.CStringData* thisPtr)
    {
        InterlockedIncrement((int*)((byte*)thisPtr + 12));
    }

    /// <summary>
    /// A negative reference count marks the buffer as locked.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsStringDataLocked(ATL.CStringData* thisPtr)
    {
        return *(int*)((byte*)thisPtr + 12) < 0;
    }

    /// <summary>
    /// Copies the 64-bit span value directly.
    /// </summary>
    [SpecialName]
    internal static ATL.CFileTimeSpan* AssignFileTimeSpan(ATL.CFileTimeSpan* thisPtr, ATL.CFileTimeSpan* span)
    {
        *(long*)thisPtr = *(long*)span;
        return thisPtr;
    }

    /// <summary>
    /// The string object stores a pointer to its characters, so the header is 16 bytes before it.
    /// CloneStringData gets a header for the copy, and the target stores that header plus 16.
    /// </summary>
    [SpecialName]
    internal static ATL.SimpleString* CopySimpleString(ATL.SimpleString* thisPtr, ATL.SimpleString* strSrc)
    {
        ATL.CStringData* value = CloneStringData((ATL.CStringData*)(*(int*)strSrc - 16));
        *(int*)thisPtr = (int)((byte*)value + 16);
        return thisPtr;
    }

    /// <summary>
    /// Same header arithmetic as CopySimpleString: step back 16 bytes, clone, then step forward 16
    /// for the stored pointer.
    /// </summary>
    [SpecialName]
    internal static ATL.AtlString* CopyAtlString(ATL.AtlString* thisPtr, ATL.AtlString* strSrc)
    {
        ATL.CStringData* data = (ATL.CStringData*)(*(int*)strSrc - 16);
        *(int*)thisPtr = (int)((byte*)CloneStringData(data) + 16);
        return thisPtr;
    }

    /// <summary>
    /// Attaching stores the character pointer, 16 bytes past the header, and GetStringData reverses
    /// this.
    /// </summary>
    internal static void AttachStringData(ATL.AtlString* thisPtr, ATL.CStringData* pData)
    {
        *(int*)thisPtr = (int)((byte*)pData + 16);
    }

    internal static ATL.CStringData* GetStringData(ATL.AtlString* thisPtr)
    {
        return (ATL.CStringData*)(*(int*)thisPtr - 16);
    }

    /// <summary>
    /// Both lengths are turned into byte counts by shifting left once. memcpy_s refuses the copy
    /// when the source exceeds the destination. Example: 10 destination chars allow 20 bytes, so 12
    /// source chars (24 bytes) are rejected.
    /// </summary>
    internal static void CopyCharsSafe(char* pchDest, uint nDestLen, char* pchSrc, int nChars)
    {
        memcpy_s(pchDest, nDestLen << 1, pchSrc, (uint)(nChars << 1));
    }

    /// <summary>
    /// Throws through AtlThrow with the same fixed HRESULT CopyComBstr uses when its allocation
    /// fails.
    /// </summary>
    internal static void ThrowFatalHresult()
    {
        AtlThrow(-2147024882);
    }
}
