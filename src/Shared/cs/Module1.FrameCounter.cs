/*
 * Counts the video frames of a WMV or ASF file by letting the Windows Media reader hand over
 * compressed samples under a clock this code drives, and keeps frame times in a table that turns
 * frame numbers into milliseconds. OpenFrameCounterInput opens the file and waits on the event
 * until the status callback reports the file opened. It then picks the first video stream and
 * starts the reader. From then on OnFrameCounterStatus and OnFrameCounterTime ask for the next 10
 * seconds at a time, and OnFrameCounterStreamSample appends each video sample and updates the
 * percent. End of file or an error sets the done flag and 100 percent and signals the event.
 */
using System;
using DllWmv2Avi;

// The frame table (FramesInfo), the log (MyLogger), and the WMV frame counter (WmvFrameCounter), which reads
// the compressed samples of a WMV/ASF file through the Windows Media reader with a user-provided clock.
//
// WmvFrameCounter, 112 bytes: +0 IWMReaderCallback vtable, +4 IWMReaderCallbackAdvanced vtable, +8 IWMReader*,
// +12 IWMReaderAdvanced*, +16 qwMaxDuration, +24 time last delivered, +36 event, +40 HRESULT, +48 done,
// +52 references, +56 duration from the header, +72 video stream number, +80 percent, +92 SampleInfoList.
// TSampleInfo, 16 bytes: +0 sample time, +8 duration, +12 flags (100 ns units).
// FramesInfo, 32 bytes: +0 FrameInfoList of Info (+0 time, +8 duration), +16 duration of the file.
internal unsafe partial class Module1
{
    internal static MyLogger* g_pLogger;
    /// <summary>
    /// Both tables are built on the first ConstructFrameCounter and shared by every frame counter
    /// after that; zero means not built yet.
    /// </summary>
    private static int s_pFrameCounterVtbl;
    private static int s_pFrameCounterAdvVtbl;
    /// <summary>
    /// How far ahead each DeliverTime call lets the reader go, in 100 ns units: 100,000,000 × 100
    /// ns is 10 seconds.
    /// </summary>
    private const long DeliverStep = 100000000L;

    /// <summary>
    /// Copies the function pointers into a native array in the order the interface declares its
    /// methods, and returns its address as a 32-bit int, the form in which the objects store their
    /// vtable pointers.
    /// </summary>
    internal static int MakeVtable(params nint[] slots)
    {
        nint* table = (nint*)@new((uint)(slots.Length * sizeof(nint)));
        for (int i = 0; i < slots.Length; i++)
        {
            table[i] = slots[i];
        }
        return (int)table;
    }

    /// <summary>
    /// Takes the address of an interface-pointer slot; the slot is zeroed before Release, so a
    /// second call on the same slot does nothing and a null slot is skipped.
    /// </summary>
    internal static void ReleaseInterface(void* ppUnk)
    {
        IUnknown* unk = (IUnknown*)*(int*)ppUnk;
        *(int*)ppUnk = 0;
        if (unk != null)
        {
            unk->Release();
        }
    }

    /// <summary>
    /// The IID is passed by value and its address taken here, so callers can pass a static GUID;
    /// the result goes into the 4-byte slot that ppv points to.
    /// </summary>
    internal static int QueryInterfaceSlot(void* pUnk, _GUID iid, void* ppv)
    {
        return ((IUnknown*)pUnk)->QueryInterface(&iid, (void**)ppv);
    }

