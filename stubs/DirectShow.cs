// Stand-in for DirectShow (quartz.dll, qedit.dll): the Filter Graph Manager with its IGraphBuilder,
// IMediaControl, IMediaEventEx, IMediaSeeking, IMediaFilter and IObjectWithSite, the filters the library
// adds (file source, Sample Grabber, Null Renderer, DV Video Encoder, DV Mux, AVI Mux, File Writer) and
// their pins. It keeps the graph the library builds; Run reads it and does the work with ffmpeg on a
// thread of its own, and events go to the window set with SetNotifyWindow as its message.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Threading;

internal unsafe class Pin : ComObject
{
    public readonly Filter Owner;
    public readonly _PinDirection Direction;
    public readonly string Id;
    public readonly string MediaType;
    public Pin Connected;

    public Pin(Filter owner, _PinDirection direction, string id, string mediaType)
    {
        Owner = owner;
        Direction = direction;
        Id = id;
        MediaType = mediaType;
    }

    protected override bool Has(_GUID* riid) => false;

    public int QueryDirection(_PinDirection* pPinDir)
    {
        *pPinDir = Direction;
        return 0;
    }

    public int QueryId(char** Id)
    {
        // The string comes from Module1.@new, not from CoTaskMemAlloc as in DirectShow, whose
        // callers free it with CoTaskMemFree.
        char* id = (char*)Module1.@new((uint)(this.Id.Length * 2 + 2));
        fixed (char* s = this.Id)
        {
            Module1.lstrcpynW(id, s, this.Id.Length + 1);
        }
        *(int*)Id = (int)id;
        return 0;
    }
}

// IEnumPins and IEnumFilters: the objects of a list, each handed out with a reference.
internal unsafe class Enumerator<T> : ComObject where T : ComObject
{
    private readonly List<T> m_items;
    private int m_next;

    public Enumerator(List<T> items) => m_items = new List<T>(items);

    protected override bool Has(_GUID* riid) => false;

    public int Next(uint cItems, void* ppItems, uint* pcFetched)
    {
        uint n = 0;
        for (; n < cItems && m_next < m_items.Count; n++, m_next++)
        {
            m_items[m_next].AddRef();
            ((int*)ppItems)[n] = (int)m_items[m_next].Block;
        }
        if (pcFetched != null)
        {
            *pcFetched = n;
        }
        return n == cItems ? 0 : 1;
    }
}

internal unsafe class Filter : ComObject
{
    public readonly string Kind;
    public readonly List<Pin> Pins = new List<Pin>();
    public FilterGraph Graph;
    public string FileName;
    public Ffmpeg.Media Media;
    public Timeline Timeline;
    public void* Callback;
    public int WhichMethod;

    public Filter(string kind)
    {
        Kind = kind;
        switch (kind)
        {
            case "grabber":
                AddPin(_PinDirection.PINDIR_INPUT, "In", null);
                AddPin(_PinDirection.PINDIR_OUTPUT, "Out", null);
                break;
            case "null":
            case "writer":
                AddPin(_PinDirection.PINDIR_INPUT, "In", null);
                break;
            case "dvenc":
                AddPin(_PinDirection.PINDIR_INPUT, "XForm In", "video");
                AddPin(_PinDirection.PINDIR_OUTPUT, "XForm Out", "video");
                break;
            case "dvmux":
            case "avimux":
                AddPin(_PinDirection.PINDIR_INPUT, "Input 01", null);
                AddPin(_PinDirection.PINDIR_OUTPUT, "Output", kind == "dvmux" ? "interleaved" : "stream");
                break;
        }
    }

    public Pin AddPin(_PinDirection direction, string id, string mediaType)
    {
        Pin pin = new Pin(this, direction, id, mediaType);
        Pins.Add(pin);
        return pin;
    }

