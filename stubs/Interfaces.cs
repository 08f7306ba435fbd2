// Stand-ins for the COM interfaces of DirectShow (strmif.h, control.h, qedit.h), DES, Windows Media
// (wmsdkidl.h) and OLE that the library names. Each is a struct whose methods carry the SDK's names and
// HRESULTs and hand the call to the stand-in object behind the pointer; IUnknown's methods are reached
// by casting to IUnknown*. The callback interfaces are the library's own vtables (see DESIGN).

internal unsafe struct IGraphBuilder
{
    public int AddFilter(IBaseFilter* pFilter, char* pName) => ComObject.Of<FilterGraph, IGraphBuilder>(ref this).AddFilter(pFilter, pName);

    public int EnumFilters(IEnumFilters** ppEnum) => ComObject.Of<FilterGraph, IGraphBuilder>(ref this).EnumFilters(ppEnum);

    public int Connect(IPin* ppinOut, IPin* ppinIn) => ComObject.Of<FilterGraph, IGraphBuilder>(ref this).Connect(ppinOut, ppinIn);

    public int AddSourceFilter(char* lpcwstrFileName, char* lpcwstrFilterName, IBaseFilter** ppFilter) => ComObject.Of<FilterGraph, IGraphBuilder>(ref this).AddSourceFilter(lpcwstrFileName, lpcwstrFilterName, ppFilter);
}

/// <summary>
/// Only Run and Stop are carried here. DirectShow's IMediaControl also has Pause, GetState and
/// StopWhenReady, which a caller cannot reach in this stub.
/// </summary>
internal unsafe struct IMediaControl
{
    public int Run() => ComObject.Of<FilterGraph, IMediaControl>(ref this).Run();

    public int Stop() => ComObject.Of<FilterGraph, IMediaControl>(ref this).Stop();
}

internal unsafe struct IMediaEventEx
{
    public int GetEvent(int* lEventCode, int* lParam1, int* lParam2, int msTimeout) => ComObject.Of<FilterGraph, IMediaEventEx>(ref this).GetEvent(lEventCode, lParam1, lParam2, msTimeout);

    public int FreeEventParams(int lEvCode, int lParam1, int lParam2) => ComObject.Of<FilterGraph, IMediaEventEx>(ref this).FreeEventParams(lEvCode, lParam1, lParam2);

    public int SetNotifyWindow(int hwnd, int lMsg, int lInstanceData) => ComObject.Of<FilterGraph, IMediaEventEx>(ref this).SetNotifyWindow(hwnd, lMsg, lInstanceData);
}

internal unsafe struct IMediaSeeking
{
    public int GetDuration(long* pDuration) => ComObject.Of<FilterGraph, IMediaSeeking>(ref this).GetDuration(pDuration);

    public int GetCurrentPosition(long* pCurrent) => ComObject.Of<FilterGraph, IMediaSeeking>(ref this).GetCurrentPosition(pCurrent);

    public int SetPositions(long* pCurrent, uint dwCurrentFlags, long* pStop, uint dwStopFlags) => ComObject.Of<FilterGraph, IMediaSeeking>(ref this).SetPositions(pCurrent, dwCurrentFlags, pStop, dwStopFlags);
}

internal unsafe struct IMediaFilter
{
    public int SetSyncSource(void* pClock) => ComObject.Of<FilterGraph, IMediaFilter>(ref this).SetSyncSource(pClock);
}

internal unsafe struct IObjectWithSite
{
    public int SetSite(IUnknown* pUnkSite) => ComObject.Of<FilterGraph, IObjectWithSite>(ref this).SetSite(pUnkSite);
}

internal unsafe struct IBaseFilter
{
    public int EnumPins(IEnumPins** ppEnum) => ComObject.Of<Filter, IBaseFilter>(ref this).EnumPins(ppEnum);
}

