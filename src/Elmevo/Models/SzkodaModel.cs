/*
 * Mirrors one damage record as it arrives in the tab list of SzkodaLowieckaResponse, with every
 * field as a string, dates included. Two members marked JsonIgnore are computed for display and
 * are never read from or written to JSON. One decides whether the remarks are shown, and the other
 * replaces an all-zero payment date.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Elmevo.Models;

public class SzkodaModel
{
    public string id_szkody { get; set; }

    public string data_zgloszenia_szkody { get; set; }

    public string imie_nazwisko_zglaszajacego { get; set; }
    public string miejsce_szkody { get; set; }
    public string nr_protokolu { get; set; }
    public string data_szacowania_wstepnego { get; set; }
    public string data_zbioru { get; set; }
    public string data_szacowania_ostatecznego { get; set; }
    public string rodzaj_uprawy { get; set; }
    public string gatunek_szkodnika { get; set; }
    public string powierzchnia_ogolna { get; set; }
    public string stopien_zniszczenia { get; set; }
    public string powierzchnia_zredukowana { get; set; }
    public string wysokosc_odszkodowania { get; set; }
    public string data_wyplaty { get; set; }
    public string ulica_rolnika { get; set; }
    public string kod_rolnika { get; set; }
    public string miejscowosc_rolnika { get; set; }
    public string telefon_rolnika { get; set; }

    public string kto_dodal { get; set; }

    public string kiedy_dodal { get; set; }

    public string nr_obw { get; set; }
    public string nr_konta_bankowego { get; set; }
    public string sad { get; set; }
    public string sadwyrok { get; set; }
    public string kom_WODR { get; set; }
    public string kom_KL { get; set; }
    public string kom_POSZK { get; set; }
    public string uwagi { get; set; }
    public string wojewodztwo { get; set; }
    public string powiat { get; set; }
    public string gmina { get; set; }
    public string stan_uprawy { get; set; }
    public string sezon { get; set; }

    /// <summary>
    /// True only when uwagi holds at least one character, so both null and "" hide the remarks.
    /// </summary>
    [JsonIgnore]
    public bool areCommentsVisible => !string.IsNullOrEmpty(uwagi);

    /// <summary>
    /// Any value containing "0000" becomes "-", so "0000-00-00" shows as "-" and other dates pass
    /// through. data_wyplaty must not be null, or reading this throws NullReferenceException.
    /// </summary>
    [JsonIgnore]
    public string dataWyplatyList => data_wyplaty.Contains("0000") ? "-" : data_wyplaty;
}

public class SzkodaLowieckaResponse
{
    public string status { get; set; }

    public IList<SzkodaModel> tab { get; set; }
}
