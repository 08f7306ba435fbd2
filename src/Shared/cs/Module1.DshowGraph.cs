/*
 * Builds, runs, polls and tears down DirectShow graphs that write DV AVI files. Each graph is a
 * raw memory block laid out at the offsets listed below, with every COM pointer held in a 4-byte
 * int slot. Constructing a trimmer creates its notification window, plus a callback vtable for
 * MPEG. Starting it builds a source part, joins that to the shared DV output chain through
 * BuildDvOutput and runs it with RunDshowGraph. It is then polled through HandleGraphEvents,
 * UpdateGraphPosition and GetGraphStatus, and torn down through StopDshowGraph. The status word at
 * +8 carries each result between these steps.
 */
using System;

// DshowGraph, 2036 bytes, the base of the graphs that write a file: +0 the vtable of the derived class's
// callback interface, +4 its hidden window, +8 status (1 running, 0 done, an HRESULT on failure),
// +12 IMediaControl*, +16 position, +24 HRESULT, +28 error text (1000 characters), +2028 IMediaEventEx*,
// +2032 IGraphBuilder*. Every derived graph keeps its IMediaSeeking* at +2044.
// TrimmerWMV: +2036 IAMTimeline*, +2040 IRenderEngine*. TrimmerMPEG: +2036 references.
internal unsafe partial class Module1
{
    /// <summary>
    /// The MPEG callback vtable is built on first use and shared by every TrimmerMPEG; 0 means it
    /// is not built yet.
    /// </summary>
    private static int s_pTrimmerMpegVtbl;

    /// <summary>
    /// Registers className with the owner's address as the instance handle and creates a zero-size
    /// window of that class, which receives the graph's event notifications.
    /// </summary>
    internal static HWND__* CreateGraphWindow(void* owner, delegate*<HWND__*, uint, uint, int, int> wndProc, string className)
    {
        fixed (char* name = className)
        {
            tagWNDCLASSW wc = default;
            wc.lpfnWndProc = wndProc;
            wc.hInstance = (HINSTANCE__*)owner;
            wc.lpszClassName = name;
            RegisterClassW(&wc);
            return CreateWindowExW(0u, name, name, 0u, 0, 0, 0, 0, null, null, (HINSTANCE__*)owner, null);
        }
    }

    /// <summary>
    /// The text goes with hr to CheckGraphHResult; callers treat a false result as failure and stop
    /// building.
    /// </summary>
    internal static bool SetGraphErrorText(DshowGraph* thisPtr, int hr, string strError)
    {
        fixed (char* text = strError)
        {
            return CheckGraphHResult(thisPtr, hr, text);
        }
    }

