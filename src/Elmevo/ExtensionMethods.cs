namespace Elmevo;

public static class ExtensionMethods
{
    /// <summary>
    /// Rounds to whole units (degrees of the compass heading).
    /// </summary>
    public static double RoundOff(this double value)
    {
        return Math.Round(value);
    }
}