    // std::vector<T>::push_back for the 16-byte vectors (+4 first, +8 last, +12 end): the new element's place.
    internal static void* VectorPushBack(void* thisPtr, uint size)
    {
        int* v = (int*)thisPtr;
        // Grows only when last meets end. Capacity is in bytes: the first growth makes room for 16
        // elements and later ones double, so with 16-byte elements the buffer goes 256, 512, 1024
        // bytes. Contents are moved and the old buffer deleted, so pointers returned by earlier
        // calls are no longer valid after a growth.
        if (v[2] == v[3])
        {
            uint used = (uint)(v[2] - v[1]);
            uint capacity = used == 0u ? 16u * size : used * 2u;
            byte* items = (byte*)@new(capacity);
            if (used != 0u)
            {
                memmove_s(items, capacity, (void*)v[1], used);
                delete((void*)v[1]);
            }
            v[1] = (int)items;
            v[2] = (int)(items + used);
            v[3] = (int)(items + capacity);
        }
        // Returns the uninitialised slot and advances last by one element; the caller fills it in.
        void* slot = (void*)v[2];
        v[2] += (int)size;
        return slot;
    }

    internal static void WriteLoggerEvent(MyLogger* thisPtr, char* strEvent)
    {
        // The first field is the FILE pointer set by OpenLogger; when the open failed it is null
        // and events are dropped without an error.
        _iobuf* file = (_iobuf*)*(int*)thisPtr;
        if (file == null)
        {
            return;
        }
        char* time = stackalloc char[64];
        GetTimeFormatW(1024u, 0u, null, null, time, 64);
        // Each line is the formatted local time, a space, the event text and a newline, and the
        // stream is flushed after every line.
        fixed (char* line = new string(time) + " " + new string(strEvent) + "\n")
        {
            fputws(line, file);
        }
        fflush(file);
    }

    internal static MyLogger* OpenLogger(char* wszFileName)
    {
        // Eight bytes: the FILE pointer at +0, which _wfopen_s fills (null if the file cannot be
        // opened), and a zeroed int at +4. Mode "w" truncates an existing log.
        MyLogger* logger = (MyLogger*)@new(8u);
        fixed (char* mode = "w")
        {
            _wfopen_s((_iobuf**)logger, wszFileName, mode);
        }
        *(int*)((byte*)logger + 4) = 0;
        return logger;
    }

    internal static void Log(string strEvent)
    {
        MyLog log;
        ConstructLog(&log);
        fixed (char* text = strEvent)
        {
            LogEvent(&log, text);
        }
        if (g_pLogger != null)
        {
            RemoveLoggerClient(g_pLogger);
        }
    }

    // A name ending .mpg or .mpeg is an MPEG program stream; anything else is read as WMV/ASF.
    internal static bool IsMpegFileName(string strName)
    {
        // Lower-cased first, so "CLIP.MPEG" counts as MPEG, while "clip.mpg2" does not.
        string name = strName.ToLowerInvariant();
        return name.EndsWith(".mpg") || name.EndsWith(".mpeg");
    }

    internal static FramesInfo* ConstructFramesInfo(FramesInfo* thisPtr)
    {
        // The vector sits at the start, so a FramesInfo pointer doubles as the vector pointer in
        // AddFrameTime and VectorPushBack; the file duration at +16 starts at 0.
        InitFrameInfoList((std.FrameInfoList*)thisPtr);
        *(long*)((byte*)thisPtr + 16) = 0L;
        return thisPtr;
    }

    internal static void AddFrameTime(FramesInfo* thisPtr, long time, long duration)
    {
        // Entries are appended in arrival order; FinishFrames later sorts them and replaces the
        // durations.
        long* info = (long*)VectorPushBack(thisPtr, 16u);
        info[0] = time;
        info[1] = duration;
    }

