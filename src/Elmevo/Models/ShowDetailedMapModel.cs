/*
 * Parses a reply that gives a map centre and zoom level, keeping LAT, LON and powiekszenie_mapy as
 * strings, so callers must parse the coordinates themselves. FromJson and the ToJson extension
 * share Converter.Settings. Those settings turn off date parsing and metadata handling, as in the
 * other reply types.
 */
using System.Text.Json;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Globalization;

namespace Elmevo.Models;

public class ShowDetailedMapModel
{
    [JsonProperty("status")]
    public string Status { get; set; }

    /// <summary>
    /// The JSON keys are upper-case "LAT" and "LON" while the properties are Lat and Lon. These
    /// attributes bridge the difference in both directions.
    /// </summary>
    [JsonProperty("LAT")]
    public string Lat { get; set; }

    [JsonProperty("LON")]
    public string Lon { get; set; }

    [JsonProperty("powiekszenie_mapy")]
    public string PowiekszenieMapy { get; set; }

    public static ShowDetailedMapModel FromJson(string json) => JsonConvert.DeserializeObject<ShowDetailedMapModel>(json, Converter.Settings);
}

public static class Serialize
{
    public static string ToJson(this ShowDetailedMapModel self) => JsonConvert.SerializeObject(self, Converter.Settings);
}

internal static class Converter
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
