/*
 * Finds the frame times of an input file in one of two ways. WMV input goes through a frame
 * counter; MPEG input goes through a DirectShow graph whose Sample Grabber calls back into a
 * hand-built COM object, which appends each video frame's time to a frame table. A caller starts
 * with StartWmvParse or StartMpegParse, polls CheckFrameParse until it returns 0 or a failing
 * HRESULT, turns frame ranges into milliseconds with FramesToMs, and ends with StopFrameParse. The
 * MPEG object keeps its state at fixed byte offsets in its 64-byte block: OpenMpegGraph fills
 * them, the grabber callback updates them, and PollMpegGraph and GetMpegProgress read them.
 */
using DllWmv2Avi;

// CCustomMPEGraph, 64 bytes: the frame counter of an MPEG file, a DirectShow graph source -> Sample Grabber
// -> Null Renderer whose grabber callback is this object.
// +0 ISampleGrabberCB vtable, +4 IGraphBuilder*, +8 IMediaControl*, +12 IMediaEventEx*, +16 has video,
// +17 has audio, +20 status (1 running, 0 done, an HRESULT on failure), +24 FramesInfo*, +28 references,
// +32 duration, +40 time of the last frame, +48 IMediaSeeking*.
internal unsafe partial class Module1
{
    /// <summary>
    /// This is the address of the single vtable shared by every CCustomMPEGraph, held as a 32-bit
    /// int like the other native pointers here. It stays 0 until the first ConstructMpegGraph
    /// builds it.
    /// </summary>
    private static int s_pMpegGraphVtbl;

    /// <summary>
    /// Walks the filter's pins and hands back the iNum-th one, counting from 0, whose direction
    /// matches; the reference taken from the enumerator passes to the caller. Because of
    /// &amp;&amp;, the post-decrement runs only for matching pins. With iNum 1, the first matching
    /// pin leaves iNum at 0 and is released, and the second one is returned.
    /// </summary>
    internal static int GetPin(IBaseFilter* pFilter, _PinDirection dirrequired, int iNum, IPin** ppPin)
    {
        *(int*)ppPin = 0;
        int pins = 0;
        int hr = pFilter->EnumPins((IEnumPins**)&pins);
        if (hr < 0)
        {
            return hr;
        }
        int pin = 0;
        // Next returns 0 only when it fetched a pin. Any other code, including the 1 that marks
        // the end, stops the loop.
        while (((IEnumPins*)pins)->Next(1u, (IPin**)&pin, null) == 0)
        {
            _PinDirection dir;
            ((IPin*)pin)->QueryDirection(&dir);
            if (dir == dirrequired && iNum-- == 0)
            {
                *(int*)ppPin = pin;
                ReleaseInterface(&pins);
                return 0;
            }
            ReleaseInterface(&pin);
        }
        ReleaseInterface(&pins);
        // No pin of that direction exists at that index, so the call gives a failing HRESULT with
        // *ppPin still 0.
        return -2147467259;
    }

    /// <summary>
    /// Gives the first filter the graph enumerates, with the reference from Next passing to the
    /// caller. An empty graph gives a failing HRESULT and a null *ppFilter.
    /// </summary>
    internal static int GetFilterFromGraph(IGraphBuilder* pGraph, IBaseFilter** ppFilter)
    {
        *(int*)ppFilter = 0;
        int filters = 0;
        int hr = pGraph->EnumFilters((IEnumFilters**)&filters);
        if (hr < 0)
        {
            return hr;
        }
        hr = ((IEnumFilters*)filters)->Next(1u, ppFilter, null) == 0 ? 0 : -2147467259;
        ReleaseInterface(&filters);
        return hr;
    }

