/*
 * Holds permit orders and their per-species counts, plus read-only helpers that turn the raw
 * string fields into display text and a colour. PozostaloColor and PozostaloString both read
 * PozostaloInt, which parses Pozostalo on every access. Pozostalo must therefore always hold an
 * integer string before any of these helpers is read.
 */
using System;
using System.Drawing;
using Newtonsoft.Json;

namespace Elmevo.Models;

/// <summary>
/// Zamowienie na odstrzaly
/// </summary>
public class OdstrzalyModel {
   
    public string status { get; set; }
    public OdstrzalyTabValues[] tab { get; set; }
}

public class OdstrzalyTabValues {
    public string id_odst { get; set; }
    public string nr_odst { get; set; }
    public string imie_nazwisko { get; set; }
    public string nr_obw { get; set; }
    public string data_wydania_odstrzalu { get; set; }
    public string data_waznosci { get; set; }
    public string data_waznosci_przedluzenie { get; set; }
    /// <summary>
    /// Replaces the all-zero date marker with text. "0000-00-00" gives "Nie przedłużano", any other
    /// value passes through unchanged, and null gives an empty string.
    /// </summary>
    public string data_waznosci_przedluzenieString => data_waznosci_przedluzenie?.Replace("0000-00-00", "Nie przedłużano") ?? "";
    public OdstrzalItem[] Odstrzal { get; set; }
}

public class OdstrzalItems {
    public string status { get; set; }
    public OdstrzalItem[] tab { get; set; }
}

public class OdstrzalItem {
    public string Gatunek { get; set; }
    public string Ilosc_w_dokumencie { get; set; }
    public string Wykonano { get; set; }
    public string Pozostalo { get; set; }

    /// <summary>
    /// Parsed again on each access. A null value throws ArgumentNullException and non-numeric text
    /// throws FormatException.
    /// </summary>
    public int PozostaloInt => int.Parse(Pozostalo);
    public string Ilosc_w_dokumencieString => this.Ilosc_w_dokumencie + " szt";
    /// <summary>
    /// Dashes become spaces before the unit is added, so "-" gives "  szt" and "5" gives "5 szt".
    /// Wykonano must not be null when this is read.
    /// </summary>
    public string WykonanoString => this.Wykonano.Replace('-', ' ') + " szt";

    /// <summary>
    /// Negative remainders get one colour and zero or above get the other, matching the two texts
    /// that PozostaloString produces.
    /// </summary>
    public Microsoft.Maui.Graphics.Color PozostaloColor {
        get {
            if (PozostaloInt < 0)
                return Microsoft.Maui.Graphics.Color.FromArgb("#f0b2be");

            return Microsoft.Maui.Graphics.Color.FromArgb("#336633");
        }
    }

    /// <summary>
    /// Math.Abs drops the sign, so Pozostalo "-2" gives "Przekroczono o: 2 szt", while "3" gives "3
    /// szt" and "0" gives "0 szt".
    /// </summary>
    public string PozostaloString {
        get {
            if (PozostaloInt < 0) {
                return $"Przekroczono o: {Math.Abs(PozostaloInt)} szt";
            }
            return $"{PozostaloInt} szt";
        }
    }
}
