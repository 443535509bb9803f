/*
 * Holds the fields of a damage report entry form and derives from BaseViewModel so that bindings
 * can hear about changes. Only MiejsceZamieszkania, Telefon, the three dates and the two
 * representatives call RaisePropertyChanged. The other properties are plain auto-properties, so
 * setting them from code does not refresh a bound view. The notifying setters raise the notice
 * even when the new value equals the old one.
 */
using System;
using Elmevo.ViewModels;

namespace Elmevo.Models;

public class SzkodaLowieckaModel : BaseViewModel
{
    private string _tel;
    private string _zamieszk;
    /// <summary>
    /// The three date backing fields share one declaration and are only reached through their
    /// notifying properties.
    /// </summary>
    private DateTime _dataZgloszenia, _dataOgledzin, _dataZbioru;
    private string _przedstawicielPoszkodowanego;
    private string _przedstawicielDzierzawcy;

    /// <summary>
    /// All three dates start at DateTime.Now, which is local time including the time of day. They
    /// are set through the properties, so change notices already fire during construction.
    /// </summary>
    public SzkodaLowieckaModel() {
        DataZgloszenia = DateTime.Now;
        DataOgledzin = DateTime.Now;
        DataZbioru = DateTime.Now;
    }

    public string KodRolnika { get; set; }
    public string UlicaRolnika { get; set; }
    public string Wojewodztwo { get; set; }
    public string Powiat { get; set; }
    public string Obwod { get; set; }
    public string Gmina { get; set; }
    public string MiejsceSzkody { get; set; }
    public string ImieNazwisko { get; set; }

    public string MiejsceZamieszkania {
        get => _zamieszk;
        set {
            _zamieszk = value;
            RaisePropertyChanged(nameof(MiejsceZamieszkania));
        }
    }

    public string Telefon {
        get => _tel;
        set {
            _tel = value;
            RaisePropertyChanged(nameof(Telefon));
        }
    }

    public DateTime DataZgloszenia {
        get => _dataZgloszenia;
        set {
            _dataZgloszenia = value;
            RaisePropertyChanged(nameof(DataZgloszenia));
        }
    }

    public DateTime DataZbioru {
        get => _dataZbioru;
        set {
            _dataZbioru = value;
            RaisePropertyChanged(nameof(DataZbioru));
        }
    }

    public DateTime DataOgledzin {
        get => _dataOgledzin;
        set {
            _dataOgledzin = value;
            RaisePropertyChanged(nameof(DataOgledzin));
        }
    }

    /// <summary>
    /// Unlike the other two representatives, this one has no backing field and raises no change
    /// notice.
    /// </summary>
    public string PrzedstawicielWojewodztwa { get; set; }

    public string PrzedstawicielDzierzawcy {
        get => _przedstawicielDzierzawcy;
        set {
            _przedstawicielDzierzawcy = value;
            RaisePropertyChanged(nameof(PrzedstawicielDzierzawcy));
        }
    }

    public string PrzedstawicielPoszkodowanego {
        get => _przedstawicielPoszkodowanego;
        set {
            _przedstawicielPoszkodowanego = value;
            RaisePropertyChanged(nameof(PrzedstawicielPoszkodowanego));
        }
    }

    public string GatunekZwierzyny { get; set; }
    public string RodzajUprawy { get; set; }
    public string StanIJakosc { get; set; }
    public string ObszarUprawy { get; set; }
    public string SzacunkowyUszkodzonyObszar { get; set; }
    public string SzacunkowyUszkodzonyProcent { get; set; }
    public string Zastrzezenia { get; set; }
}
