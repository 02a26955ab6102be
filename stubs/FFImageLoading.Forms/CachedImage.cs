// Stand-in for Xamarin.FFImageLoading.Forms (package not served here): CachedImage is a plain Forms Image
// (Source/SourceProperty are Image's); the loader's other namespaces that the app names in usings.
// CachedImageRenderer (FFImageLoading.Forms.Platform) is in the Android stand-in.
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        /// <summary>Kept as set; headless, no bitmap is decoded to downsample.</summary>
        public bool DownsampleToViewSize { get; set; }
    }
}

// `using` lines in the app name these namespaces; nothing in them is called.
namespace FFImageLoading { internal static class NamespaceMarker { } }
namespace FFImageLoading.Args { internal static class NamespaceMarker { } }
namespace FFImageLoading.Transformations { internal static class NamespaceMarker { } }
namespace FFImageLoading.Work { internal static class NamespaceMarker { } }
