/*
 * Reads and writes a reply with a status and an array of OdstrzalyValues records. It uses the same
 * record type as EconomicWorkResponse but has no credited-hours total. BalanceConverter.Settings
 * repeats EconomicWorkResponseConverter's options, so both replies parse alike. Changing one set
 * of options does not change the other.
 */
using System.Text.Json;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Globalization;

namespace Elmevo.Models;

public class ShowBalanceResponse
{
    [JsonProperty("status")]
    public string Status { get; set; }

    [JsonProperty("tab")]
    public OdstrzalyValues[] Tab { get; set; }

    public static ShowBalanceResponse FromJson(string json) => JsonConvert.DeserializeObject<ShowBalanceResponse>(json, BalanceConverter.Settings);
}

public static class BalanceSerialize
{
    public static string ToJson(this ShowBalanceResponse self) => JsonConvert.SerializeObject(self, BalanceConverter.Settings);
}

internal static class BalanceConverter
{
    public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
    {
        MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
        DateParseHandling = DateParseHandling.None,
        Converters =
        {
            new IsoDateTimeConverter { DateTimeStyles = DateTimeStyles.AssumeUniversal }
        }
    };
}