    // Puts the frames in presentation order; a frame lasts until the next one, the last until llDuration.
    internal static void FinishFrames(FramesInfo* thisPtr, long llDuration)
    {
        std.FrameInfoList* list = (std.FrameInfoList*)thisPtr;
        int count = (int)FrameInfoListSize(list);
        long[] times = new long[count];
        long[] durations = new long[count];
        for (int i = 0; i < count; i++)
        {
            long* info = (long*)FrameInfoAt(list, (uint)i);
            times[i] = info[0];
            durations[i] = info[1];
        }
        // Sorts the times and moves each duration with its time. Example: (800000, 400000), (0,
        // 400000), (400000, 400000) with llDuration 1000000 sort to times 0, 400000, 800000; end
        // becomes max(1000000, 800000 + 400000) = 1200000, and each frame lasts 400000. Two equal
        // times give the first of them a duration of 0.
        Array.Sort(times, durations);
        // With no frames the end is llDuration alone; otherwise the end of the last frame can push
        // it later.
        long end = count > 0 ? Math.Max(llDuration, times[count - 1] + durations[count - 1]) : llDuration;
        for (int i = 0; i < count; i++)
        {
            long* info = (long*)FrameInfoAt(list, (uint)i);
            info[0] = times[i];
            info[1] = (i + 1 < count ? times[i + 1] : end) - times[i];
        }
        *(long*)((byte*)thisPtr + 16) = end;
    }

    internal static void ClearFrames(FramesInfo* thisPtr)
    {
        ClearFrameInfoList((std.FrameInfoList*)thisPtr);
        *(long*)((byte*)thisPtr + 16) = 0L;
    }

    // The time of frame n in ms; n = the frame count (or more) is the end of the file.
    internal static double FrameToMs(FramesInfo* thisPtr, long frame)
    {
        std.FrameInfoList* list = (std.FrameInfoList*)thisPtr;
        // Times are in 100 ns units, so dividing by 10000 gives ms: a frame at 400000 is at 40 ms.
        // Past the last frame, the file end stored by FinishFrames is returned.
        if (frame < FrameInfoListSize(list))
        {
            return *(long*)FrameInfoAt(list, (uint)frame) / 10000.0;
        }
        return *(long*)((byte*)thisPtr + 16) / 10000.0;
    }

    internal static WmvFrameCounter* ConstructFrameCounter(WmvFrameCounter* thisPtr)
    {
        byte* p = (byte*)thisPtr;
        if (s_pFrameCounterVtbl == 0)
        {
            // The first table serves IWMReaderCallback at +0 (IUnknown, OnStatus, OnSample); the
            // second serves IWMReaderCallbackAdvanced at +4, whose IUnknown entries step back 4
            // bytes to reach the object.
            s_pFrameCounterVtbl = MakeVtable(
                (nint)(delegate*<WmvFrameCounter*, _GUID*, void**, int>)&QueryFrameCounterInterface,
                (nint)(delegate*<WmvFrameCounter*, uint>)&AddFrameCounterRef,
                (nint)(delegate*<WmvFrameCounter*, uint>)&ReleaseFrameCounterRef,
                (nint)(delegate*<WmvFrameCounter*, int, int, int, byte*, void*, int>)&OnFrameCounterStatus,
                (nint)(delegate*<WmvFrameCounter*, uint, ulong, ulong, uint, INSSBuffer*, void*, int>)&OnSampleReceived);
            s_pFrameCounterAdvVtbl = MakeVtable(
                (nint)(delegate*<IWMReaderCallbackAdvanced*, _GUID*, void**, int>)&QueryFrameCounterAdvanced,
                (nint)(delegate*<IWMReaderCallbackAdvanced*, uint>)&AddFrameCounterAdvancedRef,
                (nint)(delegate*<IWMReaderCallbackAdvanced*, uint>)&ReleaseFrameCounterAdvancedRef,
                (nint)(delegate*<IWMReaderCallbackAdvanced*, ushort, ulong, ulong, uint, INSSBuffer*, void*, int>)&OnFrameCounterStreamSample,
                (nint)(delegate*<IWMReaderCallbackAdvanced*, ulong, void*, int>)&OnFrameCounterTime,
                (nint)(delegate*<WmvFrameCounter*, ushort, ushort*, WMT_STREAM_SELECTION*, void*, int>)&OnStreamSelection,
                (nint)(delegate*<WmvFrameCounter*, uint, _WMMediaType*, void*, int>)&OnOutputPropsChanged,
                (nint)(delegate*<WmvFrameCounter*, ushort, uint, INSSBuffer**, void*, int>)&AllocateForStream,
                (nint)(delegate*<WmvFrameCounter*, uint, uint, INSSBuffer**, void*, int>)&AllocateForOutput);
        }
        *(int*)p = s_pFrameCounterVtbl;
        *(int*)(p + 4) = s_pFrameCounterAdvVtbl;
        *(int*)(p + 36) = (int)CreateEventW(null, 0, 0, null);
        *(int*)(p + 52) = 1;
        // The event is auto-reset and starts unsignaled, and the reference count starts at 1 for
        // the creator. The reader is created last and its HRESULT kept at +40, which
        // OpenFrameCounterInput returns when there is no reader.
        InitSampleInfoList((std.SampleInfoList*)(p + 92));
        *(int*)(p + 40) = WMCreateReader(null, 0u, (IWMReader**)(p + 8));
        return thisPtr;
    }