    // video (and audio) -> DV Video Encoder -> [DV Mux, type 1] -> AVI Mux -> File Writer on wszOutput.
    internal static bool BuildDvOutput(DshowGraph* thisPtr, IPin* pVideo, IPin* pAudio, int dvType, char* wszOutput)
    {
        IGraphBuilder* graph = GetGraphBuilder(thisPtr);
        int hr;
        IBaseFilter* encoder = AddFilterToGraph(graph, CLSID_DVVideoEnc, "DV Video Encoder", &hr);
        // Each step runs only while hr succeeds; DV Mux is added only for dvType 1, so with any
        // other type the encoder feeds the AVI Mux directly.
        IBaseFilter* mux = hr >= 0 && dvType == 1 ? AddFilterToGraph(graph, CLSID_DVMux, "DV Mux", &hr) : null;
        IBaseFilter* avi = hr >= 0 ? AddFilterToGraph(graph, CLSID_AviDest, "AVI Mux", &hr) : null;
        IBaseFilter* writer = hr >= 0 ? AddFilterToGraph(graph, CLSID_FileWriter, "File Writer", &hr) : null;
        if (!SetGraphErrorText(thisPtr, hr, "Cannot create the DV output filters"))
        {
            return false;
        }
        int sink = 0;
        // The sink interface is released whether or not setting the file and mode succeeded.
        if ((hr = QueryInterfaceSlot(writer, IID_IFileSinkFilter2, &sink)) >= 0 && (hr = ((IFileSinkFilter2*)sink)->SetFileName(wszOutput, null)) >= 0)
        {
            hr = ((IFileSinkFilter2*)sink)->SetMode(1u);
        }
        ReleaseInterface(&sink);
        if (!SetGraphErrorText(thisPtr, hr, "Cannot set the output file"))
        {
            return false;
        }
        int pin = 0;
        if ((hr = GetInputPin(encoder, 0, (IPin**)&pin)) >= 0)
        {
            hr = graph->Connect(pVideo, (IPin*)pin);
        }
        ReleaseInterface(&pin);
        if (hr >= 0)
        {
            // The encoder output goes to pin 0 of DV Mux when it is present, otherwise to pin 0 of
            // AVI Mux.
            hr = ConnectFilters(graph, encoder, 0, mux != null ? mux : avi, 0);
        }
        // Audio, when given, goes to input pin 1 of the same filter; a missing pin fails the whole
        // build.
        if (hr >= 0 && pAudio != null && (hr = GetInputPin(mux != null ? mux : avi, 1, (IPin**)&pin)) >= 0)
        {
            hr = graph->Connect(pAudio, (IPin*)pin);
            ReleaseInterface(&pin);
        }
        if (hr >= 0 && mux != null)
        {
            hr = ConnectFilters(graph, mux, 0, avi, 0);
        }
        if (hr >= 0)
        {
            hr = ConnectFilters(graph, avi, 0, writer, 0);
        }
        return SetGraphErrorText(thisPtr, hr, "Cannot connect the DV output filters");
    }

    // Runs the graph with no sync source, its events going to the window as message 0x8001.
    internal static bool RunDshowGraph(DshowGraph* thisPtr)
    {
        byte* p = (byte*)thisPtr;
        IGraphBuilder* graph = GetGraphBuilder(thisPtr);
        int filter = 0;
        // Clearing the sync source lets the graph run without a reference clock, so it writes as
        // fast as the filters allow; only the query's hr is checked.
        int hr = QueryInterfaceSlot(graph, IID_IMediaFilter, &filter);
        if (hr >= 0)
        {
            ((IMediaFilter*)filter)->SetSyncSource(null);
            ReleaseInterface(&filter);
        }
        // The seeking pointer is queried only if its slot is empty, since StartTrimmerMpeg fills
        // that slot itself.
        if (hr >= 0 && *(int*)(p + 2044) == 0)
        {
            hr = QueryInterfaceSlot(graph, IID_IMediaSeeking, p + 2044);
        }
        // thisPtr goes with each notification, and the control pointer is kept at +12 for
        // StopDshowGraph.
        if (hr >= 0 && (hr = QueryInterfaceSlot(graph, IID_IMediaEventEx, p + 2028)) >= 0
            && (hr = ((IMediaEventEx*)*(int*)(p + 2028))->SetNotifyWindow(*(int*)(p + 4), 0x8001, (int)thisPtr)) >= 0
            && (hr = QueryInterfaceSlot(graph, IID_IMediaControl, p + 12)) >= 0)
        {
            *(int*)(p + 8) = 1;
            // Status is 1 before the hooks and Run, so a poll during start-up sees a running
            // graph.
            BeforeGraphRun(thisPtr);
            hr = ((IMediaControl*)*(int*)(p + 12))->Run();
        }
        // A failed start leaves its HRESULT as the status, so the next poll reports the failure.
        if (hr < 0)
        {
            *(int*)(p + 8) = hr;
        }
        return SetGraphErrorText(thisPtr, hr, "Cannot run the graph");
    }