/// <summary>
/// Only Next is carried here. The Skip, Reset and Clone of DirectShow's enumerators are absent, and
/// Next never rewinds, so each enumerator walks its list once.
/// </summary>
internal unsafe struct IEnumPins
{
    public int Next(uint cPins, IPin** ppPins, uint* pcFetched) => ComObject.Of<Enumerator<Pin>, IEnumPins>(ref this).Next(cPins, ppPins, pcFetched);
}

internal unsafe struct IEnumFilters
{
    public int Next(uint cFilters, IBaseFilter** ppFilter, uint* pcFetched) => ComObject.Of<Enumerator<Filter>, IEnumFilters>(ref this).Next(cFilters, ppFilter, pcFetched);
}

/// <summary>
/// IPin here has just QueryDirection and QueryId. The connection and media-type queries of
/// DirectShow's IPin are absent.
/// </summary>
internal unsafe struct IPin
{
    public int QueryDirection(_PinDirection* pPinDir) => ComObject.Of<Pin, IPin>(ref this).QueryDirection(pPinDir);

    public int QueryId(char** Id) => ComObject.Of<Pin, IPin>(ref this).QueryId(Id);
}

internal unsafe struct IFileSinkFilter
{
    public int SetFileName(char* pszFileName, _AMMediaType* pmt) => ComObject.Of<Filter, IFileSinkFilter>(ref this).SetFileName(pszFileName, pmt);
}

internal unsafe struct IFileSinkFilter2
{
    public int SetFileName(char* pszFileName, _AMMediaType* pmt) => ComObject.Of<Filter, IFileSinkFilter2>(ref this).SetFileName(pszFileName, pmt);

    public int SetMode(uint dwFlags) => ComObject.Of<Filter, IFileSinkFilter2>(ref this).SetMode(dwFlags);
}

internal unsafe struct ISampleGrabber
{
    public int SetCallback(ISampleGrabberCB* pCallback, int WhichMethodToCallback) => ComObject.Of<Filter, ISampleGrabber>(ref this).SetCallback(pCallback, WhichMethodToCallback);
}

internal unsafe struct IMediaSample
{
    public int GetPointer(byte** ppBuffer) => ComObject.Of<MediaSample, IMediaSample>(ref this).GetPointer(ppBuffer);

    public int GetActualDataLength() => ComObject.Of<MediaSample, IMediaSample>(ref this).GetActualDataLength();
}

internal unsafe struct IAMTimeline
{
    public int CreateEmptyNode(IAMTimelineObj** ppObj, int Type) => ComObject.Of<Timeline, IAMTimeline>(ref this).CreateEmptyNode(ppObj, Type);

    public int AddGroup(IAMTimelineObj* pGroup) => ComObject.Of<Timeline, IAMTimeline>(ref this).AddGroup(pGroup);
}

internal unsafe struct IAMTimelineObj
{
    public int SetStartStop(long Start, long Stop) => ComObject.Of<TimelineObj, IAMTimelineObj>(ref this).SetStartStop(Start, Stop);
}

internal unsafe struct IAMTimelineGroup
{
    public int SetMediaType(_AMMediaType* pmt) => ComObject.Of<TimelineObj, IAMTimelineGroup>(ref this).SetMediaType(pmt);

    public int SetOutputFPS(double FPS) => ComObject.Of<TimelineObj, IAMTimelineGroup>(ref this).SetOutputFPS(FPS);
}

internal unsafe struct IAMTimelineComp
{
    public int VTrackInsBefore(IAMTimelineObj* pVirtualTrack, int Priority) => ComObject.Of<TimelineObj, IAMTimelineComp>(ref this).VTrackInsBefore(pVirtualTrack, Priority);
}

internal unsafe struct IAMTimelineTrack
{
    public int SrcAdd(IAMTimelineObj* pSource) => ComObject.Of<TimelineObj, IAMTimelineTrack>(ref this).SrcAdd(pSource);
}

internal unsafe struct IAMTimelineSrc
{
    public int SetMediaName(char* newVal) => ComObject.Of<TimelineObj, IAMTimelineSrc>(ref this).SetMediaName(newVal);