    internal static int QueryFrameCounterInterface(WmvFrameCounter* thisPtr, _GUID* riid, void** ppv)
    {
        _GUID adv = IID_IWMReaderCallbackAdvanced;
        _GUID cb = IID_IWMReaderCallback;
        _GUID status = IID_IWMStatusCallback;
        _GUID unk = IID_IUnknown;
        // A request for the advanced callback gets the pointer at +4, so the reader uses the
        // second vtable; the plain callback, the status callback and IUnknown share +0. Any other
        // IID clears ppv and returns a failing HRESULT without adding a reference.
        if (IsEqualGUID(riid, &adv) != 0)
        {
            *(int*)ppv = (int)thisPtr + 4;
        }
        else if (IsEqualGUID(riid, &cb) != 0 || IsEqualGUID(riid, &status) != 0 || IsEqualGUID(riid, &unk) != 0)
        {
            *(int*)ppv = (int)thisPtr;
        }
        else
        {
            *(int*)ppv = 0;
            return -2147467262;
        }
        AddFrameCounterRef(thisPtr);
        return 0;
    }

    internal static int QueryFrameCounterAdvanced(IWMReaderCallbackAdvanced* thisPtr, _GUID* riid, void** ppv)
    {
        // The advanced interface sits 4 bytes into the object, so subtracting 4 gives the object
        // for all three IUnknown calls.
        return QueryFrameCounterInterface((WmvFrameCounter*)((byte*)thisPtr - 4), riid, ppv);
    }

    internal static uint AddFrameCounterAdvancedRef(IWMReaderCallbackAdvanced* thisPtr)
    {
        return AddFrameCounterRef((WmvFrameCounter*)((byte*)thisPtr - 4));
    }

    internal static uint ReleaseFrameCounterAdvancedRef(IWMReaderCallbackAdvanced* thisPtr)
    {
        return ReleaseFrameCounterRef((WmvFrameCounter*)((byte*)thisPtr - 4));
    }

    // IWMStatusCallback::OnStatus
    internal static int OnFrameCounterStatus(WmvFrameCounter* thisPtr, int Status, int hr, int dwType, byte* pValue, void* pvContext)
    {
        byte* p = (byte*)thisPtr;
        // A failing hr is kept whatever the status, so OpenFrameCounterInput and
        // GetFrameCounterResult see it.
        if (hr < 0)
        {
            *(int*)(p + 40) = hr;
        }
        switch (Status)
        {
            case 1: // WMT_OPENED
            case 12: // WMT_STOPPED
            case 13: // WMT_CLOSED
                SetEvent((void*)*(int*)(p + 36));
                break;
            case 11: // WMT_STARTED
                // The first delivery window runs from 0 to 10 seconds; +24 records how far
                // delivery has been allowed.
                if (hr >= 0)
                {
                    *(long*)(p + 24) = DeliverStep;
                    ((IWMReaderAdvanced*)*(int*)(p + 12))->DeliverTime((ulong)DeliverStep);
                }
                break;
            case 0: // WMT_ERROR
            case 4: // WMT_EOF
                // An error reported with a success hr still gets a failing code, so a count
                // stopped by an error never reads as a success.
                if (Status == 0 && hr >= 0)
                {
                    *(int*)(p + 40) = -2147467259;
                }
                *(long*)(p + 80) = 100L;
                *(p + 48) = 1;
                SetEvent((void*)*(int*)(p + 36));
                break;
        }
        return 0;
    }

