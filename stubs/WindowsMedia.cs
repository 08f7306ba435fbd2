// Stand-in for the Windows Media Format SDK's reader (wmvcore.dll: WMCreateReader, IWMReader).
internal unsafe partial class Module1
{
    public static partial int WMCreateReader(IUnknown* param1, uint dwRights, IWMReader** ppReader) => throw new System.NotImplementedException();
}
