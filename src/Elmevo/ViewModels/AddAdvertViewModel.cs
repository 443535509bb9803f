/*
 * Drives a form that either creates a new advert or edits an existing one, and the constructor
 * that runs picks the mode. The parameterless constructor starts a blank model dated now. The
 * AdvertsTab constructor parses the stored advert into AddModel and keeps the tab, so that
 * Initialize can preselect its category, range and type once the categories arrive from the API.
 * AddPictureCommand puts a Base64 photo into AddModel.Zdjecie and sets ChosenImage for the
 * preview. AddAdvertCommand checks the required fields, sends an add or an edit call, and on
 * success replaces the flyout detail with a fresh AdvertsPage.
 */
using GardaNor;
using GardaNor.Views;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Elmevo.ViewModels
{
    /// <summary>
    /// a structure which is meant as a ViewModel for a AddAdvertPage
    /// </summary>
    public class AddAdvertViewModel : BaseViewModel
    {
        #region private fields
        private List<CategoryTab> _categories;
        /// <summary>
        /// Selections are stored as object; the save command compares their ToString() with the
        /// literal labels that Initialize assigns, and casts the category back to CategoryTab.
        /// </summary>
        private object _selectedCategory;
        private object _selectedRange;
        private object _selectedType;
        private AddAdvertPostModel _addModel;
        private ImageSource _chosenImage;
        /// <summary>
        /// Set only in the constructors; it decides whether AddAdvertCommand calls AddAdvert or
        /// EdytujOgloszenie.
        /// </summary>
        private bool _isEditing;
        private bool _isBusy;
        /// <summary>
        /// Null for a new advert; Initialize reads it with ?. so that case falls back to the first
        /// category, Ogólnopolski and Sprzedam.
        /// </summary>
        private AdvertsTab _tab;
        #endregion

        #region public bindable properties

        public bool IsBusyAdvert 
        {
            get => _isBusy;
            set
            {
                _isBusy = value;
                RaisePropertyChanged(nameof(IsBusyAdvert));
            } 
        }
        
        public ImageSource ChosenImage
        {
            get=>_chosenImage;
            set
            {
                _chosenImage = value;
                RaisePropertyChanged(nameof(ChosenImage));
            }
        }

        public AddAdvertPostModel AddModel
        {
            get => _addModel;
            set
            {
                _addModel = value;
                RaisePropertyChanged(nameof(AddModel));
            }
        }
        public List<CategoryTab> Categories
        {
            get => _categories;
            set
            {
                _categories = value;
                RaisePropertyChanged(nameof(Categories));
            }
        }
        public object SelectedCategory
        {
            get => _selectedCategory;
            set
            {
                _selectedCategory = value;
                RaisePropertyChanged(nameof(SelectedCategory));
            }
        }
        public object SelectedRange
        {
            get => _selectedRange;
            set
            {
                _selectedRange = value;
                RaisePropertyChanged(nameof(SelectedRange));
            }
        }
        public object SelectedType
        {
            get => _selectedType;
            set
            {
                _selectedType = value;
                RaisePropertyChanged(nameof(SelectedType));
            }
        }
        /// <summary>
        /// These two raise no change notification; they are assigned only in the constructors.
        /// </summary>
        public string BtnSaveText { get; set; }
        public string BtnSaveImg { get; set; }
        #endregion
        /// <summary>
        /// initialized this ViewModel for creating new advert
        /// </summary>
        public AddAdvertViewModel()
        {
            // Only WazneDo gets a starting value; every other field stays null until the user
            // fills it in.
            AddModel = new AddAdvertPostModel()
            {
                WazneDo = DateTime.Now
            };
            BtnSaveText = "DODAJ OGŁOSZENIE";
            BtnSaveImg = "DODAJ ZDJĘCIE";
            _isEditing = false;

        }

        /// <summary>
        /// initialized this ViewModel for editing specific advert
        /// </summary>
        /// <param name="tab"> AdvertTab - Advert's data</param>
        public AddAdvertViewModel(AdvertsTab tab)
        {
            _isEditing = true;
            _tab = tab;
            // Each stored field is parsed back from its labelled form. For max_data, the part
            // after the first ':' must be a space followed by yyyy-MM-dd, because the format
            // string begins with a space; otherwise ParseExact throws. Cena is kept whole when it
            // contains "negocjac", and otherwise loses its first six characters, e.g. "Cena: 150"
            // becomes "150". Woj takes the trimmed text after the colon, e.g. "Województwo:
            // mazowieckie" gives "mazowieckie". A value without a colon makes [1] throw.
            AddModel = new AddAdvertPostModel()
            {
                WazneDo = DateTime.ParseExact(tab.max_data.Split(':')[1]," yyyy-MM-dd",System.Globalization.CultureInfo.CurrentCulture),
                Cena = tab.cena.Contains("negocjac") ? tab.cena : tab.cena.Remove(0,6),
                Email = tab.email,
                Opis = tab.opis,
                Telefon = tab.telefon,
                TytulOgloszenia = tab.tytul,
                Woj = tab.wojewodztwo.Split(':')[1].Trim(),
                Zdjecie = tab.zdjecie,
                IdOgloszenia = tab.id_ogloszenia,
            };
            BtnSaveText = "ZAPISZ OGŁOSZENIE";
            BtnSaveImg = "EDYTUJ ZDJĘCIE";
            try
            {
                // Caching is off, so the image is loaded fresh each time. A null or malformed
                // zdjecie throws inside new Uri, the empty catch swallows it, and ChosenImage
                // stays null with no preview.
                ChosenImage = new UriImageSource() { Uri = new Uri(tab.zdjecie), CachingEnabled = false };
            }
            catch { }
        }

        /// <summary>
        /// command executed when Add button is pressed
        /// </summary>
        public Command AddAdvertCommand
        {
            get
            {
                // The getter builds a new Command on every read; the command keeps no state of its
                // own.
                return new Command(
                    execute: async () =>
                    {
                    
                        // The work is queued on the calling thread's dispatcher, so execute
                        // returns at once. Validation, the API call and the alerts all run inside
                        // the dispatched delegate.
                        Dispatcher.GetForCurrentThread().Dispatch(async () =>
                        {
                            IsBusyAdvert = true;
                            await Task.Delay(500);
                            // Only these four text fields block saving; Cena, Email, WazneDo and
                            // the photo are not checked.
                            if (string.IsNullOrEmpty(AddModel.Opis) ||
                                string.IsNullOrEmpty(AddModel.Telefon) ||
                                string.IsNullOrEmpty(AddModel.TytulOgloszenia) ||
                                string.IsNullOrEmpty(AddModel.Woj))
                            {
                                await Application.Current.MainPage.DisplayAlert("Błąd",
                                    "Uzupełnij wymagane pola!", "OK");
                                IsBusyAdvert = false;
                                return;
                            }
                            if (!_isEditing)
                            {
                                // Initialize must have finished first, because SelectedType,
                                // SelectedRange and SelectedCategory are null until it runs. Type
                                // and range are sent as codes: "Sprzedam" gives "1" and anything
                                // else "2"; "Ogólnopolski" gives "1" and anything else "2". The
                                // category is sent by name.
                                var response = await App.ApiService.AddAdvert(AddModel, SelectedType.ToString() == "Sprzedam" ? "1" : "2",
                                     SelectedRange.ToString() == "Ogólnopolski" ? "1" : "2", (SelectedCategory as CategoryTab).NazwaKategorii);
                                // Success is detected only by the text "popraw" in the reply; a
                                // null reply or ret is a failure.
                                if (response?.ret?.ToString().Contains("popraw") == true)
                                {
                                    // Once the alert is dismissed, the flyout detail is replaced
                                    // by a new AdvertsPage in a NavigationPage with fixed bar
                                    // colours. MainPage must be a FlyoutPage, or the as-cast
                                    // yields null and the assignment throws.
                                    await Application.Current.MainPage.DisplayAlert("Sukces", "Zapisano poprawnie!", "OK");
                                    (Application.Current.MainPage as FlyoutPage).Detail = new NavigationPage(new AdvertsPage())
                                    {
                                        BarBackgroundColor = Color.FromArgb("#336633"),
                                        BarTextColor = Colors.White,
                                    };
                                }
                                else
                                {
                                    await Application.Current.MainPage.DisplayAlert("Błąd", "Błąd podczas dodawania ogłoszenia", "OK");
                                }
                            }
                            else
                            {
                                // Uses the same code mapping as the add branch; AddModel carries
                                // IdOgloszenia copied from the edited tab.
                                var response = await App.ApiService.EdytujOgloszenie(AddModel, SelectedType.ToString() == "Sprzedam" ? "1" : "2",
                                    SelectedRange.ToString() == "Ogólnopolski" ? "1" : "2", (SelectedCategory as CategoryTab).NazwaKategorii);
                                if (response?.ret?.ToString().Contains("popraw") == true)
                                {
                                    await Application.Current.MainPage.DisplayAlert("Sukces", "Zapisano poprawnie!", "OK");
                                    (Application.Current.MainPage as FlyoutPage).Detail = new NavigationPage(new AdvertsPage())
                                    {
                                        BarBackgroundColor = Color.FromArgb("#336633"),
                                        BarTextColor = Colors.White,
                                    };
                                }
                                else
                                {
                                    await Application.Current.MainPage.DisplayAlert("Błąd", "Błąd podczas dodawania ogłoszenia", "OK");
                                }
                            }
                            // Reached after either branch's alert, so the busy flag clears on both
                            // success and failure; an exception thrown above skips this line.
                            IsBusyAdvert = false;
                        });

                });
            }
        }

        /// <summary>
        /// Command executed when AddPicture button is pressed
        /// </summary>
        public Command AddPictureCommand
        {
            get
            {
                return new Command(
                    execute: async () =>
                    {
                        // Cancel is "Anuluj" and the destruction button is an empty string. Any
                        // result other than the two option labels, including cancel or dismissal,
                        // does nothing.
                        var action = await Application.Current.MainPage.DisplayActionSheet(
                            "Co chcesz zrobić?",
                            "Anuluj",
                            "",
                            "Dodaj zdjęcie",
                            "Zrób zdjęcie"
                        );
                        if (action == "Dodaj zdjęcie")
                        {
                            // The picked file is opened twice: once to Base64-encode it into
                            // AddModel.Zdjecie, and once to buffer its bytes. The preview keeps a
                            // byte array so the FromStream factory can hand out a fresh
                            // MemoryStream each time the image reloads.
                            var photo = await MediaPicker.Default.PickPhotoAsync();
                            if (photo == null)
                            {
                                return;
                            }
                            await Application.Current.MainPage.DisplayAlert("Sukces", "Dodano zdjęcie", "OK");
                            AddModel.Zdjecie = (await photo.OpenReadAsync()).ConvertToBase64();
                            // Every photo, picked or captured, gets the same fixed name.
                            AddModel.NazwaZdjecia = "epiZdj";
                            var stream = await photo.OpenReadAsync();
                            var bytes = StreamExtensions.ReadFully(stream);
                            ChosenImage = ImageSource.FromStream(() => new MemoryStream(bytes));
                        }
                        else if (action == "Zrób zdjęcie")
                        {
                            // On devices without capture support the user gets an alert and
                            // AddModel is left unchanged.
                            if (!MediaPicker.Default.IsCaptureSupported)
                            {
                                await Application.Current.MainPage.DisplayAlert("No Camera", ":( No camera available.", "OK");
                                return;
                            }

                            var photo = await MediaPicker.Default.CapturePhotoAsync();
                            if (photo == null)
                            {
                                return;
                            }
                            await Application.Current.MainPage.DisplayAlert("Sukces", "Dodano zdjęcie", "OK");
                            // Same steps as the pick branch in the opposite order: the preview is
                            // built first, then the Base64 copy goes into AddModel.
                            var stream = await photo.OpenReadAsync();
                            var bytes = StreamExtensions.ReadFully(stream);
                            ChosenImage = ImageSource.FromStream(() => new MemoryStream(bytes));
                            AddModel.Zdjecie = (await photo.OpenReadAsync()).ConvertToBase64();
                            AddModel.NazwaZdjecia = "epiZdj";
                        }
                    });
            }
        }
       
        /// <summary>
        /// method meant to be executed at the page's apperance to initialized the ViewModel with Api's result
        /// </summary>
        internal async Task Initialize()
        {
            // Needs to complete before the save command is used. If the category reply is null, it
            // clears the busy flag, shows an alert and pops the page, so the selections stay null.
            IsBusyAdvert = true;
            var categories = await App.ApiService.GetAdvertCategories();
            if (categories == null)
            {
                IsBusyAdvert = false;
                await Application.Current.MainPage.DisplayAlert("Błąd", "Nie można pobrać kategorii", "OK");
                await Application.Current.MainPage.Navigation.PopAsync();
                return;
            }
            Categories = categories.tab.ToList();
            // Throws if the server returns an empty list. An edited advert keeps its own category,
            // range ("2" = Lokalny) and type ("2" = Kupię).
            SelectedCategory = Categories.FirstOrDefault(c => c.NazwaKategorii == _tab?.kategoria) ?? Categories.First();
            // These exact strings must match the literals compared in AddAdvertCommand. With no
            // tab, or any zasieg other than "2", the range is Ogólnopolski.
            SelectedRange = _tab?.zasieg == "2" ? "Lokalny" : "Ogólnopolski";
            SelectedType = _tab?.typ_ogloszenia == "2" ? "Kupię" : "Sprzedam";
            IsBusyAdvert = false;
        }
    }

    /// <summary>
    /// Static class with a bunch of extension made for those tasks
    /// </summary>
    public static class StreamExtensions
    {
        /// <summary>
        /// Seeks to position 0 first, so earlier reads don't matter. The stream must be seekable
        /// with a known Length, which is cast to int. The whole content is read into one buffer of
        /// that size and then encoded, e.g. a 3-byte stream gives a 4-character string.
        /// </summary>
        public static string ConvertToBase64(this Stream stream)
        {
            byte[] bytes = new byte[stream.Length];
            stream.Seek(0, SeekOrigin.Begin);
            stream.Read(bytes, 0, (int)stream.Length);
            return Convert.ToBase64String(bytes);
        }
        /// <summary>
        /// Copies from the current position to the end in 16 KB chunks until Read returns 0,
        /// without seeking first. For example, a 40,000-byte stream takes reads of 16,384, 16,384
        /// and 7,232 bytes, then one zero read. The caller remains responsible for disposing input.
        /// </summary>
        public static  byte[] ReadFully(this Stream input)
        {
            byte[] buffer = new byte[16 * 1024];
            using (MemoryStream ms = new MemoryStream())
            {
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }
    }
}