    // Drains a graph's events: EC_COMPLETE makes the status 0, EC_USERABORT and EC_ERRORABORT a failing HRESULT.
    internal static int DrainGraphEvents(IMediaEventEx* events, int status)
    {
        int code;
        int param1;
        int param2;
        // A timeout of 0 makes GetEvent return at once, so the loop empties the queue without
        // blocking; a null interface leaves status unchanged.
        while (events != null && events->GetEvent(&code, &param1, &param2, 0) >= 0)
        {
            events->FreeEventParams(code, param1, param2);
            // Later events override earlier ones: a complete followed by an abort ends as a
            // failure.
            if (code == 1)
            {
                status = 0;
            }
            else if (code == 2 || code == 3)
            {
                // An abort whose first parameter is not a failing HRESULT gets a fixed failing one
                // instead.
                status = param1 < 0 ? param1 : -2147467259;
            }
        }
        return status;
    }

    internal static void HandleGraphEvents(DshowGraph* thisPtr)
    {
        int status = DrainGraphEvents((IMediaEventEx*)*(int*)((byte*)thisPtr + 2028), *(int*)((byte*)thisPtr + 8));
        // Error text is set only when the status newly turns negative, so a failure stored by
        // RunDshowGraph keeps its own text.
        if (status < 0 && status != *(int*)((byte*)thisPtr + 8))
        {
            SetGraphErrorText(thisPtr, status, $"The graph stopped with an error (0x{status:X8})");
        }
        *(int*)((byte*)thisPtr + 8) = status;
    }

    internal static int GetGraphStatus(DshowGraph* thisPtr)
    {
        return *(int*)((byte*)thisPtr + 8);
    }

    // The graph's position into +16, and how far it is in percent.
    internal static int UpdateGraphPosition(DshowGraph* thisPtr)
    {
        IMediaSeeking* seeking = (IMediaSeeking*)*(int*)((byte*)thisPtr + 2044);
        long duration = 0;
        // A missing interface, a failed call or a zero duration gives 0 percent.
        if (seeking == null || seeking->GetCurrentPosition((long*)((byte*)thisPtr + 16)) < 0 || seeking->GetDuration(&duration) < 0 || duration <= 0)
        {
            return 0;
        }
        // A position of 30 s in a 120 s duration gives 25; the product is taken in long before
        // dividing.
        return (int)(GetGraphTimestamp(thisPtr) * 100L / duration);
    }

    internal static void StopDshowGraph(DshowGraph* thisPtr)
    {
        byte* p = (byte*)thisPtr;
        // Stop and AfterGraphStop run only if the graph got as far as its control interface.
        if (*(int*)(p + 12) != 0)
        {
            ((IMediaControl*)*(int*)(p + 12))->Stop();
            AfterGraphStop(thisPtr);
        }
        // Seeking, events, control and builder are released in that order, each through
        // ReleaseInterface on its slot.
        ReleaseInterface(p + 2044);
        ReleaseInterface(p + 2028);
        ReleaseInterface(p + 12);
        ReleaseInterface(p + 2032);
        // The window is destroyed and its slot cleared, so a second call skips it.
        if (*(int*)(p + 4) != 0)
        {
            DestroyWindow((HWND__*)*(int*)(p + 4));
            *(int*)(p + 4) = 0;
        }
    }

    /// <summary>
    /// Unlike the MPEG trimmer, no vtable is written; only the notification window is created.
    /// </summary>
    internal static TrimmerWMV* ConstructTrimmerWmv(TrimmerWMV* thisPtr)
    {
        *(int*)((byte*)thisPtr + 4) = (int)CreateGraphWindow(thisPtr, &TrimmerWmvWndProc, "TrimmerWMV");
        return thisPtr;
    }

