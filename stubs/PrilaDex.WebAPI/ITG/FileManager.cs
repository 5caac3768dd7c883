// Stand-in for the FK engine's ITG interchange (a host program not available here): the FileManager namespace,
// which the module imports (Services/V2026_2/BusinessDocumentMapper.cs) but none of whose types it uses.
namespace PrilaDex.WebAPI.ITGInterchange.Interface.FileManager
{
    internal static class NamespaceMarker
    {
    }
}