    // The index among the filter's output pins of the first pin whose id is strId, or -1.
    internal static int FindOutputPin(IBaseFilter* pFilter, string strId)
    {
        int pin = 0;
        // i climbs until GetOutputPin fails, so the result is a position among output pins, and
        // the same i can be passed on to ConnectFilters.
        for (int i = 0; GetOutputPin(pFilter, i, (IPin**)&pin) >= 0; i++)
        {
            char* id = null;
            ((IPin*)pin)->QueryId(&id);
            bool found = new string(id) == strId;
            // The id string is freed and the pin released before returning, so a found index
            // leaves no reference held.
            CoTaskMemFree(id);
            ReleaseInterface(&pin);
            if (found)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Connects output pin nOut of pOut to input pin nIn of pIn and returns the first failing
    /// HRESULT. Both pin slots are released on every path, so a pin fetched before a later step
    /// fails is not kept.
    /// </summary>
    internal static int ConnectFilters(IGraphBuilder* pGraph, IBaseFilter* pOut, int nOut, IBaseFilter* pIn, int nIn)
    {
        int pinOut = 0;
        int pinIn = 0;
        int hr = GetOutputPin(pOut, nOut, (IPin**)&pinOut);
        if (hr >= 0 && (hr = GetInputPin(pIn, nIn, (IPin**)&pinIn)) >= 0)
        {
            hr = pGraph->Connect((IPin*)pinOut, (IPin*)pinIn);
        }
        ReleaseInterface(&pinOut);
        ReleaseInterface(&pinIn);
        return hr;
    }

    // A filter made with CoCreateInstance and added to the graph; null on failure, with *phr set.
    internal static IBaseFilter* AddFilterToGraph(IGraphBuilder* pGraph, _GUID clsid, string strName, int* phr)
    {
        int filter = 0;
        _GUID iid = IID_IBaseFilter;
        *phr = CoCreateInstance(&clsid, null, 1u, &iid, (void**)&filter);
        if (*phr >= 0)
        {
            fixed (char* name = strName)
            {
                *phr = pGraph->AddFilter((IBaseFilter*)filter, name);
            }
            ((IUnknown*)filter)->Release();
        }
        // The local reference is dropped after AddFilter, so the returned pointer lives only
        // through the graph's reference. Callers must not release it, and it stays valid while the
        // graph holds the filter. If AddFilter failed, that Release was the last one and null
        // comes back.
        return *phr >= 0 ? (IBaseFilter*)filter : null;
    }

    /// <summary>
    /// Fills in a 64-byte block the caller has already allocated: the shared vtable, the frame
    /// table it will append to (not owned), and a reference count of 1. The vtable's slot order
    /// must stay QueryInterface, AddRef, Release, SampleCB, BufferCB, because the Sample Grabber
    /// calls through those positions of ISampleGrabberCB.
    /// </summary>
    internal static CCustomMPEGraph* ConstructMpegGraph(CCustomMPEGraph* thisPtr, FramesInfo* pFrames)
    {
        if (s_pMpegGraphVtbl == 0)
        {
            s_pMpegGraphVtbl = MakeVtable(
                (nint)(delegate*<CCustomMPEGraph*, _GUID*, void**, int>)&QueryMpegGraphInterface,
                (nint)(delegate*<CCustomMPEGraph*, uint>)&AddMpegGraphRef,
                (nint)(delegate*<CCustomMPEGraph*, uint>)&ReleaseMpegGraphRef,
                (nint)(delegate*<CCustomMPEGraph*, double, IMediaSample*, int>)&OnMpegFrameSample,
                (nint)(delegate*<CCustomMPEGraph*, double, byte*, int, int>)&OnMpegFrameBuffer);
        }
        *(int*)thisPtr = s_pMpegGraphVtbl;
        *(int*)((byte*)thisPtr + 24) = (int)pFrames;
        *(int*)((byte*)thisPtr + 28) = 1;
        return thisPtr;
    }

    /// <summary>
    /// Answers ISampleGrabberCB and IUnknown with the same pointer and adds a reference. Any other
    /// interface gets a failing HRESULT and a null *ppv.
    /// </summary>
    internal static int QueryMpegGraphInterface(CCustomMPEGraph* thisPtr, _GUID* riid, void** ppv)
    {
        _GUID cb = IID_ISampleGrabberCB;
        _GUID unk = IID_IUnknown;
        if (IsEqualGUID(riid, &cb) == 0 && IsEqualGUID(riid, &unk) == 0)
        {
            *(int*)ppv = 0;
            return -2147467262;
        }
        *(int*)ppv = (int)thisPtr;
        AddMpegGraphRef(thisPtr);
        return 0;
    }

    internal static uint AddMpegGraphRef(CCustomMPEGraph* thisPtr)
    {
        return (uint)InterlockedIncrement((int*)((byte*)thisPtr + 28));
    }

    /// <summary>
    /// Only counts down: reaching 0 frees nothing, because the block is torn down by
    /// DestructMpegGraph and delete in StopFrameParse.
    /// </summary>
    internal static uint ReleaseMpegGraphRef(CCustomMPEGraph* thisPtr)
    {
        return (uint)InterlockedDecrement((int*)((byte*)thisPtr + 28));
    }

    // ISampleGrabberCB::SampleCB: one video frame at SampleTime seconds.
    internal static int OnMpegFrameSample(CCustomMPEGraph* thisPtr, double SampleTime, IMediaSample* pSample)
    {
        // Converts seconds to 100-ns units, rounded; a frame at 0.04 s gives 400000. The same
        // value stored at +40 drives GetMpegProgress.
        long time = (long)System.Math.Round(SampleTime * 10000000.0);
        AddFrameTime((FramesInfo*)*(int*)((byte*)thisPtr + 24), time, 0L);
        *(long*)((byte*)thisPtr + 40) = time;
        return 0;
    }

    /// <summary>
    /// This method is not selected, because OpenMpegGraph registers the callback with mode 0, which
    /// makes the grabber call SampleCB instead.
    /// </summary>
    internal static int OnMpegFrameBuffer(CCustomMPEGraph* thisPtr, double SampleTime, byte* pBuffer, int BufferLen)
    {
        return 0;
    }

    // Builds source -> Sample Grabber -> Null Renderer on the file's video and runs it.
    internal static int OpenMpegGraph(CCustomMPEGraph* thisPtr, char* wszInput)
    {
        byte* p = (byte*)thisPtr;
        _GUID clsid = CLSID_FilterGraph;
        _GUID iid = IID_IGraphBuilder;
        // The graph pointer goes straight into +4, so DestructMpegGraph can release it even when a
        // later step fails.
        int hr = CoCreateInstance(&clsid, null, 1u, &iid, (void**)(p + 4));
        IGraphBuilder* graph = (IGraphBuilder*)*(int*)(p + 4);
        int source = 0;
        if (hr >= 0)
        {
            fixed (char* name = "Source")
            {
                hr = graph->AddSourceFilter(wszInput, name, (IBaseFilter**)&source);
            }
        }
        if (hr >= 0)
        {
            // Pins are matched by their id, so a source whose video output pin does not have
            // exactly the id Video counts as having no video.
            int video = FindOutputPin((IBaseFilter*)source, "Video");
            *(p + 16) = (byte)(video >= 0 ? 1 : 0);
            *(p + 17) = (byte)(FindOutputPin((IBaseFilter*)source, "Audio") >= 0 ? 1 : 0);
            IBaseFilter* grabber = AddFilterToGraph(graph, CLSID_SampleGrabber, "Sample Grabber", &hr);
            IBaseFilter* renderer = hr >= 0 ? AddFilterToGraph(graph, CLSID_NullRenderer, "Null Renderer", &hr) : null;
            int sampleGrabber = 0;
            // This check runs only after both filters are added, so a file without video still
            // leaves them in the graph, and they are released along with it.
            if (hr >= 0 && video < 0)
            {
                hr = -2147220890; // VFW_E_NOT_FOUND
            }
            // SetCallback receives thisPtr as an ISampleGrabberCB, which works because the block's
            // first int is the vtable built in ConstructMpegGraph.
            if (hr >= 0 && (hr = QueryInterfaceSlot(grabber, IID_ISampleGrabber, &sampleGrabber)) >= 0)
            {
                ((ISampleGrabber*)sampleGrabber)->SetCallback((ISampleGrabberCB*)thisPtr, 0);
                ReleaseInterface(&sampleGrabber);
                // The source's video pin, at the index FindOutputPin found, feeds the grabber's
                // only input.
                hr = ConnectFilters(graph, (IBaseFilter*)source, video, grabber, 0);
            }
            // Each interface is stored in its slot as the chain proceeds, so a failure partway
            // leaves the slots already filled for DestructMpegGraph to release.
            if (hr >= 0 && (hr = ConnectFilters(graph, grabber, 0, renderer, 0)) >= 0
                && (hr = QueryInterfaceSlot(graph, IID_IMediaControl, p + 8)) >= 0
                && (hr = QueryInterfaceSlot(graph, IID_IMediaEventEx, p + 12)) >= 0
                && (hr = QueryInterfaceSlot(graph, IID_IMediaSeeking, p + 48)) >= 0)
            {
                ((IMediaSeeking*)*(int*)(p + 48))->GetDuration((long*)(p + 32));
                *(int*)(p + 20) = 1;
                // Status is set to 1 just before this call, so a graph that starts reads as
                // running. A positive return from Run keeps that status, while a negative one
                // replaces it below.
                hr = ((IMediaControl*)*(int*)(p + 8))->Run();
            }
        }
        // Only this function's own reference from AddSourceFilter is dropped here; the graph still
        // holds the source filter.
        ReleaseInterface(&source);
        if (hr < 0)
        {
            *(int*)(p + 20) = hr;
        }
        return hr;
    }

    // Drains the graph's events into the status at +20.
    internal static void PollMpegGraph(CCustomMPEGraph* thisPtr)
    {
        *(int*)((byte*)thisPtr + 20) = DrainGraphEvents((IMediaEventEx*)*(int*)((byte*)thisPtr + 12), *(int*)((byte*)thisPtr + 20));
    }

    /// <summary>
    /// Returns the percent of the duration reached by the last frame time; a duration of 100000000
    /// and a last frame at 25000000 give 25. Multiplying before dividing keeps the integer division
    /// from truncating to 0. A duration of 0, as when GetDuration never ran, gives 0.
    /// </summary>
    internal static int GetMpegProgress(CCustomMPEGraph* thisPtr)
    {
        long duration = *(long*)((byte*)thisPtr + 32);
        return duration > 0 ? (int)(*(long*)((byte*)thisPtr + 40) * 100L / duration) : 0;
    }

    /// <summary>
    /// Stops the graph first so streaming, and with it the SampleCB calls into this block, ends. It
    /// then releases the sub-interfaces before the graph itself at +4.
    /// </summary>
    internal static void DestructMpegGraph(CCustomMPEGraph* thisPtr)
    {
        byte* p = (byte*)thisPtr;
        if (*(int*)(p + 8) != 0)
        {
            ((IMediaControl*)*(int*)(p + 8))->Stop();
        }
        ReleaseInterface(p + 48);
        ReleaseInterface(p + 12);
        ReleaseInterface(p + 8);
        ReleaseInterface(p + 4);
    }

    // The parse that builds a frame table, shared by the mediators: WMV through the frame counter,
    // MPEG through the sample grabber graph.
    internal static WmvFrameCounterWrapper* StartWmvParse(char* wszInput, int* phr)
    {
        // The wrapper is returned even when opening fails, with the error only in *phr, so the
        // caller still has to call StopFrameParse on it.
        WmvFrameCounterWrapper* counter = CreateFrameCounterWrapper((WmvFrameCounterWrapper*)@new(4u));
        *phr = OpenWmvInputFile(counter, wszInput, 0L);
        return counter;
    }

    internal static CCustomMPEGraph* StartMpegParse(char* wszInput, FramesInfo* pFrames, int* phr)
    {
        ClearFrames(pFrames);
        // The frame table is cleared first because the callback only appends to it. The graph is
        // returned whatever OpenMpegGraph gives, with any failure also kept in its status at +20.
        CCustomMPEGraph* graph = ConstructMpegGraph((CCustomMPEGraph*)@new(64u), pFrames);
        *phr = OpenMpegGraph(graph, wszInput);
        return graph;
    }

    // 1 while the parse runs, 0 when the frame table is built, a failing HRESULT; *progress in percent.
    internal static int CheckFrameParse(FramesInfo* pFrames, WmvFrameCounterWrapper* pCounter, CCustomMPEGraph* pGraph, int* progress)
    {
        if (pGraph != null)
        {
            PollMpegGraph(pGraph);
            *progress = GetMpegProgress(pGraph);
            int status = GetMpegStatus(pGraph);
            if (status == 0)
            {
                FinishFrames(pFrames, *(long*)((byte*)pGraph + 32));
            }
            return status;
        }
        // The wrapper's first int is the frame counter it wraps.
        WmvFrameCounter* counter = (WmvFrameCounter*)*(int*)pCounter;
        *progress = GetFrameProgressPercent(counter);
        int hr = GetFrameCounterResult(counter);
        // An error takes priority over progress: a negative result is returned even when the
        // counter also reports done.
        if (hr < 0 || !IsFrameCounterDone(counter))
        {
            return hr < 0 ? hr : 1;
        }
        // Rebuilds the table from the counter's samples, starting empty. Each entry holds a 64-bit
        // time followed by a 32-bit value, and both go to AddFrameTime unchanged.
        ClearFrames(pFrames);
        std.SampleInfoList* samples = GetFrameCounterSamples(pCounter);
        for (uint i = 0; i < SampleInfoListSize(samples); i++)
        {
            long* sample = (long*)SampleInfoAt(samples, i);
            AddFrameTime(pFrames, sample[0], *(uint*)(sample + 1));
        }
        FinishFrames(pFrames, GetFrameCounterDuration(counter));
        return 0;
    }

    // Appends to pMs each fragment of pFrames with its frame numbers turned into ms through the frame table.
    internal static void FramesToMs(FramesInfo* pFramesInfo, std.TrimFragmentList* pFrames, std.TrimFragmentListDouble* pMs)
    {
        // Each fragment is two 64-bit frame numbers, start and end, and becomes a 16-byte pair of
        // doubles. The new element is written as soon as VectorPushBack returns it, before another
        // push can move the storage.
        for (uint i = 0; i < GetVectorCount(pFrames); i++)
        {
            long* frag = (long*)TrimFragmentAt(pFrames, i);
            double* ms = (double*)VectorPushBack(pMs, 16u);
            ms[0] = FrameToMs(pFramesInfo, frag[0]);
            ms[1] = FrameToMs(pFramesInfo, frag[1]);
        }
    }

    /// <summary>
    /// Either argument may be null, so one call tears down whichever parse was started. Each object
    /// is closed or destructed before its memory is freed.
    /// </summary>
    internal static void StopFrameParse(WmvFrameCounterWrapper* pCounter, CCustomMPEGraph* pGraph)
    {
        if (pCounter != null)
        {
            CloseFrameCounterWrapper(pCounter);
            DisposeFrameCounterWrapper(pCounter);
            delete(pCounter);
        }
        if (pGraph != null)
        {
            DestructMpegGraph(pGraph);
            delete(pGraph);
        }
    }
}
