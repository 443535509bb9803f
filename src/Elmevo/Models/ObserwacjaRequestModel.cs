/*
 * Request body for one observation: every field is a string, and the lower-case property names
 * become the serialized keys as written.
 */
namespace Elmevo.Models
{
    public class ObserwacjaRequestModel
    {
        public string login { get; set; }
        public string data_obserwacji { get; set; }
        public string miejsce_obserwacji { get; set; }
        public string gatunek_zwierzyny { get; set; }
        public string ilosc_zwierzyny { get; set; }
        public string nr_obw { get; set; }
        public string uwagi { get; set; }
    }
}
