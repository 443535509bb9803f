// Stand-in for the Maui.GoogleMaps package: BitmapDescriptor and BitmapDescriptorFactory (an image from the app's bundle or drawn from a view).
namespace Maui.GoogleMaps;

public sealed class BitmapDescriptor
{
    internal BitmapDescriptor(string bundleName, Func<View> viewFactory)
    {
        BundleName = bundleName;
        ViewFactory = viewFactory;
    }

    // The bundle image's name, or null for an image drawn from a view.
    public string BundleName { get; }
    // Makes the view the image is drawn from, or null for a bundle image.
    public Func<View> ViewFactory { get; }

    public override string ToString() => BundleName ?? "view";
}

public static class BitmapDescriptorFactory
{
    public static BitmapDescriptor FromBundle(string bundleName) => new BitmapDescriptor(bundleName, null);

    public static BitmapDescriptor FromView(Func<View> createView) => new BitmapDescriptor(null, createView);
}
