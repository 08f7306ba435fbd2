/*
 * Declares value-type counterparts of native allocator and table types, each with a static
 * AssignFrom that copies one instance onto another through pointers. DebugInfo and DataTable hand
 * the copy to Module1.CopyDebugInfo and Module1.CopyDataTable. The six allocator types have empty
 * AssignFrom bodies, so assigning one to another changes nothing.
 */
using System.Runtime.CompilerServices;
using Microsoft.VisualC;

namespace std
{
    [DebugInfoInPDB, MiscellaneousBits(64), NativeCppClass]
internal struct FrameInfoAllocator
    {
        /// <summary>
        /// Empty body: assigning one of these allocators to another leaves the destination
        /// unchanged.
        /// </summary>
        [SpecialName]
        public unsafe static void AssignFrom(FrameInfoAllocator* destination, FrameInfoAllocator* source)
        {
        }
    }

    [NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
internal struct DebugInfo
    {
        /// <summary>
        /// Passes both pointers straight to the copy routine; no null test happens here.
        /// </summary>
        [SpecialName]
        public unsafe static void AssignFrom(DebugInfo* destination, DebugInfo* source)
        {
            Module1.CopyDebugInfo(destination, source);
        }
    }

    [DebugInfoInPDB, MiscellaneousBits(64), NativeCppClass]
internal struct DataTable
    {
        /// <summary>
        /// Passes both pointers straight to Module1.CopyDataTable; no null test happens here.
        /// </summary>
        [SpecialName]
        public unsafe static void AssignFrom(DataTable* destination, DataTable* source)
        {
            Module1.CopyDataTable(destination, source);
        }
    }

    [NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
internal struct TimestampAllocator
    {
        [SpecialName]
        public unsafe static void AssignFrom(TimestampAllocator* destination, TimestampAllocator* source)
        {
        }
    }

    [MiscellaneousBits(64), DebugInfoInPDB, NativeCppClass]
internal struct WideStringAllocator
    {
        [SpecialName]
        public unsafe static void AssignFrom(WideStringAllocator* destination, WideStringAllocator* source)
        {
        }
    }

    [MiscellaneousBits(64), NativeCppClass, DebugInfoInPDB]
internal struct SampleInfoAllocator
    {
        [SpecialName]
        public unsafe static void AssignFrom(SampleInfoAllocator* destination, SampleInfoAllocator* source)
        {
        }
    }

    [NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
internal struct TrimFragmentAllocator
    {
        [SpecialName]
        public unsafe static void AssignFrom(TrimFragmentAllocator* destination, TrimFragmentAllocator* source)
        {
        }
    }

    [DebugInfoInPDB, MiscellaneousBits(64), NativeCppClass]
internal struct TrimFragmentMsAllocator
    {
        [SpecialName]
        public unsafe static void AssignFrom(TrimFragmentMsAllocator* destination, TrimFragmentMsAllocator* source)
        {
        }
    }
}
