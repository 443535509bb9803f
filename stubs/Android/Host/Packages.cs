// Stand-in for the screen parts of the package stand-ins on Android (maps, AutoSuggestBox, notifications, GPS): how they show and which commands reach them.
namespace AndroidStandIn
{
    static partial class Screens
    {
        static bool AddPackageView(List<Item> items, View view) => false;

        static IEnumerable<string> Extras() => Enumerable.Empty<string>();
    }

    static partial class Commands
    {
        static bool PackageCommand(string verb, string rest) => false;

        static bool TypePackage(Element element, string text) => false;
    }
}
