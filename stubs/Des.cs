// Stand-in for DirectShow Editing Services (qedit.dll): the timeline (IAMTimeline with its groups,
// tracks and sources) and the render engine, whose front end is a graph with one output pin per group.
// When that graph runs, it encodes the sources of the first group's tracks in timeline order.
using System.Collections.Generic;

internal unsafe class Timeline : ComObject
{
    public readonly List<TimelineObj> Groups = new List<TimelineObj>();

    protected override bool Has(_GUID* riid) => Is(riid, Module1.IID_IAMTimeline);

    public int CreateEmptyNode(IAMTimelineObj** ppObj, int Type)
    {
        *(int*)ppObj = (int)new TimelineObj(Type).Block;
        return 0;
    }

    public int AddGroup(IAMTimelineObj* pGroup)
    {
        TimelineObj group = Of<TimelineObj>(pGroup);
        if (group.Type != 128)
        {
            return unchecked((int)0x80070057);
        }
        group.AddRef();
        Groups.Add(group);
        return 0;
    }

    protected override void Final()
    {
        foreach (TimelineObj group in Groups)
        {
            group.Release();
        }
    }
}

internal unsafe class TimelineObj : ComObject
{
    // TIMELINE_MAJOR_TYPE: 1 composite, 2 track, 4 source, 128 group.
    public readonly int Type;
    public readonly List<TimelineObj> Children = new List<TimelineObj>();
    public long Start;
    public long Stop;
    public string MediaName;
    public long MediaStart;
    public long MediaStop;
    public bool Audio;
    public double Fps = 25.0;

    public TimelineObj(int type) => Type = type;

    protected override bool Has(_GUID* riid) => Is(riid, Module1.IID_IAMTimelineObj)
        || (Type == 128 && Is(riid, Module1.IID_IAMTimelineGroup))
        || ((Type == 128 || Type == 1) && Is(riid, Module1.IID_IAMTimelineComp))
        || (Type == 2 && Is(riid, Module1.IID_IAMTimelineTrack))
        || (Type == 4 && Is(riid, Module1.IID_IAMTimelineSrc));

    public int SetStartStop(long Start, long Stop)
    {
        this.Start = Start;
        this.Stop = Stop;
        return 0;
    }

    /// <summary>
    /// This stub keeps only whether the major type is audio. The real IAMTimelineGroup stores the
    /// whole media type, which GetMediaType later returns.
    /// </summary>
    public int SetMediaType(_AMMediaType* pmt)
    {
        _GUID audio = Module1.MEDIATYPE_Audio;
        Audio = Module1.IsEqualGUID(&pmt->majortype, &audio) != 0;
        return 0;
    }

    public int SetOutputFPS(double FPS)
    {
        Fps = FPS;
        return 0;
    }

    private int Insert(IAMTimelineObj* pObj, int type)
    {
        TimelineObj child = Of<TimelineObj>(pObj);
        if ((child.Type & type) == 0)
        {
            return unchecked((int)0x80070057);
        }
        child.AddRef();
        Children.Add(child);
        return 0;
    }

    /// <summary>
    /// This stub ignores Priority and always appends. The real VTrackInsBefore inserts at that
    /// priority's position, and only -1 means the end.
    /// </summary>
    public int VTrackInsBefore(IAMTimelineObj* pVirtualTrack, int Priority) => Insert(pVirtualTrack, 3);

    public int SrcAdd(IAMTimelineObj* pSource) => Insert(pSource, 4);

    public int SetMediaName(char* newVal)
    {
        MediaName = new string(newVal);
        return 0;
    }

    public int SetMediaTimes(long Start, long Stop)
    {
        MediaStart = Start;
        MediaStop = Stop;
        return 0;
    }

    // The sources below this node in timeline order.
    public List<TimelineObj> Sources()
    {
        List<TimelineObj> sources = new List<TimelineObj>();
        foreach (TimelineObj child in Children)
        {
            if (child.Type == 4)
            {
                sources.Add(child);
            }
            else
            {
                sources.AddRange(child.Sources());
            }
        }
        sources.Sort((a, b) => a.Start.CompareTo(b.Start));
        return sources;
    }

    protected override void Final()
    {
        foreach (TimelineObj child in Children)
        {
            child.Release();
        }
    }
}

internal unsafe class RenderEngine : ComObject
{
    private Timeline m_timeline;
    private FilterGraph m_graph;
    private Filter m_frontEnd;

    protected override bool Has(_GUID* riid) => Is(riid, Module1.IID_IRenderEngine);

    public int SetTimelineObject(IAMTimeline* pTimeline)
    {
        m_timeline?.Release();
        m_timeline = Of<Timeline>(pTimeline);
        m_timeline.AddRef();
        return 0;
    }

    /// <summary>
    /// This stub builds no source, decoder or effect filters: the front end is one filter with an
    /// output pin per group, named and typed from the group. The real render engine builds the full
    /// front-end graph from the timeline's sources.
    /// </summary>
    public int ConnectFrontEnd()
    {
        if (m_timeline == null || m_timeline.Groups.Count == 0)
        {
            return unchecked((int)0x80004005);
        }
        m_graph ??= new FilterGraph();
        m_frontEnd = new Filter("render") { Timeline = m_timeline };
        foreach (TimelineObj group in m_timeline.Groups)
        {
            m_frontEnd.AddPin(_PinDirection.PINDIR_OUTPUT, "Output " + m_frontEnd.Pins.Count, group.Audio ? "audio" : "video");
        }
        m_graph.Add(m_frontEnd);
        m_frontEnd.Release();
        return 0;
    }

    public int GetFilterGraph(IGraphBuilder** ppFG)
    {
        *(int*)ppFG = 0;
        if (m_graph == null)
        {
            return unchecked((int)0x80004005);
        }
        m_graph.AddRef();
        *(int*)ppFG = (int)m_graph.Block;
        return 0;
    }

    public int GetGroupOutputPin(int Group, IPin** ppRenderPin)
    {
        *(int*)ppRenderPin = 0;
        if (m_frontEnd == null || Group < 0 || Group >= m_frontEnd.Pins.Count)
        {
            return unchecked((int)0x80070057);
        }
        m_frontEnd.Pins[Group].AddRef();
        *(int*)ppRenderPin = (int)m_frontEnd.Pins[Group].Block;
        return 0;
    }

    protected override void Final()
    {
        m_graph?.Release();
        m_timeline?.Release();
    }
}
