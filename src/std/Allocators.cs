using System.Runtime.CompilerServices;
using Microsoft.VisualC;

namespace std
{
    [DebugInfoInPDB, MiscellaneousBits(64), NativeCppClass]
internal struct BitVector
    {
        [SpecialName]
        public unsafe static void AssignFrom(BitVector* destination, BitVector* source)
        {
        }
    }

    [NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
internal struct DebugInfo
    {
        [SpecialName]
        public unsafe static void AssignFrom(DebugInfo* destination, DebugInfo* source)
        {
            Module1.CopyDebugInfo(destination, source);
        }
    }

    [DebugInfoInPDB, MiscellaneousBits(64), NativeCppClass]
internal struct DataTable
    {
        [SpecialName]
        public unsafe static void AssignFrom(DataTable* destination, DataTable* source)
        {
            Module1.CopyDataTable(destination, source);
        }
    }

    [NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
internal struct FileFrame
    {
        [SpecialName]
        public unsafe static void AssignFrom(FileFrame* destination, FileFrame* source)
        {
        }
    }

    [MiscellaneousBits(64), DebugInfoInPDB, NativeCppClass]
internal struct HashHolder
    {
        [SpecialName]
        public unsafe static void AssignFrom(HashHolder* destination, HashHolder* source)
        {
        }
    }

    [MiscellaneousBits(64), NativeCppClass, DebugInfoInPDB]
internal struct IndexBuffer
    {
        [SpecialName]
        public unsafe static void AssignFrom(IndexBuffer* destination, IndexBuffer* source)
        {
        }
    }

    [NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB]
internal struct InputQueue
    {
        [SpecialName]
        public unsafe static void AssignFrom(InputQueue* destination, InputQueue* source)
        {
        }
    }

    [DebugInfoInPDB, MiscellaneousBits(64), NativeCppClass]
internal struct IteratorBase
    {
        [SpecialName]
        public unsafe static void AssignFrom(IteratorBase* destination, IteratorBase* source)
        {
        }
    }
}