    // IWMReaderCallbackAdvanced::OnStreamSample: a video sample goes into the sample list.
    internal static int OnFrameCounterStreamSample(IWMReaderCallbackAdvanced* thisPtr, ushort wStreamNum, ulong cnsSampleTime, ulong cnsSampleDuration, uint dwFlags, INSSBuffer* pSample, void* pvContext)
    {
        byte* p = (byte*)thisPtr - 4;
        if (wStreamNum == *(int*)(p + 72))
        {
            // Only samples of the video stream chosen in OpenFrameCounterInput are kept, as time,
            // duration and flags; samples of other streams are received and ignored.
            byte* info = (byte*)VectorPushBack(p + 92, 16u);
            *(ulong*)info = cnsSampleTime;
            *(uint*)(info + 8) = (uint)cnsSampleDuration;
            *(uint*)(info + 12) = dwFlags;
            // Progress is sample time over header duration: a sample at 500000000 in a 2000000000
            // file gives 25. Without a Duration attribute the percent stays 0.
            long duration = *(long*)(p + 56);
            *(long*)(p + 80) = duration > 0 ? (long)cnsSampleTime * 100L / duration : 0L;
        }
        return 0;
    }

    // IWMReaderCallbackAdvanced::OnTime: all up to cnsCurrentTime is delivered; ask for the next step.
    internal static int OnFrameCounterTime(IWMReaderCallbackAdvanced* thisPtr, ulong cnsCurrentTime, void* pvContext)
    {
        byte* p = (byte*)thisPtr - 4;
        ulong max = *(ulong*)(p + 16);
        // A limit of 0 means no limit. Once the clock reaches the limit, the count is marked done
        // at 100 percent and no further time is requested. Otherwise the next window ends 10
        // seconds past the current time, so 300000000 asks for 400000000.
        if (max != 0ul && cnsCurrentTime >= max)
        {
            *(long*)(p + 80) = 100L;
            *(p + 48) = 1;
            return 0;
        }
        *(long*)(p + 24) = (long)cnsCurrentTime + DeliverStep;
        ((IWMReaderAdvanced*)*(int*)(p + 12))->DeliverTime(cnsCurrentTime + (ulong)DeliverStep);
        return 0;
    }

