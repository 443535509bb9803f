/*
 * Shapes a status plus an array of cash entries, each holding person, amount, description, date,
 * kind and cash number as strings.
 */
using System.Drawing;
using Newtonsoft.Json;

namespace Elmevo.Models;

public class PokazKaseResponse
{
    public string status { get; set; }
    public PokazKaseResponseTable[] tab { get; set; }
}
public class PokazKaseResponseTable
{
    /// <summary>
    /// Excluded from JSON, so it keeps its default until code sets it. It is a
    /// System.Drawing.Color, not the MAUI colour type.
    /// </summary>
    [JsonIgnore]
    public System.Drawing.Color HeaderColor { get; set; }
    public string imie_nazwisko { get; set; }
    public string kwota { get; set; }
    public string opis { get; set; }
    public string data { get; set; }
    public string rodzaj { get; set; }
    public string nr_kasa { get; set; }
}
