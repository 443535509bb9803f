/*
 * Has the same columns, primary key and ToString as Coordinates, but in a class of its own.
 * sqlite-net names a table after its class by default, so rows kept here stay apart from those in
 * Coordinates. The empty constructor serves sqlite-net when it reads rows. ToString shows
 * IDENTYFIKATOR, or an empty string when that value is null.
 */
using System;
using System.Linq;
using SQLite;

namespace Elmevo.db
{
    [AttributeUsage(AttributeTargets.All)]
    public class Coordinates_Temp : Attribute
    {
        public string IDENTYFIKATOR { get; set; }
        public string LAT { get; set; }
        public string LON { get; set; }
        public string NAZWA { get; set; }
        public string TYP_USERA { get; set; }
        public string RODZAJ_PUNKTU { get; set; }
        public string UDOSTEPNIJ { get; set; }
        [PrimaryKey]
        public string LP { get; set; }
        public string LOGIN { get; set; }
        public string NAZWA_SCIEZKI { get; set; }

        public Coordinates_Temp(string identyfikator, string lat, string lon, string nazwa, string typ_usera, string rodzaj_punktu, string udostepnij, string lp, string login, string nazwa_sciezki)
        {
            IDENTYFIKATOR = identyfikator;
            LAT = lat;
            LON = lon;
            NAZWA = nazwa;
            TYP_USERA = typ_usera;
            RODZAJ_PUNKTU = rodzaj_punktu;
            UDOSTEPNIJ = udostepnij;
            LP = lp;
            LOGIN = login;
            NAZWA_SCIEZKI = nazwa_sciezki;
        }

        public Coordinates_Temp() { }

        public override string ToString()
        {
            return string.Format("{0}", IDENTYFIKATOR);
        }
    }
}
