/*
 * Copies a DV AVI through a DirectShow graph and stamps every video frame with a recording date
 * and time. A frame's time is its position in the output, mapped through the fragment list onto
 * its source's time line, plus the start time given at construction. StartTimestampGraph builds
 * and runs the graph with this object as the Sample Grabber's SampleCB. OnTimestampFrame counts
 * frames, works out each frame's time and passes it to WriteRecordingTime, which writes BCD packs
 * into each DIF sequence. Fragments are searched in the order they were added.
 */
using System;

// TimestampGraph, 2104 bytes: a DshowGraph that copies a DV AVI through a Sample Grabber whose callback is
// this object, writing recording date and time into every frame.
// +0 ISampleGrabberCB vtable, +2036 frames seen, +2044 IMediaSeeking*, +2056 start time (100 ns units since
// 1970), +2064 references, +2068 TimestampList: Start and Stop (100 ns units of their source) of each
// fragment that the DV file holds back to back.
internal unsafe partial class Module1
{
    private static int s_pTimestampGraphVtbl;

    /// <summary>
    /// llStartTime is in 100 ns units since 1970 and is added to every frame time; the reference
    /// count starts at 1.
    /// </summary>
    internal static TimestampGraph* ConstructTimestampGraph(TimestampGraph* thisPtr, long llStartTime)
    {
        if (s_pTimestampGraphVtbl == 0)
        {
            s_pTimestampGraphVtbl = MakeVtable(
                (nint)(delegate*<TimestampGraph*, _GUID*, void**, int>)&QueryTimestampInterface,
                (nint)(delegate*<TimestampGraph*, uint>)&AddTimestampRef,
                (nint)(delegate*<TimestampGraph*, uint>)&ReleaseTimestampRef,
                (nint)(delegate*<TimestampGraph*, double, IMediaSample*, int>)&OnTimestampFrame,
                (nint)(delegate*<TimestampGraph*, double, byte*, int, int>)&OnTimestampBuffer);
        }
        *(int*)thisPtr = s_pTimestampGraphVtbl;
        *(long*)((byte*)thisPtr + 2056) = llStartTime;
        *(int*)((byte*)thisPtr + 2064) = 1;
        InitTimestampList((std.TimestampList*)((byte*)thisPtr + 2068));
        return thisPtr;
    }

    /// <summary>
    /// Times come in ms and are stored in 100 ns units, start then stop, so 1500 ms becomes
    /// 15000000 and the list holds two entries per fragment.
    /// </summary>
    internal static void AddTimestampFragment(TimestampGraph* thisPtr, double startMs, double stopMs)
    {
        std.TimestampList* list = (std.TimestampList*)((byte*)thisPtr + 2068);
        *(long*)VectorPushBack(list, 8u) = (long)(startMs * 10000.0);
        *(long*)VectorPushBack(list, 8u) = (long)(stopMs * 10000.0);
    }

    internal static int QueryTimestampInterface(TimestampGraph* thisPtr, _GUID* riid, void** ppv)
    {
        _GUID cb = IID_ISampleGrabberCB;
        _GUID unk = IID_IUnknown;
        // Only ISampleGrabberCB and IUnknown are answered; anything else clears ppv and returns a
        // failing HRESULT.
        if (IsEqualGUID(riid, &cb) == 0 && IsEqualGUID(riid, &unk) == 0)
        {
            *(int*)ppv = 0;
            return -2147467262;
        }
        *(int*)ppv = (int)thisPtr;
        AddTimestampRef(thisPtr);
        return 0;
    }

