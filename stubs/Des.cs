// Stand-in for DirectShow Editing Services (qedit.dll): the timeline (IAMTimeline and its groups,
// compositions, tracks and sources) and the render engine that turns it into a graph.
internal unsafe class Timeline : ComObject
{
    protected override bool Has(_GUID* riid) => false;

    public int CreateEmptyNode(IAMTimelineObj** ppObj, int Type) => throw new System.NotImplementedException();

    public int AddGroup(IAMTimelineObj* pGroup) => throw new System.NotImplementedException();
}

internal unsafe class TimelineObj : ComObject
{
    protected override bool Has(_GUID* riid) => false;

    public int SetStartStop(long Start, long Stop) => throw new System.NotImplementedException();

    public int SetMediaType(_AMMediaType* pmt) => throw new System.NotImplementedException();

    public int SetOutputFPS(double FPS) => throw new System.NotImplementedException();

    public int VTrackInsBefore(IAMTimelineObj* pVirtualTrack, int Priority) => throw new System.NotImplementedException();

    public int SrcAdd(IAMTimelineObj* pSource) => throw new System.NotImplementedException();

    public int SetMediaName(char* newVal) => throw new System.NotImplementedException();

    public int SetMediaTimes(long Start, long Stop) => throw new System.NotImplementedException();
}

internal unsafe class RenderEngine : ComObject
{
    protected override bool Has(_GUID* riid) => false;

    public int SetTimelineObject(IAMTimeline* pTimeline) => throw new System.NotImplementedException();

    public int ConnectFrontEnd() => throw new System.NotImplementedException();

    public int GetFilterGraph(IGraphBuilder** ppFG) => throw new System.NotImplementedException();

    public int GetGroupOutputPin(int Group, IPin** ppRenderPin) => throw new System.NotImplementedException();
}

internal unsafe partial class FilterGraph
{
    private int Encode(System.Collections.Generic.List<Filter> chain, Filter writer) => throw new System.NotImplementedException();

    private int PassThrough(Filter source, Filter grabber, Filter writer) => throw new System.NotImplementedException();
}

internal static partial class Ffmpeg
{
    public static bool IsDvType1(string file) => throw new System.NotImplementedException();
}