    protected override bool Has(_GUID* riid) => Is(riid, Module1.IID_IBaseFilter)
        || (Kind == "grabber" && Is(riid, Module1.IID_ISampleGrabber))
        || (Kind == "writer" && (Is(riid, Module1.IID_IFileSinkFilter) || Is(riid, Module1.IID_IFileSinkFilter2)));

    public int EnumPins(IEnumPins** ppEnum)
    {
        *(int*)ppEnum = (int)new Enumerator<Pin>(Pins).Block;
        return 0;
    }

    public int SetCallback(ISampleGrabberCB* pCallback, int WhichMethodToCallback)
    {
        Callback = pCallback;
        WhichMethod = WhichMethodToCallback;
        return 0;
    }

    public int SetFileName(char* pszFileName, _AMMediaType* pmt)
    {
        FileName = new string(pszFileName);
        return 0;
    }

    /// <summary>
    /// The flags are ignored. In DirectShow, AM_FILE_OVERWRITE decides whether an existing file is
    /// replaced, but this stub always writes its outputs over any file already there (ffmpeg -y,
    /// File.Create).
    /// </summary>
    public int SetMode(uint dwFlags) => 0;

    protected override void Final()
    {
        foreach (Pin pin in Pins)
        {
            pin.Release();
        }
    }

    // The filters upstream of this one, nearest first.
    public List<Filter> Upstream()
    {
        List<Filter> up = new List<Filter>();
        foreach (Pin pin in Pins)
        {
            if (pin.Direction == _PinDirection.PINDIR_INPUT && pin.Connected != null && !up.Contains(pin.Connected.Owner))
            {
                up.Add(pin.Connected.Owner);
                up.AddRange(pin.Connected.Owner.Upstream());
            }
        }
        return up;
    }
}

internal unsafe class MediaSample : ComObject
{
    private readonly byte* m_buffer;
    private readonly int m_length;

    public MediaSample(byte* buffer, int length)
    {
        m_buffer = buffer;
        m_length = length;
    }

    protected override bool Has(_GUID* riid) => false;

    public int GetPointer(byte** ppBuffer)
    {
        *(int*)ppBuffer = (int)m_buffer;
        return 0;
    }

    public int GetActualDataLength() => m_length;
}

internal unsafe partial class FilterGraph : ComObject
{
    private const int EC_COMPLETE = 1, EC_ERRORABORT = 3;
    private readonly List<Filter> m_filters = new List<Filter>();
    private readonly Queue<(int code, int param1)> m_events = new Queue<(int, int)>();
    private int m_notifyWindow;
    private uint m_notifyMessage;
    private int m_notifyInstance;
    private void* m_site;
    private long m_position;
    private long m_duration;
    private long m_start;
    private long m_stop = long.MaxValue;
    private Thread m_thread;
    private volatile bool m_abort;

    protected override bool Has(_GUID* riid) => Is(riid, Module1.IID_IGraphBuilder) || Is(riid, Module1.IID_IMediaControl)
        || Is(riid, Module1.IID_IMediaEventEx) || Is(riid, Module1.IID_IMediaSeeking) || Is(riid, Module1.IID_IMediaFilter)
        || Is(riid, Module1.IID_IObjectWithSite);

    public void Add(Filter filter)
    {
        filter.AddRef();
        filter.Graph = this;
        m_filters.Add(filter);
    }

    public int AddFilter(IBaseFilter* pFilter, char* pName)
    {
        // pName is ignored, whereas DirectShow keeps it as the filter's name in the graph.
        Add(Of<Filter>(pFilter));
        return 0;
    }