    // source -> Sample Grabber (this callback) -> AVI Mux -> File Writer, audio straight to the AVI Mux.
    internal static bool StartTimestampGraph(TimestampGraph* thisPtr, char* wszInput, char* wszOutput)
    {
        byte* p = (byte*)thisPtr;
        DshowGraph* graph = (DshowGraph*)thisPtr;
        _GUID clsid = CLSID_FilterGraph;
        _GUID iid = IID_IGraphBuilder;
        int source = 0;
        // The graph builder goes into the DshowGraph part at +2032. Each later step runs only
        // while hr is still a success, so the first failure is the code that gets reported.
        int hr = CoCreateInstance(&clsid, null, 1u, &iid, (void**)(p + 2032));
        IGraphBuilder* builder = (IGraphBuilder*)*(int*)(p + 2032);
        if (hr >= 0)
        {
            fixed (char* name = "Source")
            {
                hr = builder->AddSourceFilter(wszInput, name, (IBaseFilter**)&source);
            }
        }
        if (!SetGraphErrorText(graph, hr, $"Cannot read the DV file (0x{hr:X8})"))
        {
            return false;
        }
        IBaseFilter* grabber = AddFilterToGraph(builder, CLSID_SampleGrabber, "Sample Grabber", &hr);
        IBaseFilter* avi = hr >= 0 ? AddFilterToGraph(builder, CLSID_AviDest, "AVI Mux", &hr) : null;
        IBaseFilter* writer = hr >= 0 ? AddFilterToGraph(builder, CLSID_FileWriter, "File Writer", &hr) : null;
        int itf = 0;
        if (hr >= 0 && (hr = QueryInterfaceSlot(grabber, IID_ISampleGrabber, &itf)) >= 0)
        {
            // Mode 0 makes the grabber call SampleCB, the fourth vtable entry, with the media
            // sample itself, so OnTimestampFrame edits the frame in place before it reaches the
            // AVI Mux.
            hr = ((ISampleGrabber*)itf)->SetCallback((ISampleGrabberCB*)thisPtr, 0);
            ReleaseInterface(&itf);
        }
        if (hr >= 0 && (hr = QueryInterfaceSlot(writer, IID_IFileSinkFilter, &itf)) >= 0)
        {
            hr = ((IFileSinkFilter*)itf)->SetFileName(wszOutput, null);
            ReleaseInterface(&itf);
        }
        // A negative result means the source has no audio pin and the copy carries video alone;
        // otherwise audio goes to the mux's second input.
        int audio = FindOutputPin((IBaseFilter*)source, "Audio");
        if (hr >= 0 && (hr = ConnectFilters(builder, (IBaseFilter*)source, 0, grabber, 0)) >= 0
            && (hr = ConnectFilters(builder, grabber, 0, avi, 0)) >= 0
            && (audio < 0 || (hr = ConnectFilters(builder, (IBaseFilter*)source, audio, avi, 1)) >= 0))
        {
            hr = ConnectFilters(builder, avi, 0, writer, 0);
        }
        ReleaseInterface(&source);
        return SetGraphErrorText(graph, hr, "Cannot build the DV copy graph") && RunDshowGraph(graph);
    }

    // ISampleGrabberCB::SampleCB: one DIF frame, given the recording date and time of its place in the file.
    internal static int OnTimestampFrame(TimestampGraph* thisPtr, double SampleTime, IMediaSample* pSample)
    {
        byte* p = (byte*)thisPtr;
        byte* frame = null;
        pSample->GetPointer(&frame);
        int size = pSample->GetActualDataLength();
        // n is the zero-based index of this frame in the output, counted across calls.
        long n = (*(int*)(p + 2036))++;
        // Bit 7 of byte 3 of the frame selects 25 fps; otherwise the rate is 30000/1001.
        bool pal = (frame[3] & 0x80) != 0;
        long num = pal ? 25L : 30000L;
        long den = pal ? 1L : 1001L;
        std.TimestampList* list = (std.TimestampList*)(p + 2068);
        uint count = TimestampListSize(list) / 2u;
        long time = n * 10000000L * den / num;
        long begin = 0;
        for (uint k = 0; k < count; k++)
        {
            long start = *TimestampAt(list, 2u * k);
            // Each fragment's frame count is its length rounded up to whole frames. At 30000/1001,
            // a 0 to 100000000 fragment gives ceil(3e12 / 1.001e10) = 300 frames, so frame 305
            // lies 5 frames into the next fragment, at its start plus 5 × 10000000 × 1001 / 30000
            // = 1668333. Frames past the total fall in the last fragment; with no fragments the
            // time is n frames from 0.
            long frames = ((*TimestampAt(list, 2u * k + 1u) - start) * num + 10000000L * den - 1L) / (10000000L * den);
            if (n < begin + frames || k + 1u == count)
            {
                time = start + (n - begin) * 10000000L * den / num;
                break;
            }
            begin += frames;
        }
        // Adding the start time makes the time absolute; dividing by 10000000 truncates it to
        // whole seconds for _localtime64_s, which gives local time.
        time += *(long*)(p + 2056);
        long seconds = time / 10000000L;
        tm t;
        _localtime64_s(&t, &seconds);
        WriteRecordingTime(frame, size, &t);
        return 0;
    }

