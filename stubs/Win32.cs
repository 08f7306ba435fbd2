// Stand-in for the kernel32 and user32 calls the library makes: ticks, time of day, events (HANDLEs are
// small numbers), interlocked counters, and hidden windows. There is no message loop here: SendMessageW
// calls a window's procedure directly, which is how the graph stand-ins deliver their event messages.
// AtlThrow and CloneStringData stand in for the ATL library's.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

internal unsafe partial class Module1
{
    private static readonly List<EventWaitHandle> s_events = new List<EventWaitHandle> { null };
    private static readonly Dictionary<string, nint> s_windowClasses = new Dictionary<string, nint>();
    private static readonly List<(nint proc, int instance)> s_windows = new List<(nint, int)> { (0, 0) };

    public static partial uint GetTickCount() => (uint)Environment.TickCount;

    public static partial void Sleep(uint param1) => Thread.Sleep((int)param1);

    public static partial int GetTimeFormatW(uint param1, uint param2, _SYSTEMTIME* param3, char* param4, char* param5, int param6)
    {
        // Locale, flags and format string are ignored, so the output is always 24-hour HH:mm:ss,
        // unlike Windows, which follows them.
        DateTime t = param3 == null ? DateTime.Now : new DateTime(param3->wYear, param3->wMonth, param3->wDay, param3->wHour, param3->wMinute, param3->wSecond);
        string text = t.ToString("HH:mm:ss");
        if (param6 == 0)
        {
            return text.Length + 1;
        }
        return CopyOut(text, param5, (uint)param6) == 0 ? text.Length + 1 : 0;
    }

    private static EventWaitHandle EventOf(void* h)
    {
        lock (s_events)
        {
            return s_events[(int)h >> 2];
        }
    }

    /// <summary>
    /// The name and security attributes are ignored, so each call makes a new event, whereas
    /// Windows opens the existing event when given a name it already knows.
    /// </summary>
    public static partial void* CreateEventW(_SECURITY_ATTRIBUTES* param1, int param2, int param3, char* param4)
    {
        lock (s_events)
        {
            s_events.Add(new EventWaitHandle(param3 != 0, param2 != 0 ? EventResetMode.ManualReset : EventResetMode.AutoReset));
            return (void*)((s_events.Count - 1) << 2);
        }
    }

    public static partial int SetEvent(void* param1) => EventOf(param1).Set() ? 1 : 0;

    public static partial int ResetEvent(void* param1) => EventOf(param1).Reset() ? 1 : 0;

    public static partial uint WaitForSingleObject(void* param1, uint param2) =>
        EventOf(param1).WaitOne(param2 == uint.MaxValue ? -1 : (int)param2) ? 0u : 258u;

    public static partial int CloseHandle(void* param1)
    {
        EventWaitHandle e = EventOf(param1);
        if (e == null)
        {
            return 0;
        }
        lock (s_events)
        {
            s_events[(int)param1 >> 2] = null;
        }
        e.Dispose();
        return 1;
    }

    public static partial int InterlockedIncrement(int* param1) => Interlocked.Increment(ref *param1);

    public static partial int InterlockedDecrement(int* param1) => Interlocked.Decrement(ref *param1);

    public static partial ushort RegisterClassW(tagWNDCLASSW* param1)
    {
        lock (s_windowClasses)
        {
            // Registering a name again just replaces its procedure here; Windows fails with
            // ERROR_CLASS_ALREADY_EXISTS instead.
            s_windowClasses[new string(param1->lpszClassName)] = (nint)param1->lpfnWndProc;
            return (ushort)s_windowClasses.Count;
        }
    }

    public static partial int UnregisterClassW(char* param1, HINSTANCE__* param2)
    {
        lock (s_windowClasses)
        {
            return s_windowClasses.Remove(new string(param1)) ? 1 : 0;
        }
    }

    /// <summary>
    /// No WM_NCCREATE or WM_CREATE message reaches the window procedure here, unlike Windows.
    /// </summary>
    public static partial HWND__* CreateWindowExW(uint param1, char* param2, char* param3, uint param4, int param5, int param6, int param7, int param8, HWND__* param9, HMENU__* param10, HINSTANCE__* param11, void* param12)
    {
        lock (s_windowClasses)
        {
            if (!s_windowClasses.TryGetValue(new string(param2), out nint proc))
            {
                return null;
            }
            s_windows.Add((proc, (int)param11));
            return (HWND__*)(s_windows.Count - 1);
        }
    }

    public static partial int DestroyWindow(HWND__* param1)
    {
        lock (s_windowClasses)
        {
            s_windows[(int)param1] = (0, 0);
        }
        return 1;
    }

    public static partial int GetWindowLongW(HWND__* param1, int _Index)
    {
        lock (s_windowClasses)
        {
            return _Index == -6 ? s_windows[(int)param1].instance : 0;
        }
    }

    /// <summary>
    /// Always returns 0 and does none of the default message handling that Windows gives.
    /// </summary>
    public static partial int DefWindowProcW(HWND__* param1, uint Msg, uint wParam, int lParam) => 0;

    public static int SendMessageW(HWND__* hWnd, uint Msg, uint wParam, int lParam)
    {
        nint proc;
        lock (s_windowClasses)
        {
            proc = s_windows[(int)hWnd].proc;
        }
        return proc == 0 ? 0 : ((delegate*<HWND__*, uint, uint, int, int>)proc)(hWnd, Msg, wParam, lParam);
    }

    internal static void AtlThrow(int hr) => throw new COMException("ATL exception", hr);

    internal static ATL.CStringData* CloneStringData(ATL.CStringData* pData)
    {
        AddStringDataRef(pData);
        return pData;
    }
}
