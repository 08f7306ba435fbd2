using System;

internal unsafe partial class Module1
{
    internal static MyLogger* g_pLogger;

    internal static void WriteLoggerEvent(MyLogger* thisPtr, char* strEvent) => throw new NotImplementedException();

    internal static DllWmv2Avi.FramesInfo* bsz(DllWmv2Avi.FramesInfo* thisPtr) => thisPtr;

    internal static WmvFrameCounter* ConstructFrameCounter(WmvFrameCounter* thisPtr) => throw new NotImplementedException();

    internal static int OpenFrameCounterInput(WmvFrameCounter* thisPtr, char* pwszInputFile, ulong qwMaxDuration) => throw new NotImplementedException();

    internal static void CloseFrameCounter(WmvFrameCounter* thisPtr) => throw new NotImplementedException();

    internal static void DestructFrameCounter(WmvFrameCounter* thisPtr) => throw new NotImplementedException();

    internal static int GetPin(IBaseFilter* pFilter, _PinDirection dirrequired, int iNum, IPin** ppPin) => throw new NotImplementedException();

    internal static int GetFilterFromGraph(IGraphBuilder* pGraph, IBaseFilter** ppFilter) => throw new NotImplementedException();

    internal static void HandleWmvGraphEvent(TrimmerWMV* thisPtr) => throw new NotImplementedException();

    internal static void HandleMpegGraphEvent(TrimmerMPEG* thisPtr) => throw new NotImplementedException();

    internal static void DestructTrimmerWmv(TrimmerWMV* thisPtr) => throw new NotImplementedException();

    internal static void DestructTrimmerMpeg(TrimmerMPEG* thisPtr) => throw new NotImplementedException();

    internal static void DestructTimestampGraph(TimestampGraph* thisPtr) => throw new NotImplementedException();
}
