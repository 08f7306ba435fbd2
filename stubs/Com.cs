// Stand-in for COM (ole32): CoInitialize, CoCreateInstance, CoTaskMemFree, and the object table behind
// every COM object the stand-ins hand out. An object is an arena block whose first int is its handle here.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

internal abstract unsafe class ComObject
{
    private static readonly List<ComObject> s_objects = new List<ComObject> { null };
    private int m_refs = 1;
    public readonly void* Block;

    protected ComObject()
    {
        Block = Module1.@new(8u);
        lock (s_objects)
        {
            *(int*)Block = s_objects.Count;
            s_objects.Add(this);
        }
    }

    public static T Of<T>(void* p) where T : ComObject
    {
        lock (s_objects)
        {
            return (T)s_objects[*(int*)p];
        }
    }

    public static T Of<T, I>(ref I self) where T : ComObject where I : unmanaged => Of<T>(Unsafe.AsPointer(ref self));

    // The interfaces this object answers QueryInterface for.
    protected abstract bool Has(_GUID* riid);

    public int QueryInterface(_GUID* riid, void** ppv)
    {
        if (!Has(riid) && !Is(riid, Module1.IID_IUnknown))
        {
            *(int*)ppv = 0;
            return unchecked((int)0x80004002);
        }
        AddRef();
        *(int*)ppv = (int)Block;
        return 0;
    }

    public uint AddRef() => (uint)System.Threading.Interlocked.Increment(ref m_refs);

    public uint Release()
    {
        int n = System.Threading.Interlocked.Decrement(ref m_refs);
        if (n == 0)
        {
            Final();
            lock (s_objects)
            {
                s_objects[*(int*)Block] = null;
            }
            Module1.delete(Block);
        }
        return (uint)n;
    }

    // Method n of the vtable behind an interface pointer that the library hands in (a callback).
    protected static nint Slot(void* itf, int n) => ((nint*)(nint)(*(int*)itf))[n];

    protected static bool Is(_GUID* riid, _GUID iid) => Module1.IsEqualGUID(riid, &iid) != 0;

    protected virtual void Final()
    {
    }
}

internal unsafe struct IUnknown
{
    public int QueryInterface(_GUID* riid, void** ppv) => ComObject.Of<ComObject, IUnknown>(ref this).QueryInterface(riid, ppv);

    public uint AddRef() => ComObject.Of<ComObject, IUnknown>(ref this).AddRef();

    public uint Release() => ComObject.Of<ComObject, IUnknown>(ref this).Release();
}

internal unsafe partial class Module1
{
    /// <summary>
    /// This stub initializes nothing and always returns 0. The real CoInitialize sets up COM on the
    /// calling thread and returns S_FALSE when that thread was already initialized.
    /// </summary>
    public static partial int CoInitialize(void* _Reserved) => 0;

    public static partial void CoUninitialize()
    {
    }

    public static partial void CoTaskMemFree(void* param1) => delete(param1);

    // The classes the stand-ins serve, by CLSID.
    private static ComObject CreateStandIn(_GUID* clsid)
    {
        (_GUID clsid, Func<ComObject> create)[] classes =
        {
            (CLSID_FilterGraph, () => new FilterGraph()),
            (CLSID_SampleGrabber, () => new Filter("grabber")),
            (CLSID_NullRenderer, () => new Filter("null")),
            (CLSID_DVVideoEnc, () => new Filter("dvenc")),
            (CLSID_DVMux, () => new Filter("dvmux")),
            (CLSID_AviDest, () => new Filter("avimux")),
            (CLSID_FileWriter, () => new Filter("writer")),
            (CLSID_AMTimeline, () => new Timeline()),
            (CLSID_RenderEngine, () => new RenderEngine()),
        };
        foreach ((_GUID c, Func<ComObject> create) in classes)
        {
            _GUID id = c;
            if (IsEqualGUID(clsid, &id) != 0)
            {
                return create();
            }
        }
        return null;
    }

    /// <summary>
    /// This stub ignores the outer unknown and the context argument and serves only the CLSIDs
    /// listed above. The real CoCreateInstance looks the class up in the registry.
    /// </summary>
    public static partial int CoCreateInstance(_GUID* param1, IUnknown* param2, uint param3, _GUID* param4, void** param5)
    {
        *(int*)param5 = 0;
        ComObject obj = CreateStandIn(param1);
        if (obj == null)
        {
            return unchecked((int)0x80040154); // REGDB_E_CLASSNOTREG
        }
        int hr = obj.QueryInterface(param4, param5);
        obj.Release();
        return hr;
    }
}
