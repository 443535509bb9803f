/*
 * Maps a JSON reply that holds a status, an array of per-person work records and a total of
 * credited hours onto Newtonsoft.Json types, and back again. FromJson and the ToJson extension
 * both pass the same Settings object, so reading and writing follow one configuration. Every
 * record field is a string, so amounts, hours and dates arrive as text and callers must parse
 * them.
 */
using System.Text.Json;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Globalization;
using Color = Microsoft.Maui.Graphics.Color;


namespace Elmevo.Models;


public class EconomicWorkResponse
{
    [JsonProperty("status")]
    public string Status { get; set; }

    [JsonProperty("tab")]
    public OdstrzalyValues[] Tab { get; set; }

    /// <summary>
    /// This is the only numeric member, so Newtonsoft converts this JSON value to a double during
    /// FromJson and callers get the total without parsing.
    /// </summary>
    [JsonProperty("IloscZaliczonychGodzin")]
    public double  IloscZaliczonychGodzin { get; set; }

    public static EconomicWorkResponse FromJson(string json) => JsonConvert.DeserializeObject<EconomicWorkResponse>(json, EconomicWorkResponseConverter.Settings);
}

/// <summary>
/// One work record. ShowBalanceResponse reuses this type for its tab array, so a change here alters
/// both replies.
/// </summary>
public class OdstrzalyValues
{
    [JsonProperty("id_pracy")]
    public string IdPracy { get; set; }

    [JsonProperty("imie_nazwisko")]
    public string ImieNazwisko { get; set; }

    [JsonProperty("data_wykonania")]
    public string DataWykonania { get; set; }

    [JsonProperty("nr_obw")]
    public string NrObw { get; set; }

    [JsonProperty("opis")]
    public string Opis { get; set; }

    [JsonProperty("ilosc_godzin")]
    public string IloscGodzin { get; set; }

    [JsonProperty("wartosc_prac")]
    public string WartoscPrac { get; set; }

    [JsonProperty("zatwierdzil")]
    public string Zatwierdzil { get; set; }

    [JsonProperty("kto_dodal")]
    public string KtoDodal { get; set; }

    [JsonProperty("kiedy_dodal")]
    public string KiedyDodal { get; set; }

    [JsonProperty("status")]
    public string Status { get; set; }

    [JsonProperty("sezon")]
    public string Sezon { get; set; }

    [JsonProperty("mysliwy")]
    public string Mysliwy { get; set; }

    [JsonProperty("saldo")]
    public string Saldo { get; set; }
}

public static class EconomicWorkResponseSerialize
{
    public static string ToJson(this EconomicWorkResponse self) => JsonConvert.SerializeObject(self, EconomicWorkResponseConverter.Settings);
}

internal static class EconomicWorkResponseConverter
{
    /// <summary>
    /// DateParseHandling.None keeps date-looking strings as plain text instead of turning them into
    /// DateTime values. MetadataPropertyHandling.Ignore stops keys such as $type or $id from
    /// getting special handling. The ISO converter acts only on DateTime members, and none are
    /// declared in these types.
    /// </summary>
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
