/*
 * Defines a response envelope for deserialization: a status string plus a tab array of observation
 * records.
 */
namespace Elmevo.Models
{
    public class ObserwacjeRoot
    {
        public string status { get; set; }
        public Obserwacje[] tab { get; set; }
    }

    public class Obserwacje
    {
        /// <summary>
        /// Id is the only nullable field and sits beside id_obserwacji; nothing in this file sets
        /// or links the two.
        /// </summary>
        public string? Id { get; set; }
        public string id_obserwacji { get; set; }
        public string data_obserwacji { get; set; }
        public string obserwator { get; set; }
        public string miejsce_obserwacji { get; set; }
        public string gatunek_zwierzyny { get; set; }
        public string ilosc_zwierzyny { get; set; }
        public string uwagi { get; set; }
        public string nr_obw { get; set; }
        public string sezon { get; set; }
    }
}
