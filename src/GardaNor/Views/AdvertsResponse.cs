/*
 * Holds the data shapes for server responses: a status string plus an array of advert entries, or
 * a status plus category names. AdvertsTab derives from BaseViewModel so a bound view can react
 * when its image value changes.
 */
using Elmevo.ViewModels;
using Microsoft.Maui.Graphics;

namespace GardaNor.Views
{
    public class AdvertsResponse
    {
        public string status { get; set; }
        public AdvertsTab[] tab { get; set; }
    }

    /// <summary>
    /// Only zdjecie raises a change notification; changing any other property after binding leaves
    /// bound views stale.
    /// </summary>
    public class AdvertsTab : BaseViewModel
    {
        public Color BgColor { get; set; }

        public string id_ogloszenia { get; set; }
        public string zasieg { get; set; }
        public string typ_ogloszenia { get; set; }
        public string kategoria { get; set; }
        public string user { get; set; }
        public string telefon { get; set; }
        public string email { get; set; }
        public string tytul { get; set; }
        public string opis { get; set; }
        public string cena { get; set; }
        public string max_data { get; set; }
        public string wojewodztwo { get; set; }
        public string data_dodania { get; set; }
        public string akronim { get; set; }
        public string id_uzyt { get; set; }
      
        private string _zdjecie;
        public string zdjecie
        {
            get => _zdjecie;
            set
            {
                // The field is stored before the notification, so handlers that read zdjecie get
                // the new value.
                _zdjecie = value;
                RaisePropertyChanged(nameof(zdjecie));
            }
        }
    }

    public class AdsCategories
    {
        public string status { get; set; }
        public CategoryTab[] tab { get; set; }
    }

    public class CategoryTab
    {
        public string NazwaKategorii { get; set; }
    }

}
