/*
 * Lists the notices waiting for the user to confirm they have read them, and records each
 * confirmation. The constructor reads the district, server address, login and theme, which every
 * later request reuses. Each time the page appears, Pobierz_Komunikaty posts to the server, keeps
 * the notices whose end date is after today, fills the title picker and adds buttons for the first
 * notice's links. Picking a title shows its text and stores its id, which Potwierdz_Clicked sends
 * back before the list is fetched again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Storage;
using GardaNor.Views;
using Elmevo.db;
using Elmevo.ViewModel;

namespace GardaNor
{
    [global::Microsoft.Maui.Controls.Xaml.XamlCompilationAttribute(global::Microsoft.Maui.Controls.Xaml.XamlCompilationOptions.Compile)]
    public partial class Do_Zatwierdzenia : ContentPage
    {
        /// <summary>
        /// Filled from the selected notice's DATA_DO whenever the picker selection changes.
        /// </summary>
        DateTime koniec;
        /// <summary>
        /// Rebuilt on every fetch; the link buttons read their text and commands from its first
        /// entry.
        /// </summary>
        public ObservableCollection<KomunikatyModel> komunikatyList { get; set; }
        /// <summary>
        /// Backs the title picker; the selection handler finds the chosen notice here by matching
        /// titles.
        /// </summary>
        private ObservableCollection<Elmevo.db.Komunikaty> lista_komunikatow;

        string selected_district = string.Empty;
        string theme = string.Empty;
        string address = string.Empty;
        string login = string.Empty;
        string id = string.Empty;

        public Do_Zatwierdzenia()
        {
            InitializeComponent();

            lista_komunikatow = new ObservableCollection<Elmevo.db.Komunikaty>();

            if (Preferences.Default.ContainsKey("district"))
            {
                selected_district = Preferences.Default.Get("district", string.Empty);
            }
            if (Preferences.Default.ContainsKey("address"))
            {
                address = Preferences.Default.Get("address", string.Empty);
            }

            // Only the settings row whose ID is "1" supplies login and theme; without one both
            // stay empty, and an empty theme falls to the dark palette below.
            foreach (var itm in App.Database.Table<Settings>().ToList())
            {
                if (itm.ID == "1")
                {
                    login = itm.LOGIN;
                    theme = itm.THEME;
                    break;
                }
            }

            // Any theme other than exactly "light", including an empty one, gets the dark colors.
            if (theme.Equals("light"))
            {
                Resources = new ResourceDictionary
            {
                {"backgroundColor", Color.FromArgb("#ffffff") },
                {"textColor", Color.FromArgb("#000000") },
                {"backgroundTextColor", Color.FromArgb("#ffffff") },
                {"placeholder",  Colors.LightGray},
                { "fontSize",  double.Parse(App.EwidencjaFontSize) }
            };
            }
            else
            {
                Resources = new ResourceDictionary
            {
                {"backgroundColor", Color.FromArgb("#414040") },
                {"textColor", Color.FromArgb("#ffffff") },
                {"backgroundTextColor", Color.FromArgb("#3f3f3f") },
                {"placeholder", Color.FromArgb("#696a69")},
                { "fontSize",  double.Parse(App.EwidencjaFontSize) }
            };
            }

        }

        /// <summary>
        /// Runs on every appearance, so the notice list is fetched again each time the page returns
        /// to view; the picker's list is cleared first, as the fetch only appends to it.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            lista_komunikatow.Clear();
            await Pobierz_Komunikaty();
        }

        private async Task Pobierz_Komunikaty()
        {
            // A fresh collection each call, so link data from an earlier fetch is never reused.
            komunikatyList = new ObservableCollection<KomunikatyModel>();

            using (var wb = new WebClient())
            {
                var data = new NameValueCollection();
                data["method"] = "PokazKomunikatyzPotwierdzeniem";
                data["nr_obw"] = selected_district;
                data["login"] = login;

                // Any request or parse failure, or a reply without a tab array, returns to the menu
                // before the picker is touched.
                try
                {
                    var response = await wb.UploadValuesTaskAsync(address, "POST", data);
                    string result = System.Text.Encoding.UTF8.GetString(response);

                    dynamic jsonData = Newtonsoft.Json.Linq.JObject.Parse(result);
                    // An empty tab array sets the menu as the main page, but the method does not
                    // return here, so the rest of it still runs on the empty list.
                    if (jsonData.tab.Count <= 0)
                    {
                        Application.Current.MainPage = new Views.MenuPage();
                    }
                    // Stays equal to i, since both are incremented only for notices that pass the
                    // date check; it numbers the picker titles.
                    int nr = 1;
                    // A failure while reading one notice ends the loop silently, keeping the
                    // notices already added.
                    try
                    {
                        int i = 0;
                        foreach (var itm in jsonData.tab)
                        {
                            // Removing the dashes from the yyyy-MM-dd end date and parsing both
                            // strings as numbers makes date order match numeric order. A notice
                            // ending today parses to the same number as now and is left out,
                            // because the test is strictly greater.
                            string due_date = ((string)itm.data_do).Replace("-", "");
                            string now = DateTime.Now.ToString("yyyyMMdd");
                            if (int.Parse(due_date) > int.Parse(now))
                            {
                                i++;
                                komunikatyList.Add(new KomunikatyModel
                                {
                                    No = i.ToString(),
                                    Content = itm.info,
                                    Author = itm.login,
                                    Link1 = itm.Link1,
                                    Link1Desc = itm.OpisLinku1,
                                    Link2 = itm.Link2,
                                    Link2Desc = itm.OpisLinku2,
                                    Link3 = itm.Link3,
                                    Link3Desc = itm.OpisLinku3,
                                    Color = itm.kolor == "1" ? Colors.LightYellow : Colors.PaleVioletRed
                                });

                                Elmevo.db.Komunikaty komunikat = new Elmevo.db.Komunikaty();
                                // Selection handling finds a notice by this title, so titles must
                                // stay unique; the running number keeps them that way.
                                komunikat.TYTUL = "Komunikat nr. " + nr.ToString();
                                komunikat.DATA_DO = itm.data_do;
                                komunikat.ID_INFO = itm.id_info;
                                komunikat.INFO = itm.info;
                                komunikat.Link1 = itm.Link1;
                                komunikat.Link1Desc = itm.OpisLinku1;
                                komunikat.Link2 = itm.Link2;
                                komunikat.Link2Desc = itm.OpisLinku2;
                                komunikat.Link3 = itm.Link3;
                                komunikat.Link3Desc = itm.OpisLinku3;
                                lista_komunikatow.Add(komunikat);

                                nr++;
                            }
                        }
                    }
                    catch
                    {

                    }
                }
                catch
                {
                    Application.Current.MainPage = new Views.MenuPage();
                    return;
                }
            }

            // Set once the collection holds every notice, which refreshes the picker with all of
            // them at once.
            Tytul.ItemsSource = lista_komunikatow;

            // Buttons are added only for the first notice, and each further link only when the one
            // before it is present: Link2 needs Link1, and Link3 needs Link2.
            if (komunikatyList.Count > 0 && !String.IsNullOrEmpty(komunikatyList[0].Link1))
            {
                Stack.Children.Clear();

                Button bt1 = new Button
                {

                    Text = komunikatyList[0].Link1Desc,
                    Command = komunikatyList[0].OpenLink
                };

                Stack.Children.Add(bt1);

                if (!String.IsNullOrEmpty(komunikatyList[0].Link2))
                {

                    Button bt2 = new Button
                    {

                        Text = komunikatyList[0].Link2Desc,
                        Command = komunikatyList[0].OpenLink2
                    };

                    Stack.Children.Add(bt2);

                    if (!String.IsNullOrEmpty(komunikatyList[0].Link3))
                    {

                        Button bt3 = new Button
                        {

                            Text = komunikatyList[0].Link3Desc,
                            Command = komunikatyList[0].OpenLink3
                        };

                        Stack.Children.Add(bt3);
                    }
                }
            };

            // Selecting the first entry raises Tytul_SelectedIndexChanged, which fills the text
            // and id for the first notice without the user touching the picker.
            Tytul.SelectedIndex = 0;
        }

        private void Tytul_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                foreach (Elmevo.db.Komunikaty itm in lista_komunikatow)
                {
                    // With no items the index is -1 and Items[-1] throws; the empty catch below
                    // absorbs that and leaves the shown text and id unchanged.
                    if (Tytul.Items[Tytul.SelectedIndex].ToString().Equals(itm.TYTUL))
                    {
                        id = itm.ID_INFO;
                        koniec = itm.DATA_DO;
                        Tresc.Text = itm.INFO;
                        break;
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Sends the id of the notice currently shown. The list is rebuilt from the server's new
        /// reply only after the request succeeds.
        /// </summary>
        private async void Potwierdz_Clicked(object sender, EventArgs e)
        {
            using (var wb = new WebClient())
            {
                var data = new NameValueCollection();
                data["method"] = "ZapiszPotwierdzeniePrzeczytania";
                data["id_info"] = id;
                data["login"] = login;

                // A failed request leaves the notice and the picker as they are.
                try
                {
                    var response = await wb.UploadValuesTaskAsync(address, "POST", data);
                }
                catch
                {
                    await DisplayAlert("Błąd", "Nie można zapisać. Spróbuj ponownie", "OK");
                    return;
                }
            }

            // Emptied first because Pobierz_Komunikaty appends to this collection.
            lista_komunikatow.Clear();
            await Pobierz_Komunikaty();
        }

        protected override bool OnBackButtonPressed()
        {
            // Back goes to the login page in a new navigation page rather than to the previous
            // page.
            Application.Current.MainPage = new NavigationPage(new Login())
            {
                BarBackgroundColor = Color.FromArgb("#336633"),
                BarTextColor = Colors.White,
            };
            // Returning true keeps the platform from running its own back action after the main
            // page has been replaced.
            return true;
        }
    }
}
