using System;

internal unsafe partial class Module1
{

    internal static void DestructTimestampGraph(TimestampGraph* thisPtr) => throw new NotImplementedException();
}
