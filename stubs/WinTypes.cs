// Stand-ins for the Windows SDK structs and handle types that the library names (windef.h, winbase.h,
// winuser.h, time.h, stdio.h, oaidl.h, wmsdkidl.h). Layouts follow the 32-bit SDK where the code reads them.
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
internal struct _GUID
{
    public uint Data1;
    public ushort Data2;
    public ushort Data3;
    public ulong Data4;
}

/// <summary>
/// Only the two GUIDs are declared; AM_MEDIA_TYPE's other fields, down to the format block, lie
/// unnamed inside the 72 bytes and can't be read through this stub.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 72)]
internal struct _AMMediaType
{
    public _GUID majortype;
    public _GUID subtype;
}

[StructLayout(LayoutKind.Sequential)]
internal unsafe struct tagWNDCLASSW
{
    public uint style;
    public delegate*<HWND__*, uint, uint, int, int> lpfnWndProc;
    public int cbClsExtra;
    public int cbWndExtra;
    public HINSTANCE__* hInstance;
    public void* hIcon;
    public void* hCursor;
    public void* hbrBackground;
    public char* lpszMenuName;
    public char* lpszClassName;
}

[StructLayout(LayoutKind.Sequential)]
internal struct _SYSTEMTIME
{
    public ushort wYear;
    public ushort wMonth;
    public ushort wDayOfWeek;
    public ushort wDay;
    public ushort wHour;
    public ushort wMinute;
    public ushort wSecond;
    public ushort wMilliseconds;
}

[StructLayout(LayoutKind.Sequential)]
internal struct tm
{
    public int tm_sec;
    public int tm_min;
    public int tm_hour;
    public int tm_mday;
    public int tm_mon;
    public int tm_year;
    public int tm_wday;
    public int tm_yday;
    public int tm_isdst;
}

internal enum WMT_STREAM_SELECTION
{
    WMT_OFF,
    WMT_CLEANPOINT_ONLY,
    WMT_ON
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct HWND__
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct HINSTANCE__
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct HMENU__
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct HKEY__
{
}

[StructLayout(LayoutKind.Sequential, Size = 32)]
internal struct _iobuf
{
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct _ULARGE_INTEGER
{
}

[StructLayout(LayoutKind.Sequential, Size = 12)]
internal struct _SECURITY_ATTRIBUTES
{
}

[StructLayout(LayoutKind.Sequential, Size = 24)]
internal struct _RTL_CRITICAL_SECTION
{
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct _EXCEPTION_POINTERS
{
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
internal struct _s__ThrowInfo
{
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
internal struct tagVARIANT
{
}

[StructLayout(LayoutKind.Sequential, Size = 44)]
internal struct _WMMediaType
{
}
