/*
 * Opaque value types for native objects that the code reaches only through pointers. They declare
 * no fields, so only their byte sizes matter. Those sizes match the allocations made in the
 * mediators, such as 2080 bytes for each trimmer and 2104 for TimestampGraph.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

/// <summary>
/// These 2036 bytes are the shared base part; the derived graphs place their own pointers from
/// +2036 on.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 2036), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
internal struct DshowGraph
{
}

[StructLayout(LayoutKind.Sequential, Size = 2080), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
internal struct TrimmerWMV
{
}

[StructLayout(LayoutKind.Sequential, Size = 2080), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
internal struct TrimmerMPEG
{
}

[StructLayout(LayoutKind.Sequential, Size = 2104), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
internal struct TimestampGraph
{
}

[StructLayout(LayoutKind.Sequential, Size = 64), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
internal struct CCustomMPEGraph
{
}

[StructLayout(LayoutKind.Sequential, Size = 112), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
internal struct WmvFrameCounter
{
}

[StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
internal struct WmvFrameCounterWrapper
{
}

[StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
internal struct MyLogger
{
}

[StructLayout(LayoutKind.Sequential, Size = 2), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
internal struct MyLog
{
}

[StructLayout(LayoutKind.Sequential, Size = 16), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
internal struct TSampleInfo
{
}

namespace DllWmv2Avi
{
    [StructLayout(LayoutKind.Sequential, Size = 32), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct FramesInfo
    {
        [StructLayout(LayoutKind.Sequential, Size = 16), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
        internal struct Info
        {
        }
    }

    /// <summary>
    /// 16 bytes holds the two 8-byte values, start and stop, of each entry the mediators push onto
    /// their trim lists.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 16), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct TFragment
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 16), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct TFragment_ms
    {
    }
}
