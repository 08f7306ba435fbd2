// Stand-ins for the COM interfaces of DirectShow (strmif.h, control.h, qedit.h), Windows Media (wmsdkidl.h)
// and OLE that the library names. Each is a struct whose methods carry the SDK's names and HRESULTs and
// hand the call to the stand-in object behind the pointer.

internal unsafe struct IGraphBuilder
{
}

internal unsafe struct IMediaControl
{
}

internal unsafe struct IMediaEventEx
{
}

internal unsafe struct IMediaFilter
{
}

internal unsafe struct IBaseFilter
{
}

internal unsafe struct IPin
{
}

internal unsafe struct IEnumFilters
{
}

internal unsafe struct IFileSinkFilter
{
}

internal unsafe struct IFileSinkFilter2
{
}

internal unsafe struct IObjectWithSite
{
}

internal unsafe struct IAMGraphBuilderCallback
{
}

internal unsafe struct IAMTimelineObj
{
}

internal unsafe struct IAMTimelineGroup
{
}

internal unsafe struct IAMTimelineComp
{
}

internal unsafe struct IAMTimelineTrack
{
}

internal unsafe struct IAMTimelineSrc
{
}

internal unsafe struct ISampleGrabberCB
{
}

internal unsafe struct IWMReader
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