    internal static int OpenFrameCounterInput(WmvFrameCounter* thisPtr, char* pwszInputFile, ulong qwMaxDuration)
    {
        byte* p = (byte*)thisPtr;
        IWMReader* reader = (IWMReader*)*(int*)(p + 8);
        if (reader == null)
        {
            return *(int*)(p + 40);
        }
        *(p + 48) = 0;
        *(int*)(p + 40) = 0;
        *(long*)(p + 56) = 0L;
        *(int*)(p + 72) = 0;
        // Clears the results of any earlier file and resets the event, so the wait below ends only
        // on this open.
        ResetEvent((void*)*(int*)(p + 36));
        ClearSampleInfoList((std.SampleInfoList*)(p + 92));
        // Open returns at once; the reader reports completion through OnFrameCounterStatus, which
        // signals the event, and the wait has no timeout.
        int hr = reader->Open(pwszInputFile, (IWMReaderCallback*)thisPtr, null);
        if (hr < 0)
        {
            return hr;
        }
        WaitForSingleObject((void*)*(int*)(p + 36), uint.MaxValue);
        hr = *(int*)(p + 40);
        // The status callback may have stored a failing hr while opening; only after a success is
        // the advanced interface fetched into +12.
        if (hr < 0 || (hr = QueryInterfaceSlot(reader, IID_IWMReaderAdvanced, p + 12)) < 0)
        {
            return hr;
        }
        IWMReaderAdvanced* advanced = (IWMReaderAdvanced*)*(int*)(p + 12);
        // With a user-provided clock, the reader delivers only up to the times passed to
        // DeliverTime, which OnFrameCounterStatus and OnFrameCounterTime supply.
        advanced->SetUserProvidedClock(1);
        int header = 0;
        // The Duration attribute is read as 8 bytes straight into +56; without the header
        // interface or the attribute, +56 stays 0.
        if (QueryInterfaceSlot(reader, IID_IWMHeaderInfo, &header) >= 0)
        {
            ushort stream = 0;
            int type;
            ushort length = 8;
            fixed (char* name = "Duration")
            {
                ((IWMHeaderInfo*)header)->GetAttributeByName(&stream, name, &type, p + 56, &length);
            }
            ReleaseInterface(&header);
        }
        int profile = 0;
        hr = QueryInterfaceSlot(reader, IID_IWMProfile, &profile);
        if (hr < 0)
        {
            return hr;
        }
        uint count = 0;
        ((IWMProfile*)profile)->GetStreamCount(&count);
        // Every stream is switched to compressed samples so they arrive through
        // OnFrameCounterStreamSample, but only the first video stream's number is recorded; 0 at
        // +72 means none was found.
        for (uint i = 0; i < count; i++)
        {
            int config = 0;
            _GUID type;
            ushort number;
            ((IWMProfile*)profile)->GetStream(i, (IWMStreamConfig**)&config);
            ((IWMStreamConfig*)config)->GetStreamType(&type);
            ((IWMStreamConfig*)config)->GetStreamNumber(&number);
            ReleaseInterface(&config);
            _GUID video = MEDIATYPE_Video;
            if (IsEqualGUID(&type, &video) != 0 && *(int*)(p + 72) == 0)
            {
                *(int*)(p + 72) = number;
            }
            advanced->SetReceiveStreamSamples(number, 1);
        }
        ReleaseInterface(&profile);
        if (*(int*)(p + 72) == 0)
        {
            return -1072889663; // NS_E_INVALID_INPUT_FORMAT
        }
        *(ulong*)(p + 16) = qwMaxDuration;
        // The limit is stored just before Start, since OnFrameCounterTime reads it on each tick.
        return reader->Start(0ul, 0ul, 1f, null);
    }

    internal static void CloseFrameCounter(WmvFrameCounter* thisPtr)
    {
        // Closes the file but keeps the reader for another open; only the advanced interface is
        // released, and the next OpenFrameCounterInput fetches it again.
        IWMReader* reader = (IWMReader*)*(int*)((byte*)thisPtr + 8);
        if (reader != null)
        {
            reader->Close();
        }
        ReleaseInterface((byte*)thisPtr + 12);
    }

    internal static void DestructFrameCounter(WmvFrameCounter* thisPtr)
    {
        byte* p = (byte*)thisPtr;
        // Releases the advanced interface before the reader, then closes the event and frees the
        // sample list.
        ReleaseInterface(p + 12);
        ReleaseInterface(p + 8);
        CloseHandle((void*)*(int*)(p + 36));
        DestroySampleInfoList((std.SampleInfoList*)(p + 92));
    }

    internal static int GetFrameCounterResult(WmvFrameCounter* thisPtr)
    {
        return *(int*)((byte*)thisPtr + 40);
    }

    internal static long GetFrameCounterDuration(WmvFrameCounter* thisPtr)
    {
        return *(long*)((byte*)thisPtr + 56);
    }
}
