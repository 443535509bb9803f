/*
 * Plain data holder with no logic of its own: string properties, two float coordinates, a string
 * array and three ints, all read-write and named in lower snake case as they stand.
 */
namespace Elmevo.Services
{
    public class SaveBoarRequest
    {
        public string email { get; set; }
        public string tel { get; set; }
        public string opis { get; set; }
        public string client_id { get; set; }
        public string data { get; set; }
        public string godzina { get; set; }
        /// <summary>
        /// lat and lng are float rather than double, so each keeps only about seven significant
        /// digits.
        /// </summary>
        public float lat { get; set; }
        public float lng { get; set; }
        public string[] zdjecia { get; set; }
        public string imie_nazwisko { get; set; }
        public string dzik { get; set; }
        public string stopien_rozkladu { get; set; }
        public string stan_zwlok { get; set; }
        public string typ_odstrzalu { get; set; }
        public string nr_obwodu { get; set; }
        public string objawy_chorobowe { get; set; }
        public string wiek { get; set; }
        public string plec { get; set; }
        /// <summary>
        /// waga and zgoda are int, so both read as 0 when never set.
        /// </summary>
        public int waga { get; set; }
        public int zgoda { get; set; }
        public string nr_znacznika { get; set; }
        public string created { get; set; }
    }
}
