// Stand-in for the MSVC C runtime (msvcr90) and the string helpers of kernel32/oleaut32 that the library
// calls: memory copies, wide strings, FILE* streams (arena blocks whose first int is a handle here),
// path splitting with both '/' and '\', and local time through .NET's time zone.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

internal unsafe partial class Module1
{
    private static readonly List<FileStream> s_files = new List<FileStream> { null };

    public static partial int memmove_s(void* param1, uint param2, void* param3, uint param4)
    {
        if (param4 > param2)
        {
            return 34;
        }
        Buffer.MemoryCopy(param3, param1, param2, param4);
        return 0;
    }

    /// <summary>
    /// Unlike the CRT's memcpy_s, which clears the destination when the count exceeds its size,
    /// this leaves the destination as it was and just returns 34.
    /// </summary>
    public static partial int memcpy_s(void* param1, uint param2, void* param3, uint param4) => memmove_s(param1, param2, param3, param4);

    public static partial int memcmp(void* param1, void* param2, uint param3) =>
        new ReadOnlySpan<byte>(param1, (int)param3).SequenceCompareTo(new ReadOnlySpan<byte>(param2, (int)param3));

    /// <summary>
    /// The CRT's default handler ends the process; this throws an exception that callers can catch.
    /// </summary>
    public static partial void _invalid_parameter_noinfo() => throw new InvalidOperationException("invalid parameter");

    public static partial int lstrlenW(char* param1) => param1 == null ? 0 : new string(param1).Length;

    public static partial char* lstrcpynW(char* param1, char* param2, int param3)
    {
        int n = 0;
        while (n < param3 - 1 && param2[n] != '\0')
        {
            param1[n] = param2[n];
            n++;
        }
        param1[n] = '\0';
        return param1;
    }

    public static partial char* SysAllocString(char* param1)
    {
        if (param1 == null)
        {
            return null;
        }
        int len = lstrlenW(param1);
        byte* p = (byte*)@new((uint)(len * 2 + 6));
        *(int*)p = len * 2;
        char* s = (char*)(p + 4);
        lstrcpynW(s, param1, len + 1);
        return s;
    }

    public static partial void SysFreeString(char* param1)
    {
        if (param1 != null)
        {
            delete((byte*)param1 - 4);
        }
    }

    public static partial int _wfopen_s(_iobuf** param1, char* param2, char* param3)
    {
        string mode = new string(param3);
        try
        {
            // A mode with '+' opens the file read-only or write-only here, where the CRT opens it
            // for both reading and writing.
            FileStream fs = mode.StartsWith("r") ? new FileStream(new string(param2), FileMode.Open, FileAccess.Read)
                : new FileStream(new string(param2), mode.StartsWith("a") ? FileMode.Append : FileMode.Create, FileAccess.Write);
            int* file = (int*)@new(32u);
            lock (s_files)
            {
                *file = s_files.Count;
                s_files.Add(fs);
            }
            *(int*)param1 = (int)file;
            return 0;
        }
        catch (IOException)
        {
            *(int*)param1 = 0;
            return 2;
        }
        catch (UnauthorizedAccessException)
        {
            *(int*)param1 = 0;
            return 13;
        }
    }

    private static FileStream FileOf(_iobuf* f)
    {
        lock (s_files)
        {
            return f == null ? null : s_files[*(int*)f];
        }
    }

    public static int fputws(char* str, _iobuf* stream)
    {
        // Writes UTF-8 bytes with no newline translation, unlike a CRT stream opened in text mode.
        byte[] bytes = Encoding.UTF8.GetBytes(new string(str));
        FileOf(stream).Write(bytes, 0, bytes.Length);
        return 0;
    }

    public static partial int fflush(_iobuf* param1)
    {
        // A null stream flushes nothing here, whereas the CRT flushes every open stream.
        FileOf(param1)?.Flush();
        return 0;
    }