    // A DES timeline of the fragments [first, first + count) placed back to back, a video and an audio group,
    // rendered into DV on wszOutput.
    internal static bool StartTrimmerWmv(TrimmerWMV* thisPtr, char* wszInput, std.TrimFragmentListDouble* pList, uint first, uint count, int dvType, char* wszOutput)
    {
        byte* p = (byte*)thisPtr;
        DshowGraph* graph = (DshowGraph*)thisPtr;
        _GUID clsid = CLSID_AMTimeline;
        _GUID iid = IID_IAMTimeline;
        // The timeline is created into +2036, so DestructTrimmerWmv releases it however far the
        // build gets.
        int hr = CoCreateInstance(&clsid, null, 1u, &iid, (void**)(p + 2036));
        IAMTimeline* timeline = (IAMTimeline*)*(int*)(p + 2036);
        // One BSTR of the input name serves every source clip and is freed after both groups.
        char* name = SysAllocString(wszInput);
        // Pass 0 builds the video group, set to 25 fps output, and pass 1 builds the audio group;
        // each group gets one track.
        for (int audio = 0; audio < 2 && hr >= 0; audio++)
        {
            int group = 0;
            int groupItf = 0;
            int track = 0;
            int comp = 0;
            int trackItf = 0;
            _AMMediaType mt = default;
            mt.majortype = audio == 0 ? MEDIATYPE_Video : MEDIATYPE_Audio;
            if ((hr = timeline->CreateEmptyNode((IAMTimelineObj**)&group, 128)) >= 0
                && (hr = QueryInterfaceSlot((void*)group, IID_IAMTimelineGroup, &groupItf)) >= 0
                && (hr = ((IAMTimelineGroup*)groupItf)->SetMediaType(&mt)) >= 0
                && (audio == 1 || (hr = ((IAMTimelineGroup*)groupItf)->SetOutputFPS(25.0)) >= 0)
                && (hr = timeline->AddGroup((IAMTimelineObj*)group)) >= 0
                && (hr = timeline->CreateEmptyNode((IAMTimelineObj**)&track, 2)) >= 0
                && (hr = QueryInterfaceSlot((void*)group, IID_IAMTimelineComp, &comp)) >= 0
                && (hr = ((IAMTimelineComp*)comp)->VTrackInsBefore((IAMTimelineObj*)track, -1)) >= 0)
            {
                hr = QueryInterfaceSlot((void*)track, IID_IAMTimelineTrack, &trackItf);
            }
            // place is the timeline position of the next clip, in 100-ns units.
            long place = 0;
            for (uint i = first; i < first + count && hr >= 0; i++)
            {
                double* ms = (double*)TrimFragmentMsAt(pList, i);
                // Milliseconds times 10,000 give 100-ns units: fragments 1000-3000 and 5000-6000
                // ms become clips at timeline 0-20,000,000 and 20,000,000-30,000,000, with media
                // times 10,000,000-30,000,000 and 50,000,000-60,000,000.
                long start = (long)(ms[0] * 10000.0);
                long stop = (long)(ms[1] * 10000.0);
                int src = 0;
                int srcItf = 0;
                if ((hr = timeline->CreateEmptyNode((IAMTimelineObj**)&src, 4)) >= 0
                    && (hr = ((IAMTimelineObj*)src)->SetStartStop(place, place + stop - start)) >= 0
                    && (hr = QueryInterfaceSlot((void*)src, IID_IAMTimelineSrc, &srcItf)) >= 0
                    && (hr = ((IAMTimelineSrc*)srcItf)->SetMediaName(name)) >= 0
                    && (hr = ((IAMTimelineSrc*)srcItf)->SetMediaTimes(start, stop)) >= 0)
                {
                    hr = ((IAMTimelineTrack*)trackItf)->SrcAdd((IAMTimelineObj*)src);
                }
                place += stop - start;
                // The clip's interfaces are released on every pass, whether or not SrcAdd was
                // reached.
                ReleaseInterface(&srcItf);
                ReleaseInterface(&src);
            }
            ReleaseInterface(&trackItf);
            ReleaseInterface(&comp);
            ReleaseInterface(&track);
            ReleaseInterface(&groupItf);
            ReleaseInterface(&group);
        }
        SysFreeString(name);
        if (!SetGraphErrorText(graph, hr, "Cannot build the timeline"))
        {
            return false;
        }
        clsid = CLSID_RenderEngine;
        iid = IID_IRenderEngine;
        IRenderEngine* engine = null;
        int video = 0;
        int audioPin = 0;
        // The render engine is kept at +2040 and its filter graph at +2032, where
        // DestructTrimmerWmv and StopDshowGraph release them.
        if ((hr = CoCreateInstance(&clsid, null, 1u, &iid, (void**)(p + 2040))) >= 0
            && (hr = (engine = (IRenderEngine*)*(int*)(p + 2040))->SetTimelineObject(timeline)) >= 0
            && (hr = engine->ConnectFrontEnd()) >= 0
            && (hr = engine->GetFilterGraph((IGraphBuilder**)(p + 2032))) >= 0
            && (hr = engine->GetGroupOutputPin(0, (IPin**)&video)) >= 0)
        {
            // Group output pin 0 is the video group and pin 1 the audio group, in the order the
            // groups were added.
            hr = engine->GetGroupOutputPin(1, (IPin**)&audioPin);
        }
        // Each stage runs only if the one before it succeeded; the group pins are released in
        // every case.
        bool ok = SetGraphErrorText(graph, hr, "Cannot render the timeline")
            && BuildDvOutput(graph, (IPin*)video, (IPin*)audioPin, dvType, wszOutput) && RunDshowGraph(graph);
        ReleaseInterface(&video);
        ReleaseInterface(&audioPin);
        return ok;
    }