    public int AddSourceFilter(char* lpcwstrFileName, char* lpcwstrFilterName, IBaseFilter** ppFilter)
    {
        *(int*)ppFilter = 0;
        // lpcwstrFilterName is ignored, whereas DirectShow uses it as the new source filter's name
        // in the graph.
        string file = new string(lpcwstrFileName);
        Ffmpeg.Media media = Ffmpeg.Probe(file);
        if (media == null)
        {
            return System.IO.File.Exists(file) ? unchecked((int)0x80040240) : unchecked((int)0x80070002); // VFW_E_UNKNOWN_FILE_TYPE
        }
        Filter source = new Filter("source") { FileName = file, Media = media };
        bool interleaved = media.FormatName == "avi" && media.First("video")?.Codec == "dvvideo" && Ffmpeg.IsDvType1(file);
        if (interleaved)
        {
            source.AddPin(_PinDirection.PINDIR_OUTPUT, "Stream 00", "interleaved");
        }
        else
        {
            if (media.First("video") != null)
            {
                source.AddPin(_PinDirection.PINDIR_OUTPUT, "Video", "video");
            }
            if (media.First("audio") != null)
            {
                source.AddPin(_PinDirection.PINDIR_OUTPUT, "Audio", "audio");
            }
        }
        Add(source);
        m_duration = media.Duration;
        if (m_site != null)
        {
            // IAMGraphBuilderCallback::CreatedFilter
            ((delegate*<void*, IBaseFilter*, int>)Slot(m_site, 4))(m_site, (IBaseFilter*)source.Block);
        }
        *(int*)ppFilter = (int)source.Block;
        return 0;
    }

    public int EnumFilters(IEnumFilters** ppEnum)
    {
        *(int*)ppEnum = (int)new Enumerator<Filter>(m_filters).Block;
        return 0;
    }

    /// <summary>
    /// Only a direct connection is made, unlike DirectShow's Connect, which can insert intermediate
    /// filters to reach an acceptable type. Media types here are compared as plain strings, and a
    /// null type matches anything.
    /// </summary>
    public int Connect(IPin* ppinOut, IPin* ppinIn)
    {
        Pin output = Of<Pin>(ppinOut);
        Pin input = Of<Pin>(ppinIn);
        if (output.Connected != null || input.Connected != null)
        {
            return unchecked((int)0x80040204); // VFW_E_ALREADY_CONNECTED
        }
        if (output.Direction != _PinDirection.PINDIR_OUTPUT || input.Direction != _PinDirection.PINDIR_INPUT
            || (input.MediaType != null && output.MediaType != null && input.MediaType != output.MediaType))
        {
            return unchecked((int)0x80040207); // VFW_E_NO_ACCEPTABLE_TYPES
        }
        output.Connected = input;
        input.Connected = output;
        if (input.Owner.Kind == "dvmux" || input.Owner.Kind == "avimux")
        {
            input.Owner.Pins.Insert(input.Owner.Pins.Count - 1, new Pin(input.Owner, _PinDirection.PINDIR_INPUT, "Input 0" + input.Owner.Pins.Count, null));
        }
        return 0;
    }

    /// <summary>
    /// The clock is ignored, so the graph always runs as fast as ffmpeg allows. DirectShow does
    /// that only when the sync source is set to null.
    /// </summary>
    public int SetSyncSource(void* pClock) => 0;

    public int SetSite(IUnknown* pUnkSite)
    {
        m_site = pUnkSite;
        return 0;
    }

    public int SetNotifyWindow(int hwnd, int lMsg, int lInstanceData)
    {
        m_notifyWindow = hwnd;
        m_notifyMessage = (uint)lMsg;
        m_notifyInstance = lInstanceData;
        return 0;
    }

    private void Notify(int code, int param1)
    {
        lock (m_events)
        {
            m_events.Enqueue((code, param1));
        }
        if (m_notifyWindow != 0)
        {
            // SendMessageW blocks the worker thread until the window handles the message, unlike
            // DirectShow, which posts its notify message.
            Module1.SendMessageW((HWND__*)m_notifyWindow, m_notifyMessage, 0, m_notifyInstance);
        }
    }

