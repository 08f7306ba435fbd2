// Stand-in for the Windows SDK's GUID definitions (uuids.h, strmif.h, qedit.h, wmsdkidl.h) and the
// DirectShow enums that the library names.
using System;

internal enum _PinDirection
{
    PINDIR_INPUT,
    PINDIR_OUTPUT
}

internal unsafe partial class Module1
{
    private static _GUID Guid(string text)
    {
        Guid g = new Guid(text);
        return *(_GUID*)&g;
    }

    internal static readonly _GUID IID_IUnknown = Guid("00000000-0000-0000-C000-000000000046");
    internal static readonly _GUID CLSID_FilterGraph = Guid("e436ebb3-524f-11ce-9f53-0020af0ba770");
    internal static readonly _GUID IID_IGraphBuilder = Guid("56a868a9-0ad4-11ce-b03a-0020af0ba770");
    internal static readonly _GUID IID_IMediaControl = Guid("56a868b1-0ad4-11ce-b03a-0020af0ba770");
    internal static readonly _GUID IID_IMediaEventEx = Guid("56a868c0-0ad4-11ce-b03a-0020af0ba770");
    internal static readonly _GUID IID_IMediaSeeking = Guid("36b73880-c2c8-11cf-8b46-00805f6cef60");
    internal static readonly _GUID IID_IMediaFilter = Guid("56a86899-0ad4-11ce-b03a-0020af0ba770");
    internal static readonly _GUID IID_IBaseFilter = Guid("56a86895-0ad4-11ce-b03a-0020af0ba770");
    internal static readonly _GUID IID_IObjectWithSite = Guid("fc4801a3-2ba9-11cf-a229-00aa003d7352");
    internal static readonly _GUID CLSID_SampleGrabber = Guid("c1f400a0-3f08-11d3-9f0b-006008039e37");
    internal static readonly _GUID IID_ISampleGrabber = Guid("6b652fff-11fe-4fce-92ad-0266b5d7c78f");
    internal static readonly _GUID IID_ISampleGrabberCB = Guid("0579154a-2b53-4994-b0d0-e773148eff85");
    internal static readonly _GUID CLSID_NullRenderer = Guid("c1f400a4-3f08-11d3-9f0b-006008039e37");
    internal static readonly _GUID CLSID_AviDest = Guid("e2510970-f137-11ce-8b67-00aa00a3f1a6");
    internal static readonly _GUID CLSID_FileWriter = Guid("8596e5f0-0da5-11d0-bd21-00a0c911ce86");
    internal static readonly _GUID IID_IFileSinkFilter = Guid("a2104830-7c70-11cf-8bce-00aa00a3f1a6");
    internal static readonly _GUID IID_IFileSinkFilter2 = Guid("00855b90-ce1b-11d0-bd4f-00a0c911ce86");
    internal static readonly _GUID CLSID_DVVideoEnc = Guid("13aa3650-bb6f-11d0-afb9-00aa00b67a42");
    internal static readonly _GUID CLSID_DVMux = Guid("129d7e40-c10d-11d0-afb9-00aa00b67a42");
    internal static readonly _GUID CLSID_AMTimeline = Guid("78530b75-61f9-11d2-8cad-00a024580902");
    internal static readonly _GUID IID_IAMTimeline = Guid("78530b74-61f9-11d2-8cad-00a024580902");
    internal static readonly _GUID IID_IAMTimelineObj = Guid("78530b77-61f9-11d2-8cad-00a024580902");
    internal static readonly _GUID IID_IAMTimelineGroup = Guid("9eed4f00-b8a6-11d2-8023-00c0df10d434");
    internal static readonly _GUID IID_IAMTimelineComp = Guid("eae58536-622e-11d2-8cad-00a024580902");
    internal static readonly _GUID IID_IAMTimelineTrack = Guid("eae58538-622e-11d2-8cad-00a024580902");
    internal static readonly _GUID IID_IAMTimelineSrc = Guid("78530b79-61f9-11d2-8cad-00a024580902");
    internal static readonly _GUID CLSID_RenderEngine = Guid("64d8a8e0-80a2-11d2-8cf3-00a0c9441e20");
    internal static readonly _GUID IID_IRenderEngine = Guid("6bee3a81-66c9-11d2-918f-00c0df10d434");
    internal static readonly _GUID IID_IAMGraphBuilderCallback = Guid("4995f511-9ddb-4f12-bd3b-f04611807b79");
    internal static readonly _GUID IID_IWMReader = Guid("96406bd6-2b2b-11d3-b36b-00c04f6108ff");
    internal static readonly _GUID IID_IWMReaderAdvanced = Guid("96406bea-2b2b-11d3-b36b-00c04f6108ff");
    internal static readonly _GUID IID_IWMReaderCallback = Guid("96406bd8-2b2b-11d3-b36b-00c04f6108ff");
    internal static readonly _GUID IID_IWMReaderCallbackAdvanced = Guid("96406beb-2b2b-11d3-b36b-00c04f6108ff");
    internal static readonly _GUID IID_IWMProfile = Guid("96406bdb-2b2b-11d3-b36b-00c04f6108ff");
    internal static readonly _GUID IID_IWMHeaderInfo = Guid("96406bda-2b2b-11d3-b36b-00c04f6108ff");
    internal static readonly _GUID IID_IWMStreamConfig = Guid("96406bdc-2b2b-11d3-b36b-00c04f6108ff");
    internal static readonly _GUID IID_IWMStatusCallback = Guid("6d7cdc70-9888-11d3-8edc-00c04f6109cf");
    internal static readonly _GUID MEDIATYPE_Video = Guid("73646976-0000-0010-8000-00aa00389b71");
    internal static readonly _GUID MEDIATYPE_Audio = Guid("73647561-0000-0010-8000-00aa00389b71");
    internal static readonly _GUID MEDIATYPE_Interleaved = Guid("73766169-0000-0010-8000-00aa00389b71");
}