    internal static void HandleWmvGraphEvent(TrimmerWMV* thisPtr)
    {
        HandleGraphEvents((DshowGraph*)thisPtr);
    }

    internal static void DestructTrimmerWmv(TrimmerWMV* thisPtr)
    {
        // The graph is stopped before the engine and timeline it came from are released; the
        // memory block itself is freed by the caller.
        StopDshowGraph((DshowGraph*)thisPtr);
        ReleaseInterface((byte*)thisPtr + 2040);
        ReleaseInterface((byte*)thisPtr + 2036);
    }

    internal static TrimmerMPEG* ConstructTrimmerMpeg(TrimmerMPEG* thisPtr)
    {
        // The vtable is written at +0 of every TrimmerMPEG, which lets the block be handed to
        // SetSite as a COM object.
        if (s_pTrimmerMpegVtbl == 0)
        {
            // The entries follow IAMGraphBuilderCallback: the three IUnknown methods, then
            // SelectedFilter and CreatedFilter.
            s_pTrimmerMpegVtbl = MakeVtable(
                (nint)(delegate*<TrimmerMPEG*, _GUID*, void**, int>)&QueryTrimmerMpegInterface,
                (nint)(delegate*<TrimmerMPEG*, uint>)&AddTrimmerMpegRef,
                (nint)(delegate*<TrimmerMPEG*, uint>)&ReleaseTrimmerMpegRef,
                (nint)(delegate*<TrimmerMPEG*, void*, int>)&OnMpegFilterSelected,
                (nint)(delegate*<TrimmerMPEG*, IBaseFilter*, int>)&OnMpegFilterCreated);
        }
        *(int*)thisPtr = s_pTrimmerMpegVtbl;
        *(int*)((byte*)thisPtr + 4) = (int)CreateGraphWindow(thisPtr, &TrimmerMpegWndProc, "TrimmerMPEG");
        return thisPtr;
    }

    internal static int QueryTrimmerMpegInterface(TrimmerMPEG* thisPtr, _GUID* riid, void** ppv)
    {
        // Only IAMGraphBuilderCallback and IUnknown are answered, with the block itself; any other
        // interface yields null and a failing HRESULT.
        _GUID cb = IID_IAMGraphBuilderCallback;
        _GUID unk = IID_IUnknown;
        *(int*)ppv = IsEqualGUID(riid, &cb) != 0 || IsEqualGUID(riid, &unk) != 0 ? (int)thisPtr : 0;
        return *(int*)ppv != 0 ? 0 : -2147467262;
    }

