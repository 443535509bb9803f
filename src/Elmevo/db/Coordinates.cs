/*
 * Describes one stored map point as a sqlite-net table row keyed by LP, with the coordinates and
 * every other column kept as strings. The full constructor fills each column in the order of its
 * parameters. The empty constructor lets sqlite-net create instances when it reads rows. ToString
 * returns IDENTYFIKATOR, so a list that shows these objects displays that identifier.
 */
using System;
using System.Linq;
using SQLite;

namespace Elmevo.db
{
    [AttributeUsage(AttributeTargets.All)]
    public class Coordinates : Attribute
    {
        public string IDENTYFIKATOR { get; set; }
        public string LAT { get; set; }
        public string LON { get; set; }
        public string NAZWA { get; set; }
        public string TYP_USERA { get; set; }
        public string RODZAJ_PUNKTU { get; set; }
        public string UDOSTEPNIJ { get; set; }
        /// <summary>
        /// As the primary key, LP must be unique in the table, so a second row with the same LP
        /// clashes with the first.
        /// </summary>
        [PrimaryKey]
        public string LP { get; set; }
        public string LOGIN { get; set; }
        public string NAZWA_SCIEZKI { get; set; }

        public Coordinates(string identyfikator, string lat, string lon, string nazwa, string typ_usera, string rodzaj_punktu, string udostepnij, string lp, string login, string nazwa_sciezki)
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

        public Coordinates() { }

        public override string ToString()
        {
            // A null IDENTYFIKATOR formats as an empty string rather than throwing.
            return string.Format("{0}", IDENTYFIKATOR);
        }
    }
}
