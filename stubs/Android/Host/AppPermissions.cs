// Stand-in for Android's per-app permission settings: the user switches a permission group off or on (`permission location off`); the app's permission requests read it.
namespace AndroidStandIn
{
    public static class AppPermissions
    {
        static readonly HashSet<string> Off = new();

        // A switched-off group is denied without asking, as Android does after "Nie zezwalaj".
        public static bool Granted(string group) => group == null || !Off.Contains(group);

        internal static void Set(string group, bool on)
        {
            if (on)
                Off.Remove(group);
            else
                Off.Add(group);
        }

        internal static void Reset() => Off.Clear();
    }
}
