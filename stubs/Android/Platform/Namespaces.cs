// Stand-in for Android namespaces that the app's files import but take nothing from (Android.Locations, Android.Webkit, Android.Gms.Common, AndroidX.Core.App, Xamarin.Android.Net).
namespace Android.Locations { class NamespaceMarker { } }
namespace Android.Webkit { class NamespaceMarker { } }
namespace Android.Gms.Common { class NamespaceMarker { } }
namespace AndroidX.Core.App { class NamespaceMarker { } }
namespace Xamarin.Android.Net { class NamespaceMarker { } }
