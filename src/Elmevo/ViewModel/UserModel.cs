
/*
 * Describes a user response: a status and a tab array of profile records holding string and
 * nullable-string address fields.
 */
namespace Elmevo.ViewModel
{
    public class UserModel
    {
        public string status { get; set; }
        public Tab[] tab { get; set; }
    }

    public class Tab
    {
        public string imie_nazwisko { get; set; }
        public string email { get; set; }
        public string telefon { get; set; }
        /// <summary>
        /// Typed as object, so the deserializer accepts any JSON value here, and callers must check
        /// what kind of value was stored.
        /// </summary>
        public object us { get; set; }
        public string pesel { get; set; }
        public string nip { get; set; }
        public string? powiat { get; set; }
        public string poczta { get; set; }
        public string? miasto { get; set; }
        public string? kod { get; set; }
        public string? wojewodztwo { get; set; }
        public string? kraj { get; set; }
        public string? gmina { get; set; }
        public string? nrdomu { get; set; }
        public string? nrlokalu { get; set; }
        public string? ulica { get; set; }
        public string data_urodzenia { get; set; }
        public object zamieszkalyokreg { get; set; }
        public object zamieszkalypowiat { get; set; }
        /// <summary>
        /// A DateTime beside the string data_urodzenia; nothing in this class keeps the two in
        /// step.
        /// </summary>
        public DateTime DataUrodzenia { get; set; }
    }
}