    /// <summary>
    /// Two decimal digits as BCD: 47 becomes 0x47.
    /// </summary>
    private static byte Bcd(int value) => (byte)(((value / 10) << 4) | (value % 10));

    // The REC DATE (0x62) and REC TIME (0x63) packs of every DIF sequence (IEC 61834): rewritten where they
    // are, else written where the standard places them, in VAUX and in the subcode SSYBs.
    internal static void WriteRecordingTime(byte* frame, int size, tm* t)
    {
        byte* date = stackalloc byte[5];
        byte* time = stackalloc byte[5];
        date[0] = 0x62;
        date[1] = 0xFF;
        date[2] = (byte)(0xC0 | Bcd(t->tm_mday));
        date[3] = Bcd(t->tm_mon + 1);
        // tm_mon counts from 0 and tm_year from 1900, so the month gets 1 added and only the last
        // two digits of the year are kept.
        date[4] = Bcd(t->tm_year % 100);
        time[0] = 0x63;
        time[1] = 0xFF;
        time[2] = (byte)(0x80 | Bcd(t->tm_sec));
        time[3] = (byte)(0x80 | Bcd(t->tm_min));
        time[4] = (byte)(0xC0 | Bcd(t->tm_hour));
        // Each DIF sequence is 150 blocks of 80 bytes; a trailing part shorter than 12000 bytes is
        // left alone.
        int sequences = size / 12000;
        for (int seq = 0; seq < sequences; seq++)
        {
            byte* s = frame + seq * 12000;
            bool vaux = false;
            bool subcode = false;
            // Blocks 3 to 5 are searched at 15 five-byte pack slots from byte 3, and blocks 1 and
            // 2 at one pack in each of 6 eight-byte sync blocks from byte 6. Any pack found marks
            // its area as already carrying packs.
            for (int b = 3; b < 6; b++)
            {
                for (int k = 0; k < 15; k++)
                {
                    vaux |= WritePackIfThere(s + b * 80 + 3 + 5 * k, date, time);
                }
            }
            for (int b = 1; b < 3; b++)
            {
                for (int m = 0; m < 6; m++)
                {
                    subcode |= WritePackIfThere(s + b * 80 + 6 + 8 * m, date, time);
                }
            }
            // When no VAUX pack was found, slots 2, 3, 11 and 12 (offsets 13, 18, 58, 63) get
            // date, time, date, time in each of the three blocks.
            for (int b = 3; b < 6 && !vaux; b++)
            {
                memcpy_s(s + b * 80 + 13, 5u, date, 5u);
                memcpy_s(s + b * 80 + 18, 5u, time, 5u);
                memcpy_s(s + b * 80 + 58, 5u, date, 5u);
                memcpy_s(s + b * 80 + 63, 5u, time, 5u);
            }
            // Subcode packs are added only in the second half of the sequences, so with 10
            // sequences that is 5 to 9. They go into sync blocks 1, 2, 4 and 5 (offsets 14, 22,
            // 38, 46).
            for (int b = 1; b < 3 && !subcode && seq >= sequences / 2; b++)
            {
                memcpy_s(s + b * 80 + 14, 5u, date, 5u);
                memcpy_s(s + b * 80 + 22, 5u, time, 5u);
                memcpy_s(s + b * 80 + 38, 5u, date, 5u);
                memcpy_s(s + b * 80 + 46, 5u, time, 5u);
            }
        }
    }

    private static bool WritePackIfThere(byte* pack, byte* date, byte* time)
    {
        // Only a slot whose header byte already marks a date or time pack is overwritten, and only
        // with the matching new pack.
        if (*pack == 0x62 || *pack == 0x63)
        {
            memcpy_s(pack, 5u, *pack == 0x62 ? date : time, 5u);
            return true;
        }
        return false;
    }

    internal static void DestructTimestampGraph(TimestampGraph* thisPtr)
    {
        // The graph is stopped before the list is freed.
        StopDshowGraph((DshowGraph*)thisPtr);
        DestroyTimestampList((std.TimestampList*)((byte*)thisPtr + 2068));
    }
}
