/*
 * Describes a response made of a status string and a tab array whose entries are flat string
 * records, deserialized exactly as they arrive.
 */
namespace Elmevo.Models
{
    public class PlanPracPracownicyResp
    {
        public string status { get; set; }
        public PlanPracPracownicy[] tab { get; set; }
    }

    public class PlanPracPracownicy
    {
        public string IdPracyMysliwi { get; set; }
        public string IdPlanu { get; set; }
        public string DataPracy { get; set; }
        public string NrObwodu { get; set; }
        public string imie_nazwisko_mysliwego { get; set; }
        public string potwierdzenie_mysliwego { get; set; }
        public string UwagiMysliwego { get; set; }
    }
}