    public static partial int fclose(_iobuf* param1)
    {
        FileStream fs = FileOf(param1);
        if (fs == null)
        {
            return -1;
        }
        fs.Dispose();
        lock (s_files)
        {
            s_files[*(int*)param1] = null;
        }
        delete(param1);
        return 0;
    }

    private static int CopyOut(string value, char* dest, uint size)
    {
        if (dest == null)
        {
            return 0;
        }
        if (value.Length >= size)
        {
            *dest = '\0';
            return 34;
        }
        fixed (char* v = value)
        {
            lstrcpynW(dest, v, value.Length + 1);
        }
        return 0;
    }

    public static partial int _wsplitpath_s(char* _Path, char* _Drive, uint _DriveSize, char* _Dir, uint _DirSize, char* _Filename, uint _FilenameSize, char* _Ext, uint _ExtSize)
    {
        string path = new string(_Path);
        string drive = path.Length >= 2 && path[1] == ':' ? path.Substring(0, 2) : "";
        path = path.Substring(drive.Length);
        int slash = path.LastIndexOfAny(new[] { '/', '\\' });
        string dir = path.Substring(0, slash + 1);
        string name = path.Substring(slash + 1);
        int dot = name.LastIndexOf('.');
        string ext = dot < 0 ? "" : name.Substring(dot);
        name = dot < 0 ? name : name.Substring(0, dot);
        return CopyOut(drive, _Drive, _DriveSize) | CopyOut(dir, _Dir, _DirSize) | CopyOut(name, _Filename, _FilenameSize) | CopyOut(ext, _Ext, _ExtSize);
    }

    public static partial int _wmakepath_s(char* _Path, uint param2, char* _Drive, char* _Dir, char* _Filename, char* _Ext)
    {
        string dir = _Dir == null ? "" : new string(_Dir);
        if (dir.Length > 0 && dir[dir.Length - 1] != '/' && dir[dir.Length - 1] != '\\')
        {
            // The CRT appends a backslash; this appends '/' unless the directory already contains
            // a backslash.
            dir += dir.Contains('\\') ? "\\" : "/";
        }
        string ext = _Ext == null ? "" : new string(_Ext);
        if (ext.Length > 0 && ext[0] != '.')
        {
            ext = "." + ext;
        }
        return CopyOut((_Drive == null ? "" : new string(_Drive)) + dir + (_Filename == null ? "" : new string(_Filename)) + ext, _Path, param2);
    }

    public static partial int _localtime64_s(tm* param1, long* param2)
    {
        DateTime t = DateTimeOffset.FromUnixTimeSeconds(*param2).ToLocalTime().DateTime;
        param1->tm_sec = t.Second;
        param1->tm_min = t.Minute;
        param1->tm_hour = t.Hour;
        param1->tm_mday = t.Day;
        param1->tm_mon = t.Month - 1;
        param1->tm_year = t.Year - 1900;
        param1->tm_wday = (int)t.DayOfWeek;
        param1->tm_yday = t.DayOfYear - 1;
        param1->tm_isdst = TimeZoneInfo.Local.IsDaylightSavingTime(t) ? 1 : 0;
        return 0;
    }

    public static partial long _mktime64(tm* param1)
    {
        DateTime t = new DateTime(param1->tm_year + 1900, 1, 1, 0, 0, 0, DateTimeKind.Local).AddMonths(param1->tm_mon)
            .AddDays(param1->tm_mday - 1).AddHours(param1->tm_hour).AddMinutes(param1->tm_min).AddSeconds(param1->tm_sec);
        // tm_isdst > 0: daylight saving time is in effect, 0: standard time, < 0: as the time zone has it then.
        TimeSpan offset = param1->tm_isdst < 0 ? TimeZoneInfo.Local.GetUtcOffset(t)
            : TimeZoneInfo.Local.BaseUtcOffset + TimeSpan.FromHours(param1->tm_isdst > 0 ? 1 : 0);
        return new DateTimeOffset(DateTime.SpecifyKind(t, DateTimeKind.Unspecified), offset).ToUnixTimeSeconds();
    }
}
