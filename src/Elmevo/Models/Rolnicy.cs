/*
 * Holds a status and an array of farmer contact records: name, street, postal code, town and
 * phone, all as plain strings.
 */
namespace Elmevo.Models;

public class Rolnicy
{
    public string status { get; set; }
    public RolnicyTab[] tab { get; set; }
}

public class RolnicyTab
{
    public string imie_nazwisko_zglaszajacego { get; set; }
    public string ulica_rolnika { get; set; }
    public string kod_rolnika { get; set; }
    public string miejscowosc_rolnika { get; set; }
    public string telefon_rolnika { get; set; }
}
