// Stand-in for ImageCircle.Forms.Plugin (not served here): only the namespace, which a page imports.
namespace ImageCircle.Forms.Plugin.Abstractions
{
	static class NamespaceMarker
	{
	}
}