    public int GetEvent(int* lEventCode, int* lParam1, int* lParam2, int msTimeout)
    {
        DateTime until = DateTime.UtcNow.AddMilliseconds(msTimeout < 0 ? int.MaxValue : msTimeout);
        while (true)
        {
            lock (m_events)
            {
                if (m_events.Count > 0)
                {
                    (int code, int param1) = m_events.Dequeue();
                    *lEventCode = code;
                    *lParam1 = param1;
                    *lParam2 = 0;
                    return 0;
                }
            }
            if (DateTime.UtcNow >= until)
            {
                return unchecked((int)0x80004004); // E_ABORT
            }
            Thread.Sleep(10);
        }
    }

    public int FreeEventParams(int lEvCode, int lParam1, int lParam2) => 0;

    public int GetDuration(long* pDuration)
    {
        *pDuration = m_duration;
        return 0;
    }

    public int GetCurrentPosition(long* pCurrent)
    {
        *pCurrent = m_position;
        return 0;
    }

    public int SetPositions(long* pCurrent, uint dwCurrentFlags, long* pStop, uint dwStopFlags)
    {
        // Only AM_SEEKING_AbsolutePositioning (flag value 1) is honoured. The relative and
        // incremental positioning that DirectShow accepts leave start and stop as they were.
        if (pCurrent != null && (dwCurrentFlags & 3) == 1)
        {
            m_start = *pCurrent;
        }
        if (pStop != null && (dwStopFlags & 3) == 1)
        {
            m_stop = *pStop;
        }
        return 0;
    }

    public int Run()
    {
        if (m_thread != null)
        {
            return 0;
        }
        // The work to run is chosen from the graph's shape, and the filters themselves pass no
        // data. A graph that matches none of the three shapes fails with VFW_E_NOT_CONNECTED,
        // where DirectShow would run whatever is connected.
        Filter writer = m_filters.Find(f => f.Kind == "writer" && f.Pins[0].Connected != null);
        Filter grabber = m_filters.Find(f => f.Kind == "grabber" && f.Pins[0].Connected != null && f.Pins[1].Connected != null);
        Filter source = m_filters.Find(f => f.Kind == "source");
        Func<int> work;
        if (writer != null && writer.FileName != null)
        {
            List<Filter> chain = writer.Upstream();
            work = chain.Contains(grabber) ? () => PassThrough(source, grabber, writer) : () => Encode(chain, writer);
        }
        else if (grabber != null && source != null)
        {
            work = () => FrameTimes(source, grabber);
        }
        else
        {
            return unchecked((int)0x80040227); // VFW_E_NOT_CONNECTED
        }
        m_abort = false;
        m_position = 0;
        m_thread = new Thread(() =>
        {
            int hr;
            try
            {
                hr = work();
            }
            catch (Exception)
            {
                hr = unchecked((int)0x80004005);
            }
            if (!m_abort)
            {
                Notify(hr < 0 ? EC_ERRORABORT : EC_COMPLETE, hr);
            }
        }) { IsBackground = true };
        m_thread.Start();
        return 0;
    }

    public int Stop()
    {
        m_abort = true;
        Thread t = m_thread;
        if (t != null && t != Thread.CurrentThread)
        {
            t.Join();
        }
        m_thread = null;
        return 0;
    }

    // Source -> Sample Grabber -> Null Renderer: the times of the video frames go to the callback.
    private int FrameTimes(Filter source, Filter grabber)
    {
        MediaSample sample = new MediaSample(null, 0);
        foreach (long t in Ffmpeg.VideoFrameTimes(source.FileName, source.Media.Start))
        {
            if (m_abort)
            {
                break;
            }
            if (t < m_start || t >= m_stop)
            {
                continue;
            }
            m_position = t;
            if (grabber.WhichMethod == 0)
            {
                ((delegate*<void*, double, IMediaSample*, int>)Slot(grabber.Callback, 3))(grabber.Callback, t / 1e7, (IMediaSample*)sample.Block);
            }
            else
            {
                ((delegate*<void*, double, byte*, int, int>)Slot(grabber.Callback, 4))(grabber.Callback, t / 1e7, null, 0);
            }
        }
        sample.Release();
        return 0;
    }