    // IAMGraphBuilderCallback::SelectedFilter: every filter the graph picks may be used.
    internal static int OnMpegFilterSelected(TrimmerMPEG* thisPtr, void* pMon)
    {
        return 0;
    }

    // The MPEG file with the IAMGraphBuilderCallback site, its range [startMs, stopMs) set through
    // IMediaSeeking, rendered into DV on wszOutput.
    internal static bool StartTrimmerMpeg(TrimmerMPEG* thisPtr, char* wszInput, double startMs, double stopMs, int dvType, char* wszOutput)
    {
        byte* p = (byte*)thisPtr;
        DshowGraph* graph = (DshowGraph*)thisPtr;
        _GUID clsid = CLSID_FilterGraph;
        _GUID iid = IID_IGraphBuilder;
        int site = 0;
        int source = 0;
        int video = 0;
        int audio = 0;
        int hr = CoCreateInstance(&clsid, null, 1u, &iid, (void**)(p + 2032));
        IGraphBuilder* builder = (IGraphBuilder*)*(int*)(p + 2032);
        // The site makes the graph builder call the callback interface while it renders.
        if (hr >= 0 && (hr = QueryInterfaceSlot(builder, IID_IObjectWithSite, &site)) >= 0
            && (hr = ((IObjectWithSite*)site)->SetSite((IUnknown*)thisPtr)) >= 0)
        {
            fixed (char* name = "Source")
            {
                hr = builder->AddSourceFilter(wszInput, name, (IBaseFilter**)&source);
            }
        }
        ReleaseInterface(&site);
        // The video pin is required. An audio pin is taken only if one is found, and a failure to
        // get it is ignored; audio then stays null and BuildDvOutput leaves audio out.
        if (hr >= 0 && (hr = GetOutputPin((IBaseFilter*)source, FindOutputPin((IBaseFilter*)source, "Video"), (IPin**)&video)) >= 0)
        {
            int audioIndex = FindOutputPin((IBaseFilter*)source, "Audio");
            if (audioIndex >= 0)
            {
                GetOutputPin((IBaseFilter*)source, audioIndex, (IPin**)&audio);
            }
        }
        // The source filter is released once its pins are held.
        ReleaseInterface(&source);
        // 2500 ms becomes 25,000,000 100-ns units for SetPositions.
        long start = (long)(startMs * 10000.0);
        long stop = (long)(stopMs * 10000.0);
        // Storing the seeking pointer at +2044 lets RunDshowGraph skip its own query and lets
        // UpdateGraphPosition report progress.
        if (hr >= 0 && (hr = QueryInterfaceSlot(builder, IID_IMediaSeeking, p + 2044)) >= 0)
        {
            hr = ((IMediaSeeking*)*(int*)(p + 2044))->SetPositions(&start, 1u, &stop, 1u);
        }
        bool ok = SetGraphErrorText(graph, hr, $"Cannot read the MPEG file (0x{hr:X8})")
            && BuildDvOutput(graph, (IPin*)video, (IPin*)audio, dvType, wszOutput) && RunDshowGraph(graph);
        ReleaseInterface(&video);
        ReleaseInterface(&audio);
        return ok;
    }

    internal static void HandleMpegGraphEvent(TrimmerMPEG* thisPtr)
    {
        HandleGraphEvents((DshowGraph*)thisPtr);
    }

    internal static void DestructTrimmerMpeg(TrimmerMPEG* thisPtr)
    {
        // Only the shared base is torn down; no pointers from +2036 on are released here.
        StopDshowGraph((DshowGraph*)thisPtr);
    }
}