    public int SetMediaTimes(long Start, long Stop) => ComObject.Of<TimelineObj, IAMTimelineSrc>(ref this).SetMediaTimes(Start, Stop);
}

internal unsafe struct IRenderEngine
{
    public int SetTimelineObject(IAMTimeline* pTimeline) => ComObject.Of<RenderEngine, IRenderEngine>(ref this).SetTimelineObject(pTimeline);

    public int ConnectFrontEnd() => ComObject.Of<RenderEngine, IRenderEngine>(ref this).ConnectFrontEnd();

    public int GetFilterGraph(IGraphBuilder** ppFG) => ComObject.Of<RenderEngine, IRenderEngine>(ref this).GetFilterGraph(ppFG);

    public int GetGroupOutputPin(int Group, IPin** ppRenderPin) => ComObject.Of<RenderEngine, IRenderEngine>(ref this).GetGroupOutputPin(Group, ppRenderPin);
}

internal unsafe struct IWMReader
{
    public int Open(char* pwszURL, IWMReaderCallback* pCallback, void* pvContext) => ComObject.Of<WMReader, IWMReader>(ref this).Open(pwszURL, pCallback, pvContext);

    public int Close() => ComObject.Of<WMReader, IWMReader>(ref this).Close();

    public int Start(ulong cnsStart, ulong cnsDuration, float fRate, void* pvContext) => ComObject.Of<WMReader, IWMReader>(ref this).Start(cnsStart, cnsDuration, fRate, pvContext);

    public int Stop() => ComObject.Of<WMReader, IWMReader>(ref this).Stop();
}

internal unsafe struct IWMReaderAdvanced
{
    public int SetUserProvidedClock(int fUserClock) => ComObject.Of<WMReader, IWMReaderAdvanced>(ref this).SetUserProvidedClock(fUserClock);

    public int DeliverTime(ulong cnsTime) => ComObject.Of<WMReader, IWMReaderAdvanced>(ref this).DeliverTime(cnsTime);

    public int SetReceiveStreamSamples(ushort wStreamNum, int fReceiveStreamSamples) => ComObject.Of<WMReader, IWMReaderAdvanced>(ref this).SetReceiveStreamSamples(wStreamNum, fReceiveStreamSamples);
}

internal unsafe struct IWMProfile
{
    public int GetStreamCount(uint* pcStreams) => ComObject.Of<WMReader, IWMProfile>(ref this).GetStreamCount(pcStreams);

    public int GetStream(uint dwStreamIndex, IWMStreamConfig** ppConfig) => ComObject.Of<WMReader, IWMProfile>(ref this).GetStream(dwStreamIndex, ppConfig);
}

internal unsafe struct IWMStreamConfig
{
    public int GetStreamType(_GUID* pguidStreamType) => ComObject.Of<WMStreamConfig, IWMStreamConfig>(ref this).GetStreamType(pguidStreamType);

    public int GetStreamNumber(ushort* pwStreamNum) => ComObject.Of<WMStreamConfig, IWMStreamConfig>(ref this).GetStreamNumber(pwStreamNum);
}

internal unsafe struct IWMHeaderInfo
{
    public int GetAttributeByName(ushort* pwStreamNum, char* pszName, int* pType, byte* pValue, ushort* pcbLength) => ComObject.Of<WMReader, IWMHeaderInfo>(ref this).GetAttributeByName(pwStreamNum, pszName, pType, pValue, pcbLength);
}

internal unsafe struct IAMGraphBuilderCallback
{
}

internal unsafe struct ISampleGrabberCB
{
}

internal unsafe struct IWMReaderCallback
{
}

internal unsafe struct IWMReaderCallbackAdvanced
{
}

internal unsafe struct IWMStatusCallback
{
}

internal unsafe struct INSSBuffer
{
}

internal unsafe struct IMoniker
{
}

internal unsafe struct IRunningObjectTable
{
}