    // Sources -> DV Video Encoder -> [DV Mux] -> AVI Mux -> File Writer: ffmpeg encodes the sources' ranges,
    // back to back, into DV; type 1 when a DV Mux is in the chain, else type 2.
    private int Encode(List<Filter> chain, Filter writer)
    {
        List<(string file, long start, long stop, Ffmpeg.Media media)> segments = new List<(string, long, long, Ffmpeg.Media)>();
        Filter front = chain.Find(f => f.Kind == "render");
        TimelineObj group = front?.Timeline.Groups.Find(g => !g.Audio);
        if (front != null)
        {
            foreach (TimelineObj src in (group ?? front.Timeline.Groups[0]).Sources())
            {
                segments.Add((src.MediaName, src.MediaStart, src.MediaStop, Ffmpeg.Probe(src.MediaName)));
            }
        }
        else
        {
            Filter source = chain.Find(f => f.Kind == "source");
            segments.Add((source.FileName, m_start, m_stop, source.Media));
        }
        double fps = group?.Fps ?? 25.0;
        List<string> args = new List<string> { "-v", "error", "-y", "-nostats", "-progress", "pipe:1" };
        StringBuilder graph = new StringBuilder();
        StringBuilder concat = new StringBuilder();
        long total = 0;
        for (int i = 0; i < segments.Count; i++)
        {
            Ffmpeg.Media media = segments[i].media;
            if (media == null)
            {
                return System.IO.File.Exists(segments[i].file) ? unchecked((int)0x80040240) : unchecked((int)0x80070002);
            }
            long start = Math.Max(0, segments[i].start);
            long length = Math.Min(segments[i].stop, media.Duration) - start;
            if (length <= 0)
            {
                return unchecked((int)0x80070057);
            }
            total += length;
            string seconds = Ffmpeg.Seconds(length);
            // Trimmed in the filter graph, not seeked: a decoder's first frames after a seek may not fit the graph.
            string trim = $"start={Ffmpeg.Seconds(start)}:duration={seconds}";
            args.AddRange(new[] { "-t", Ffmpeg.Seconds(start + length), "-i", segments[i].file });
            graph.Append($"[{i}:v:0]trim={trim},setpts=PTS-STARTPTS,scale=720:{(fps > 25.0 ? 480 : 576)},setsar={(fps > 25.0 ? "10/11" : "16/15")},fps={fps.ToString(CultureInfo.InvariantCulture)},format=yuv420p,");
            graph.Append($"tpad=stop=-1:stop_mode=clone,trim=duration={seconds}[v{i}];");
            graph.Append(media.First("audio") != null ? $"[{i}:a:0]atrim={trim},asetpts=PTS-STARTPTS,aresample=48000,aformat=sample_fmts=s16:channel_layouts=stereo,apad," : "anullsrc=r=48000:cl=stereo,");
            graph.Append($"atrim=0:{seconds}[a{i}];");
            concat.Append($"[v{i}][a{i}]");
        }
        bool type1 = chain.Exists(f => f.Kind == "dvmux");
        // The dv muxer wants each frame's audio in one piece, and one frame more of it at the end.
        graph.Append(concat).Append($"concat=n={segments.Count}:v=1:a=1[v][a1];[a1]{(type1 ? "apad=pad_len=1920,asetnsamples=n=1920:p=0" : "anull")}[a]");
        string output = type1 ? writer.FileName + ".dv" : writer.FileName;
        args.AddRange(new[] { "-filter_complex", graph.ToString(), "-map", "[v]", "-map", "[a]", "-c:v", "dvvideo", "-c:a", "pcm_s16le", "-f", type1 ? "dv" : "avi", output });
        m_duration = total;
        int hr = RunFfmpeg(args);
        if (hr >= 0 && type1)
        {
            using (System.IO.FileStream dv = System.IO.File.OpenRead(output))
            {
                Ffmpeg.WriteType1Avi(dv, writer.FileName);
            }
        }
        if (type1)
        {
            System.IO.File.Delete(output);
        }
        return hr;
    }

