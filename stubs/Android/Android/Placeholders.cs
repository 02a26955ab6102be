// Stand-in namespaces Android.Media and Android.Webkit: 001_SalesAnywhereDroid only names them in
// using lines, so each holds one empty type so that the namespace exists.
namespace Android.Media { internal static class NamespaceMarker { } }
namespace Android.Webkit { internal static class NamespaceMarker { } }
