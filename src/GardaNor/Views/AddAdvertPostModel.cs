/*
 * Holds a new advert's values as plain settable properties with no validation; all are strings
 * except WazneDo, a DateTime.
 */
using System;
using Elmevo.db;

namespace GardaNor.Views
{
    /// <summary>
    /// POST dodawania nowego ogłoszenia
    /// </summary>
    public class AddAdvertPostModel
    {
        public string IdOgloszenia { get; set; }
        public string NazwaZdjecia { get; set; }
        public string TytulOgloszenia { get; set; }
        public string Opis { get; set; }
        /// <summary>
        /// Cena is held as text, so no numeric range is enforced here.
        /// </summary>
        public string Cena { get; set; }
        public DateTime WazneDo { get; set; }
        public string Telefon { get; set; }
        public string Email { get; set; }
        public string Woj { get; set; }
        public string Zdjecie { get; set; }
    }
}
