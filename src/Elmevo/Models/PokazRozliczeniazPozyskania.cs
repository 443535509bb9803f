/*
 * Holds a status and an array of game-harvest settlement rows. Every value is a string, including
 * mass, price, refund and the carcass and refund values, so any arithmetic needs parsing by the
 * caller first.
 */
namespace Elmevo.Models;

public class PokazRozliczeniazPozyskaniaModel
{
    public string status { get; set; }
    public PokazRozliczeniazPozyskaniaValues[] tab { get; set; }
}

public class PokazRozliczeniazPozyskaniaValues
{
    public string id_book { get; set; }
    public string NazwiskoImie { get; set; }
    public string DataPozyskania { get; set; }
    public string Ryczalt { get; set; }
    public string NrObwodu { get; set; }
    public string GatunekZwierzyny { get; set; }
    public string Masa { get; set; }
    public string Cena { get; set; }
    public string Zwrot { get; set; }
    public string Waluta { get; set; }
    public string Przeznaczenie { get; set; }
    public string wartosc_tuszy { get; set; }
    public string wartosc_zwrotu { get; set; }
}
