/*
 * String extension methods that cut text around marker strings and return an empty string instead
 * of throwing when a marker is missing.
 */
using System;
namespace Elmevo.Utils{
public static class StringHelper
{
    /// <summary>
    /// Uses the first a and the last b. For "x[a]b[c]y" with "[" and "]", positions 1 and 7 give
    /// "a]b[c". A missing or overlapping marker gives "".
    /// </summary>
    public static string Between(this string value, string a, string b)
    {
        int posA = value.IndexOf(a);
        int posB = value.LastIndexOf(b);
        if (posA == -1)
        {
            return "";
        }
        if (posB == -1)
        {
            return "";
        }
        int adjustedPosA = posA + a.Length;
        if (adjustedPosA >= posB)
        {
            return "";
        }
        return value.Substring(adjustedPosA, posB - adjustedPosA);
    }
    public static string Before(this string value, string a)
    {
        int posA = value.IndexOf(a);
        if (posA == -1)
        {
            return "";
        }
        return value.Substring(0, posA);
    }
    public static string After(this string value, string a)
    {
        // Uses the last match, so a marker at the very end yields "".
        int posA = value.LastIndexOf(a);
        if (posA == -1)
        {
            return "";
        }
        int adjustedPosA = posA + a.Length;
        if (adjustedPosA >= value.Length)
        {
            return "";
        }
        return value.Substring(adjustedPosA);
    }
}
}