    // Runs ffmpeg, its reported time as the graph's position; Stop ends it.
    private int RunFfmpeg(List<string> args)
    {
        using System.Diagnostics.Process p = Ffmpeg.Start("ffmpeg", args);
        string line;
        while ((line = p.StandardOutput.ReadLine()) != null)
        {
            if (m_abort)
            {
                p.Kill();
                break;
            }
            if (line.StartsWith("out_time_us=") && long.TryParse(line.Substring(12), out long us))
            {
                m_position = us * 10;
            }
        }
        p.WaitForExit();
        return m_abort ? unchecked((int)0x80004004) : p.ExitCode == 0 ? 0 : unchecked((int)0x80004005);
    }

    // DV AVI source -> Sample Grabber -> AVI Mux -> File Writer: each DIF frame in order goes to the grabber's
    // SampleCB, and what the callback leaves there is written, in the source's AVI type.
    private int PassThrough(Filter source, Filter grabber, Filter writer)
    {
        string frames = writer.FileName + ".dv";
        m_duration = source.Media.Duration;
        using (System.Diagnostics.Process p = Ffmpeg.Start("ffmpeg", new[] { "-v", "error", "-i", source.FileName, "-map", "0:v:0", "-c", "copy", "-f", "rawvideo", "pipe:1" }))
        using (System.IO.FileStream output = System.IO.File.Create(frames))
        {
            System.IO.Stream input = p.StandardOutput.BaseStream;
            byte* buffer = (byte*)Module1.@new(144000u);
            byte[] frame = new byte[144000];
            for (long n = 0; !m_abort && input.ReadAtLeast(frame.AsSpan(0, 80), 80, false) == 80; n++)
            {
                int size = Ffmpeg.DvFrameSize(frame);
                if (input.ReadAtLeast(frame.AsSpan(80, size - 80), size - 80, false) != size - 80)
                {
                    break;
                }
                long time = size == 144000 ? n * 400000L : n * 10010000L / 30L;
                m_position = time;
                frame.AsSpan(0, size).CopyTo(new Span<byte>(buffer, size));
                MediaSample sample = new MediaSample(buffer, size);
                ((delegate*<void*, double, IMediaSample*, int>)Slot(grabber.Callback, 3))(grabber.Callback, time / 1e7, (IMediaSample*)sample.Block);
                sample.Release();
                output.Write(new ReadOnlySpan<byte>(buffer, size));
            }
            Module1.delete(buffer);
            if (m_abort)
            {
                p.Kill();
            }
            p.WaitForExit();
            if (p.ExitCode != 0 && !m_abort)
            {
                return unchecked((int)0x80004005);
            }
        }
        int hr = 0;
        if (!m_abort && source.Pins[0].MediaType == "interleaved")
        {
            using System.IO.FileStream dv = System.IO.File.OpenRead(frames);
            Ffmpeg.WriteType1Avi(dv, writer.FileName);
        }
        else if (!m_abort)
        {
            hr = RunFfmpeg(new List<string> { "-v", "error", "-y", "-nostats", "-f", "dv", "-i", frames, "-i", source.FileName, "-map", "0:v:0", "-map", "1:a?", "-c", "copy", "-f", "avi", writer.FileName });
        }
        System.IO.File.Delete(frames);
        return m_abort ? unchecked((int)0x80004004) : hr;
    }

    protected override void Final()
    {
        Stop();
        foreach (Filter f in m_filters)
        {
            f.Release();
        }
        m_filters.Clear();
    }
}
