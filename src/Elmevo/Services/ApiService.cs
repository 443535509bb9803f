using System;
using System.Net.Http;
using System.Net.Http.Headers;
using Android.Provider;
using CommunityToolkit.Maui.Alerts;
using Elmevo.Models;
using Elmevo.ViewModels;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.Controls;


namespace Elmevo.Services
{
    public partial class ApiService : IApiService
    {
    }

    public class SaveMeModel : BaseViewModel
    {
        [Newtonsoft.Json.JsonIgnore]
        public string nazwisko_imie { get; set; }
        [Newtonsoft.Json.JsonIgnore]
        public string telefon { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        private TimeSpan _fromDate;
        [Newtonsoft.Json.JsonIgnore]
        private TimeSpan _dueDate;
        [Newtonsoft.Json.JsonIgnore]
        private bool _dog;
        [Newtonsoft.Json.JsonIgnore]
        private bool _vehicle;
        [Newtonsoft.Json.JsonIgnore]
        private bool _canHelp;
        [Newtonsoft.Json.JsonIgnore]
        private bool _mountainVehicle;
        public TimeSpan FromDate
        {
            get => _fromDate;
            set
            {
                _fromDate = value;
                RaisePropertyChanged(nameof(FromDate));
            }
        }

        public TimeSpan DueDate
        {
            get => _dueDate;
            set
            {
                _dueDate = value;
                RaisePropertyChanged(nameof(DueDate));
            }
        }

        public bool Dog
        {
            get => _dog;
            set
            {
                _dog = value;
                RaisePropertyChanged(nameof(Dog));
            }
        }

        public bool Vehicle
        {
            get => _vehicle;
            set
            {
                _vehicle = value;
                RaisePropertyChanged(nameof(Vehicle));
            }
        }

        public bool CanHelp
        {
            get => _canHelp;
            set
            {
                _canHelp = value;
                RaisePropertyChanged(nameof(CanHelp));
            }
        }

        public bool MountaingVehicle
        {
            get => _mountainVehicle;
            set
            {
                _mountainVehicle = value;
                RaisePropertyChanged(nameof(MountaingVehicle));
            }
        }
        
        public bool Remove { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public Command ContactCommand
        {
            get
            {
                return new Command(async () =>
                {
                    string result = await Application.Current.MainPage.DisplayActionSheet("Wybierz akcję", "Anuluj", "", "Zadzwoń", "SMS");
                    if (result == "Zadzwoń")
                    {
#if ANDROID
                        await Launcher.OpenAsync(new Uri("tel:" + telefon));
#endif
                    }

                    else if (result == "SMS" && Sms.Default.IsComposeSupported)
                    {
                        SmsMessage message = new SmsMessage("", telefon);
                        await Sms.Default.ComposeAsync(message);
                    }


                }
                );
            }
        }
    }

    public class PlanModelApi
    {
        public string Gatunek { get; set; }
        public string Planowano { get; set; }
        public string Wykonano { get; set; }
        public string Pozostalo { get; set; }
    }
}
