/*
 * Declares opaque value types in the std namespace whose only content is a byte size. Each struct
 * has no fields, and its StructLayout Size sets how many bytes a local, field, array element or
 * pointer target of that type occupies. NativeCppClass marks each one as a native C++ type, so C#
 * code sees no members and can only hold, copy or point to the raw bytes. The types share no state
 * and need no call order. Changing a Size moves the offset of anything laid out after a value of
 * that type and changes the stride of any array of it.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

namespace std
{
    /// <summary>
    /// sizeof of each 8-byte type is 8, so an array of three spans 24 bytes. The bytes have no
    /// names here, so reading them takes pointer arithmetic at offsets known from elsewhere.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct FrameInfoIterator
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct FrameInfoConstIterator
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct SampleInfoIterator
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct SampleInfoConstIterator
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct TimestampIterator
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct TimestampConstIterator
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct TrimFragmentIterator
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct TrimFragmentConstIterator
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct TrimFragmentMsIterator
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct TrimFragmentMsConstIterator
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct WideStringIterator
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct WideStringConstIterator
    {
    }

    /// <summary>
    /// The Size = 4 types are half the width of the 8-byte ones above. A sequential struct that
    /// puts one of these ahead of an int field places that int at offset 4.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct SampleInfoCheckedIterator
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct TimestampCheckedIterator
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct TrimFragmentMsCheckedIterator
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct WideStringCheckedIterator
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct CheckedPointerA
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct CheckedPointerB
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct _Iterator_base
    {
    }

    /// <summary>
    /// The 16-byte types take twice the room of the 8-byte ones. In sequential layout, one of these
    /// followed by an 8-byte value puts that value at offset 16, for 24 bytes in all.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 16), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct TrimFragmentList
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 16), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct TrimFragmentListDouble
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 16), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct FrameInfoList
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 16), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct SampleInfoList
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 16), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct TimestampList
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 16), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct WideStringList
    {
    }

    /// <summary>
    /// Both of these types are 28 bytes. Because 28 is not a multiple of 8, an array of them places
    /// elements at offsets 0, 28 and 56. Element 1 therefore starts on a 4-byte boundary but not on
    /// an 8-byte one.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 28), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct WideString
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 28), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct NarrowString
    {
    }

    /// <summary>
    /// At 12 bytes this is smaller than the 40-byte error types that follow, so a buffer sized for
    /// this type cannot hold either of those.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 12), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct exception
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 40), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct logic_error
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 40), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct runtime_error
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct _Container_base
    {
    }

    /// <summary>
    /// The Size = 1 types hold no usable data. C# already gives an empty struct 1 byte, and C++
    /// gives an empty class 1 byte as well, so Size = 1 only states that size outright.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 1), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct FrameInfoAllocatorRebind
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 1), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct SampleInfoAllocatorRebind
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 1), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct TimestampAllocatorRebind
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 1), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct TrimFragmentAllocatorRebind
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 1), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct TrimFragmentMsAllocatorRebind
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 1), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct WideStringAllocatorRebind
    {
    }

    /// <summary>
    /// These tag types carry the same single byte. A value of one is useful for its type alone,
    /// since the struct declares no member through which that byte could be read.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 1), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct random_access_iterator_tag
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 1), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct forward_iterator_tag
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 1), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct _Range_checked_iterator_tag
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 1), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct _Nonscalar_ptr_iterator_tag
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 1), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct _Scalar_ptr_iterator_tag
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 1), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct _Swap_move_tag
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 1), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct _Undefined_move_tag
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 1), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct _Unchanged_checked_iterator_base_type_tag
    {
    }
}
