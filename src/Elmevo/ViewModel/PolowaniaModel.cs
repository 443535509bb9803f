/*
 * Holds one list row with raw strings, paired string variants, colour and font styling, and
 * integer person counts.
 */
using GardaNor;

namespace Elmevo.ViewModel
{
    public class PolowaniaModel
    {
        public string Lp { get; set; }
        public string ID { get; set; }
        public string Data { get; set; }
        public string Data2 { get; set; }
        public string Gatunki { get; set; }
        public string Gatunki2 { get; set; }
        public string Miejsce { get; set; }
        public string Miejsce2 { get; set; }
        public string Prowadzacy { get; set; }
        public string Osoby { get; set; }
        public string Ilosc_naganiaczy { get; set; }
        public string Ilosc_psow { get; set; }
        public string Uwagi { get; set; }
        public bool Canceled { get; set; } = false;
        public Color RowColor { get; set; }
        public string Font { get; set; }
        public FontAttributes FontAttrib { get; set; }
        /// <summary>
        /// Integer counts kept beside the string fields; nothing in this class derives
        /// IloscOsobDisplayed from them.
        /// </summary>
        public int IloscOsob { get; set; }
        public int MaxIloscOsob { get; set; }
        /// <summary>
        /// These three have internal setters, so only code in the same assembly can fill them; they
        /// are nullable and start as null.
        /// </summary>
        public string? IloscOsobDisplayed { get; internal set; }
        public string? UwagiDisplayed { get; internal set; }
        public ImageSource? HuntingIcon { get; internal set; }
    }
}
