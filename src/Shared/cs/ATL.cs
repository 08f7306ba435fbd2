/*
 * Declares the native ATL and DirectShow helper types as opaque blocks that managed code can name,
 * size and point at. Each struct has no fields, only a byte size set through StructLayout, so its
 * contents can be reached only through pointers and byte offsets, never through members.
 * NativeCppClass marks each one as a native C++ class, so the runtime sees a plain block of bytes
 * with nothing to marshal or inspect. Most of the types are 4 bytes, room for one 32-bit value,
 * and the few larger ones are noted where they are declared.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

namespace ATL
{
    /// <summary>
    /// With no fields and Size = 4, a C# copy of this struct moves its 4 bytes as they are. None of
    /// the native copy constructor or destructor runs, so copying or dropping one in C# neither
    /// duplicates nor frees what it refers to.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct AtlString
    {
    }

    /// <summary>
    /// Each Ptr, PtrBase and Access type, from BaseFilter down to TimelineTrack, is a separate
    /// 4-byte type. Nothing in these declarations relates them, so moving from one to another takes
    /// a pointer cast and a shared reading of the same 4 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct BaseFilterPtr
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct BaseFilterPtrBase
    {
    }

    /// <summary>
    /// These 4 bytes are enough for the single HRESULT that an ATL CAtlException carries.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct CAtlException
    {
    }

    /// <summary>
    /// Size 1 is the smallest size C++ gives a class with no data members, so a value of this type
    /// holds no state, and only its existence or its address can matter.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 1), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct CAtlReleaseManagedClassFactories
    {
    }

    /// <summary>
    /// These 4 bytes hold only the BSTR pointer. The characters live elsewhere, so a bitwise copy
    /// of the block shares one string between the copies, and neither copy frees it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct CComBSTR
    {
    }

    /// <summary>
    /// 24 bytes is the size of a Win32 CRITICAL_SECTION on 32-bit Windows. The native lock is tied
    /// to its address, so a block in use must not be copied or moved.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 24), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct CComCriticalSection
    {
    }

    /// <summary>
    /// 16 bytes is the size of a VARIANT on 32-bit Windows: a 2-byte type tag, reserved words and
    /// an 8-byte value. A bitwise copy shares any BSTR or interface pointer inside without adding a
    /// reference.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 16), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct CComVariant
    {
    }

    /// <summary>
    /// The 8 bytes hold one 64-bit count of 100-nanosecond ticks, the unit ATL's CFileTimeSpan uses
    /// for a span.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct CFileTimeSpan
    {
    }

    /// <summary>
    /// The 4 bytes hold one Win32 HANDLE on a 32-bit build. The native class closes that handle
    /// when it is destroyed, which a C# copy of this struct never does.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct CHandle
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct CRegKey
    {
    }

    /// <summary>
    /// These 16 bytes are the four 32-bit fields of ATL's string header: string manager, length,
    /// allocated length and reference count. A CString's characters follow directly after this
    /// header in memory.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 16), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct CStringData
    {
    }

    /// <summary>
    /// The 8 bytes hold one 64-bit time value in seconds, the __time64_t that ATL's CTime keeps.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct CTime
    {
    }

    /// <summary>
    /// The 8 bytes hold one 64-bit span in seconds. This is the same unit as CTime, so the
    /// difference of two CTime values fits here.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 8), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct CTimeSpan
    {
    }

    /// <summary>
    /// ComPointerA to ComPointerG and the two Access types among them are 4 bytes each, the size of
    /// one 32-bit pointer. Nothing in their declarations says which interface each one refers to.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct ComPointerA
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct ComPointerAAccess
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct ComPointerB
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct ComPointerBAccess
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct ComPointerC
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct ComPointerD
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct ComPointerE
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct ComPointerF
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct ComPointerG
    {
    }

    /// <summary>
    /// The EnumFilters group repeats the same pattern as the others: the Ptr, the PtrBase and the
    /// Access type each have one 4-byte slot and no declared link to one another.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct EnumFiltersAccess
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct EnumFiltersPtr
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct EnumFiltersPtrBase
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct FileSinkFilter2Access
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct FileSinkFilter2Ptr
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct FileSinkFilter2PtrBase
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct FileSinkFilterAccess
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct FileSinkFilterPtr
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct FileSinkFilterPtrBase
    {
    }

    /// <summary>
    /// The Interface group (InterfaceAccess, InterfacePtr, InterfacePtrBase) has the same
    /// three-part shape as the named interface groups around it, with the same 4-byte size for each
    /// type.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct InterfaceAccess
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct InterfacePtr
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct InterfacePtrBase
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct MediaControlAccess
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct MediaControlPtr
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct MediaControlPtrBase
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct MediaEventExAccess
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct MediaEventExPtr
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct MediaEventExPtrBase
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct MediaFilterAccess
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct MediaFilterPtr
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct MediaFilterPtrBase
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct ObjectWithSiteAccess
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct ObjectWithSitePtr
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct ObjectWithSitePtrBase
    {
    }

    /// <summary>
    /// PinPtr and SimpleString stand alone, with no PtrBase or Access partner in this file. Each is
    /// 4 bytes like the pointer groups around it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct PinPtr
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct SimpleString
    {
    }

    /// <summary>
    /// The Timeline types come in the same triples for Comp, Group, Obj, Src and Track, and all
    /// fifteen of them are 4 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct TimelineCompAccess
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct TimelineCompPtr
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct TimelineCompPtrBase
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct TimelineGroupAccess
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct TimelineGroupPtr
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct TimelineGroupPtrBase
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct TimelineObjAccess
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct TimelineObjPtr
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct TimelineObjPtrBase
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct TimelineSrcAccess
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct TimelineSrcPtr
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct TimelineSrcPtrBase
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct TimelineTrackAccess
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct TimelineTrackPtr
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 4), NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
    internal struct TimelineTrackPtrBase
    {
    }
}
