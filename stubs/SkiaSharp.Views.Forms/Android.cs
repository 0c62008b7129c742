// Stand-in for SkiaSharp.Views.Android (not served here): only the namespace, which a shared file imports.
namespace SkiaSharp.Views.Android
{
	static class NamespaceMarker
	{
	}
}
