// Stand-in for the Microsoft.AppCenter.Crashes package: Crashes.TrackError, which writes the error to standard error.
namespace Microsoft.AppCenter.Crashes;

public static class Crashes
{
    public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
    {
        var text = "AppCenter Crashes: " + exception;
        if (properties != null && properties.Count > 0)
            text += Environment.NewLine + string.Join(Environment.NewLine, properties.Select(p => "  " + p.Key + " = " + p.Value));
        Console.Error.WriteLine(text);
    }
}
