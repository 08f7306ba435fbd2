// Stand-in for DirectShow (quartz.dll, qedit.dll): the Filter Graph Manager with its IGraphBuilder,
// IMediaControl, IMediaEventEx, IMediaSeeking, IMediaFilter and IObjectWithSite, the filters the library
// adds (file source, Sample Grabber, Null Renderer, DV Video Encoder, DV Mux, AVI Mux, File Writer) and
// their pins. It keeps the graph the library builds; Run reads it and does the work with ffmpeg on a
// thread of its own, and events go to the window set with SetNotifyWindow as its message.
using System;
using System.Collections.Generic;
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
        char* id = (char*)Module1.@new((uint)(this.Id.Length * 2 + 2));
        fixed (char* s = this.Id)
        {
            Module1.lstrcpynW(id, s, this.Id.Length + 1);
        }
        *(int*)Id = (int)id;
        return 0;
    }
}

internal unsafe class EnumPins : ComObject
{
    private readonly List<Pin> m_pins;
    private int m_next;

    public EnumPins(List<Pin> pins) => m_pins = new List<Pin>(pins);

    protected override bool Has(_GUID* riid) => false;

    public int Next(uint cPins, IPin** ppPins, uint* pcFetched)
    {
        uint n = 0;
        for (; n < cPins && m_next < m_pins.Count; n++, m_next++)
        {
            m_pins[m_next].AddRef();
            ((int*)ppPins)[n] = (int)m_pins[m_next].Block;
        }
        if (pcFetched != null)
        {
            *pcFetched = n;
        }
        return n == cPins ? 0 : 1;
    }
}

internal unsafe class EnumFilters : ComObject
{
    private readonly List<Filter> m_filters;
    private int m_next;

    public EnumFilters(List<Filter> filters) => m_filters = new List<Filter>(filters);

    protected override bool Has(_GUID* riid) => false;

    public int Next(uint cFilters, IBaseFilter** ppFilter, uint* pcFetched)
    {
        uint n = 0;
        for (; n < cFilters && m_next < m_filters.Count; n++, m_next++)
        {
            m_filters[m_next].AddRef();
            ((int*)ppFilter)[n] = (int)m_filters[m_next].Block;
        }
        if (pcFetched != null)
        {
            *pcFetched = n;
        }
        return n == cFilters ? 0 : 1;
    }
}

internal unsafe class Filter : ComObject
{
    public readonly string Kind;
    public readonly List<Pin> Pins = new List<Pin>();
    public FilterGraph Graph;
    public string FileName;
    public Ffmpeg.Media Media;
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
        *(int*)ppEnum = (int)new EnumPins(Pins).Block;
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

    public int SetMode(uint dwFlags) => 0;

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

    internal static nint Slot(void* itf, int n) => ((nint*)(nint)(*(int*)itf))[n];

    public void Add(Filter filter)
    {
        filter.AddRef();
        filter.Graph = this;
        m_filters.Add(filter);
    }

    public int AddFilter(IBaseFilter* pFilter, char* pName)
    {
        Add(Of<Filter>(pFilter));
        return 0;
    }

    public int AddSourceFilter(char* lpcwstrFileName, char* lpcwstrFilterName, IBaseFilter** ppFilter)
    {
        *(int*)ppFilter = 0;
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
        *(int*)ppEnum = (int)new EnumFilters(m_filters).Block;
        return 0;
    }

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
        *pDuration = Math.Min(m_stop, m_duration) - m_start;
        return 0;
    }

    public int GetCurrentPosition(long* pCurrent)
    {
        *pCurrent = m_position;
        return 0;
    }

    public int SetPositions(long* pCurrent, uint dwCurrentFlags, long* pStop, uint dwStopFlags)
    {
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
