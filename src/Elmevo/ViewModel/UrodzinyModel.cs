/*
 * Response envelope of a status and a tab array of entries, each holding only string fields
 * exactly as the server sends them.
 */
namespace Elmevo.ViewModel
{
    public class UrodzinyRoot
    {
        public string status { get; set; }
        public UrodzinyItem[] tab { get; set; }
    }

    public class UrodzinyItem
    {
        public string imie_nazwisko { get; set; }
        public string email { get; set; }
        public string telefon { get; set; }
        public string id_uzyt { get; set; }
    }
}
