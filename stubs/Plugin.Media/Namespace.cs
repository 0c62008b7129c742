// Stand-in for Plugin.Media (not served here): the app only imports the namespaces; nothing in them is used.
namespace Plugin.Media
{
    internal static class NamespaceAnchor
    {
    }
}

namespace Plugin.Media.Abstractions
{
    internal static class NamespaceAnchor
    {
    }
}
