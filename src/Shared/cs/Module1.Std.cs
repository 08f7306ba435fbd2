/*
 * Allocate raw storage for the vectors of frame times, samples, timestamps, trim fragments and
 * wide strings, and throw when one of them would grow past its length limit.
 */
using System;

// The std::vector allocators and length checks that the vector helpers in Module1.cs call.
internal unsafe partial class Module1
{
    internal static DllWmv2Avi.FramesInfo.Info* AllocateFrameInfos(std.FrameInfoAllocator* thisPtr, uint _Count)
    {
        return (DllWmv2Avi.FramesInfo.Info*)@new(_Count * 16u);
    }

    internal static TSampleInfo* AllocateSampleInfos(std.SampleInfoAllocator* thisPtr, uint _Count)
    {
        return (TSampleInfo*)@new(_Count * 16u);
    }

    internal static long* AllocateTimestamps(std.TimestampAllocator* thisPtr, uint _Count)
    {
        return (long*)@new(_Count * 8u);
    }

    internal static DllWmv2Avi.TFragment* AllocateTrimFragments(std.TrimFragmentAllocator* thisPtr, uint _Count)
    {
        return (DllWmv2Avi.TFragment*)@new(_Count * 16u);
    }

    internal static DllWmv2Avi.TFragment_ms* AllocateTrimFragmentsMs(std.TrimFragmentMsAllocator* thisPtr, uint _Count)
    {
        return (DllWmv2Avi.TFragment_ms*)@new(_Count * 16u);
    }

    internal static std.WideString* AllocateWideStrings(std.WideStringAllocator* thisPtr, uint _Count)
    {
        return (std.WideString*)@new(_Count * 28u);
    }

    /// <summary>
    /// All six throw the same exception with the same message, so the message alone does not tell
    /// which vector was too long.
    /// </summary>
    internal static void ThrowFrameInfoListLength()
    {
        throw new InvalidOperationException("vector<T> too long");
    }

    internal static void ThrowSampleInfoListLength()
    {
        throw new InvalidOperationException("vector<T> too long");
    }

    internal static void ThrowTimestampListLength()
    {
        throw new InvalidOperationException("vector<T> too long");
    }

    internal static void ThrowTrimFragmentListLength()
    {
        throw new InvalidOperationException("vector<T> too long");
    }

    internal static void ThrowTrimFragmentMsListLength()
    {
        throw new InvalidOperationException("vector<T> too long");
    }

    internal static void ThrowWideStringListLength()
    {
        throw new InvalidOperationException("vector<T> too long");
    }
}
