// Stand-in for Plugin.Connectivity (not served here): the app only imports the namespace; nothing in it is used.
namespace Plugin.Connectivity
{
    internal static class NamespaceAnchor
    {
    }
}
