// Stand-in for the MSVC heap (operator new/delete, new[]/delete[], malloc) on a 64-bit runtime: one
// block mapped below 2 GiB through libc mmap, so that every address the code keeps in a 4-byte int holds.
// Blocks come in power-of-two sizes with an 8-byte header; freed ones go on a list of their size.
using System;
using System.Runtime.InteropServices;

internal unsafe partial class Module1
{
    private const long ArenaSize = 1L << 30;
    private static readonly object s_arenaLock = new object();
    private static byte* s_arenaBase;
    private static long s_arenaUsed;
    private static readonly nint[] s_freeLists = new nint[32];

    [DllImport("libc", EntryPoint = "mmap", SetLastError = true)]
    private static extern void* libc_mmap(void* addr, nuint length, int prot, int flags, int fd, nint offset);

    private static byte* MapArena()
    {
        // PROT_READ|PROT_WRITE, MAP_PRIVATE|MAP_ANONYMOUS|MAP_NORESERVE|MAP_FIXED_NOREPLACE
        for (long addr = 0x10000000L; addr + ArenaSize <= 0x80000000L; addr += 0x8000000L)
        {
            byte* p = (byte*)libc_mmap((void*)addr, (nuint)ArenaSize, 3, 0x2 | 0x20 | 0x4000 | 0x100000, -1, 0);
            if (p == (byte*)addr)
            {
                return p;
            }
        }
        throw new OutOfMemoryException("no room for the low arena below 2 GiB");
    }

    private static void* ArenaAlloc(uint size)
    {
        int cls = 4;
        while ((1L << cls) < (long)size + 8)
        {
            cls++;
        }
        lock (s_arenaLock)
        {
            if (s_arenaBase == null)
            {
                s_arenaBase = MapArena();
            }
            byte* block = (byte*)s_freeLists[cls];
            if (block != null)
            {
                s_freeLists[cls] = *(nint*)(block + 8);
            }
            else
            {
                if (s_arenaUsed + (1L << cls) > ArenaSize)
                {
                    throw new OutOfMemoryException();
                }
                block = s_arenaBase + s_arenaUsed;
                s_arenaUsed += 1L << cls;
            }
            *(int*)block = cls;
            new Span<byte>(block + 8, (int)size).Clear();
            return block + 8;
        }
    }

    private static void ArenaFree(void* p)
    {
        if (p == null)
        {
            return;
        }
        byte* block = (byte*)p - 8;
        lock (s_arenaLock)
        {
            int cls = *(int*)block;
            *(nint*)(block + 8) = s_freeLists[cls];
            s_freeLists[cls] = (nint)block;
        }
    }

    public static partial void* @new(uint param1) => ArenaAlloc(param1);

    public static partial void delete(void* param1) => ArenaFree(param1);

    public static partial void DeleteArray(void* param1) => ArenaFree(param1);

    public static partial void* AllocateRawMemory(uint param1) => ArenaAlloc(param1);
}
