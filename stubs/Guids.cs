// Stand-in for the Windows SDK's GUID definitions (uuids.h, strmif.h, qedit.h, wmsdkidl.h) and the
// DirectShow enums that the library names.
internal enum _PinDirection
{
    PINDIR_INPUT,
    PINDIR_OUTPUT
}

internal unsafe partial class Module1
{
    internal static readonly _GUID IID_IUnknown = new _GUID(0x00000000, 0x0000, 0x0000, 0x46000000000000C0);
}
