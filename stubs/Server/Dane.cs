// Stand-in for the servers' databases: the data of seed.json, kept in memory for one run of the stand-in.
using System.Globalization;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace Server;

/// <summary>
/// The whole data set (clubs under "kola", adverts, weather records, images ...), read fresh from
/// seed.json; dates written relative to today ("@+3", "@-52y", "@-3 20:00:00") become real dates.
/// </summary>
public class Dane
{
    public static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    static readonly DateTime Epoka = new DateTime(1970, 1, 1);

    public JsonObject Root { get; }

    public Dane(string path)
    {
        Root = (JsonObject)Rozwin(JsonNode.Parse(File.ReadAllText(path)));
        foreach (var kolo in Root["kola"].AsObject())
            foreach (JsonObject w in kolo.Value["wpisy"].AsArray())
            {
                w["str_start_pol"] ??= Sekundy(Czas(w["start_pol"].ToString(), w["godz_start"].ToString()));
                w["str_end_pol"] ??= Sekundy(Czas(w["end_pol"].ToString(), w["godz_end"].ToString()));
            }
    }

    public JsonObject Kolo(string club) => Root["kola"][club] as JsonObject;

    /// <summary>
    /// Seconds from 1970-01-01 of a wall-clock time, Kind ignored (the app's DateTimeService count).
    /// </summary>
    public static long Sekundy(DateTime t) => (long)(t - Epoka).TotalSeconds;

    public static DateTime ZSekund(long s) => Epoka.AddSeconds(s);

    public static long Teraz => Sekundy(DateTime.Now);

    public static string Dzis => DateTime.Now.ToString("yyyy-MM-dd");

    public static DateTime Czas(string data, string godzina) => DateTime.ParseExact(data, "yyyy-MM-dd", Inv) + TimeSpan.Parse(godzina, Inv);

    /// <summary>
    /// The hunting season (1 April to 31 March) that a date falls in, e.g. "2025/2026".
    /// </summary>
    public static string Sezon(DateTime d) => d.Month >= 4 ? $"{d.Year}/{d.Year + 1}" : $"{d.Year - 1}/{d.Year}";

    static readonly Regex Wzgledna = new Regex(@"^@([+-]?\d+)(y?)(.*)$");

    static JsonNode Rozwin(JsonNode n)
    {
        switch (n)
        {
            case JsonObject o:
                foreach (var key in o.Select(p => p.Key).ToList())
                    o[key] = Rozwin(o[key]?.DeepClone());
                return o;
            case JsonArray a:
                for (int i = 0; i < a.Count; i++)
                    a[i] = Rozwin(a[i]?.DeepClone());
                return a;
            case JsonValue v when v.TryGetValue(out string s) && Wzgledna.Match(s) is { Success: true } m:
                int ile = int.Parse(m.Groups[1].Value, Inv);
                var d = m.Groups[2].Value == "y" ? DateTime.Today.AddYears(ile) : DateTime.Today.AddDays(ile);
                return JsonValue.Create(d.ToString("yyyy-MM-dd") + m.Groups[3].Value);
            default:
                return n;
        }
    }
}
