/*
 * Loads the shared list of helpers from App.ApiService.GetHelpMe and turns each Tab row into a
 * SaveMeModel. A flag counts as true only when its string is "1", and the two hour strings are
 * parsed with TimeSpan.Parse. The rows go into Items. The row whose nazwisko_imie equals
 * Settings.Login has its flags and hours copied into Model, so the form opens on the user's own
 * saved entry. SaveDataCommand sends Model, shows the reply, then rebuilds Items and Model the
 * same way. Each Tab row also offers ContactCommand to call or text its telefon.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Elmevo.Constants;
using Elmevo.Services;
using GardaNor;
using MauiEx;

namespace Elmevo.ViewModels
{
    public class Tab
    {
        public string nazwisko_imie { get; set; }
        public string zakres { get; set; }
        /// <summary>
        /// The hour strings must be readable by TimeSpan.Parse. For example, "08:30" becomes 8 h 30
        /// min, while a null or unreadable value throws and ends the mapping loop.
        /// </summary>
        public string godzina_od { get; set; }
        public string godzina_do { get; set; }
        /// <summary>
        /// The flag fields arrive as strings, and the mapping below treats only "1" as true. "0",
        /// an empty string or null all give false.
        /// </summary>
        public string postrzalek { get; set; }
        public string terenowka { get; set; }
        public string traktor { get; set; }
        public string rece { get; set; }
        public string telefon { get; set; }

        /// <summary>
        /// Newtonsoft.Json skips this property, so only the data fields take part in serialization.
        /// Each read builds a new Command.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public Command ContactCommand => new Command(async () =>
        {
            var action = await Application.Current.MainPage.DisplayActionSheet("Wybierz akcję", "Anuluj", "", "Zadzwoń", "SMS");
            // Only "Zadzwoń" acts in every case, and "SMS" acts only when composing is supported.
            // Any other result, Anuluj included, closes the sheet with nothing done.
            if (action == "Zadzwoń")
            {
                await Microsoft.Maui.ApplicationModel.Launcher.OpenAsync(new Uri($"tel:{telefon}"));
            }
            else if ((action == "SMS") && Microsoft.Maui.ApplicationModel.Communication.Sms.Default.IsComposeSupported)
            {
                // The composer opens with an empty body and telefon as the only recipient.
                var message = new Microsoft.Maui.ApplicationModel.Communication.SmsMessage("", telefon);
                await Microsoft.Maui.ApplicationModel.Communication.Sms.Default.ComposeAsync(message);
            }
        });
    }

    public class Root
    {
        public string status { get; set; }
        public List<Tab> tab { get; set; }
    }

    public class HelpMeViewModel : BaseViewModel
    {
        /// <summary>
        /// This is the user's own entry, bound to the form and sent by SaveDataCommand. Loading
        /// assigns its fields rather than replacing the object, so this setter's notice fires only
        /// when a whole new model is assigned.
        /// </summary>
        private SaveMeModel _model;
        public SaveMeModel Model
        {
            get
            {
                return _model;
            }
            set
            {
                _model = value;
                RaisePropertyChanged(nameof(Model));
            }
        }

        public ObservableCollection<SaveMeModel> Items { get; set; }

        public HelpMeViewModel()
        {
            Model = new SaveMeModel();
            Items = new ObservableCollection<SaveMeModel>();
        }

        /// <summary>
        /// Items is cleared before the request. If the request returns null, the list stays empty
        /// and Model keeps its current values. Because this is async void, callers cannot await it.
        /// </summary>
        internal async void Init()
        {
            Items.Clear();
            var response = await App.ApiService.GetHelpMe();
            if (response == null)
                return;

            if (response.tab != null)
            {
                // The try covers the whole loop. When one row's time fails to parse, the loop
                // stops, the later rows are dropped, and the own-entry lookup below still runs on
                // the rows already added.
                try
                {
                    foreach (var tab in response.tab)
                    {
                        var item = new SaveMeModel
                        {
                            CanHelp = tab.rece == "1",
                            Dog = tab.postrzalek == "1",
                            MountaingVehicle = tab.terenowka == "1",
                            Vehicle = tab.traktor == "1",
                            FromDate = TimeSpan.Parse(tab.godzina_od),
                            DueDate = TimeSpan.Parse(tab.godzina_do),
                            nazwisko_imie = tab.nazwisko_imie,
                            telefon = tab.telefon,
                        };

                        Items.Add(item);
                    }
                }
                catch { }

                // The match is an exact string comparison with Settings.Login, and with duplicates
                // the first row wins. Only flags and hours are copied, so Model's name and phone
                // stay as they were.
                if (Items.Any(x => x.nazwisko_imie == Settings.Login))
                {
                    var ownEntry = Items.First(x => x.nazwisko_imie == Settings.Login);
                    Model.CanHelp = ownEntry.CanHelp;
                    Model.Dog = ownEntry.Dog;
                    Model.MountaingVehicle = ownEntry.MountaingVehicle;
                    Model.Vehicle = ownEntry.Vehicle;
                    Model.FromDate = ownEntry.FromDate;
                    Model.DueDate = ownEntry.DueDate;
                }
            }
        }

        /// <summary>
        /// The alert is awaited before the reload. The list therefore refreshes only after the user
        /// dismisses the server's message, and Model then reflects the row as the server stored it.
        /// </summary>
        public Command SaveDataCommand
        {
            get
            {
                return new Command(async () =>
                {
                    var message = await App.ApiService.SaveHelpMe(Model);
                    await Application.Current.MainPage.DisplayAlert("", message, "OK");
                    Items.Clear();
                    var response = await App.ApiService.GetHelpMe();
                    if (response == null)
                        return;

                    if (response.tab != null)
                    {
                        try
                        {
                            foreach (var tab in response.tab)
                            {
                                var item = new SaveMeModel
                                {
                                    CanHelp = tab.rece == "1",
                                    Dog = tab.postrzalek == "1",
                                    MountaingVehicle = tab.terenowka == "1",
                                    Vehicle = tab.traktor == "1",
                                    FromDate = TimeSpan.Parse(tab.godzina_od),
                                    DueDate = TimeSpan.Parse(tab.godzina_do),
                                    nazwisko_imie = tab.nazwisko_imie,
                                    telefon = tab.telefon
                                };

                                Items.Add(item);
                            }
                        }
                        catch { }

                        if (Items.Any(x => x.nazwisko_imie == Settings.Login))
                        {
                            var ownEntry = Items.First(x => x.nazwisko_imie == Settings.Login);
                            Model.CanHelp = ownEntry.CanHelp;
                            Model.Dog = ownEntry.Dog;
                            Model.MountaingVehicle = ownEntry.MountaingVehicle;
                            Model.Vehicle = ownEntry.Vehicle;
                            Model.FromDate = ownEntry.FromDate;
                            Model.DueDate = ownEntry.DueDate;
                        }
                    }
                } );
            }
        }
    }
}
