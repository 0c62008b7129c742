// Stand-in for Plugin.Media (not served here): the camera and photo library of the platform. The platform
// (here the phone) sets Current to its own camera.
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; set; }
    }
}
