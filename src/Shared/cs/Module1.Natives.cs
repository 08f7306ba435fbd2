using System;

internal unsafe partial class Module1
{
    internal static void HandleWmvGraphEvent(TrimmerWMV* thisPtr) => throw new NotImplementedException();

    internal static void HandleMpegGraphEvent(TrimmerMPEG* thisPtr) => throw new NotImplementedException();

    internal static void DestructTrimmerWmv(TrimmerWMV* thisPtr) => throw new NotImplementedException();

    internal static void DestructTrimmerMpeg(TrimmerMPEG* thisPtr) => throw new NotImplementedException();

    internal static void DestructTimestampGraph(TimestampGraph* thisPtr) => throw new NotImplementedException();
}
