/*
 * Loads the financial summary for one login. ShowBalance makes three API calls in turn (balance,
 * cash documents and settlements) and maps each result into bound properties. Each call is handled
 * on its own: a failed or non-"OK" result shows its own alert, and the method goes on to the next
 * call. IsBusy is raised at the start and cleared only after all three calls have finished.
 */
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;
using Elmevo.Models;
using GardaNor;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Controls;

namespace Elmevo.ViewModels
{
    public class FinancialInfoViewModel : BaseViewModel
    {
        string _login;
        public FinancialInfoViewModel(string login)
        {
            Title = "Informacje finansowe";
            this._login = login;
            Pozyskania = new ObservableCollection<PokazRozliczeniazPozyskaniaValues>();
            Kasa = new ObservableCollection<PokazKaseResponseTable>();
            // The account number is read from Settings once, when the view model is built.
            AccountNumber = Constants.Settings.KontoKola;
        }

        private string _hunterName;
        public string HunterName
        {
            get { return _hunterName; }
            set { _hunterName = value; RaisePropertyChanged(nameof(HunterName)); }
        }

        private string _balance;
        public string Balance
        {
            get { return _balance; }
            set { _balance = value; RaisePropertyChanged(nameof(Balance)); }
        }

        private string _info;
        public string Info
        {
            get { return _info; }
            set { _info = value; RaisePropertyChanged(nameof(Info)); }
        }

        private Microsoft.Maui.Graphics.Color _infoTextColor;
        public Microsoft.Maui.Graphics.Color InfoTextColor
        {
            get { return _infoTextColor; }
            set { _infoTextColor = value; RaisePropertyChanged(nameof(InfoTextColor)); }
        }

        private Microsoft.Maui.Controls.ImageSource _source;
        public Microsoft.Maui.Controls.ImageSource Source
        {
            get { return _source; }
            set { _source = value; RaisePropertyChanged(nameof(Source)); }
        }

        private string _accountNumber;
        public string AccountNumber
        {
            get { return _accountNumber; }
            set { _accountNumber = value; RaisePropertyChanged(nameof(AccountNumber)); }
        }

        private ObservableCollection<PokazKaseResponseTable> _kasa;
        public ObservableCollection<PokazKaseResponseTable> Kasa
        {
            get { return _kasa; }
            set { _kasa = value; RaisePropertyChanged(nameof(Kasa)); }
        }

        private ObservableCollection<PokazRozliczeniazPozyskaniaValues> _pozyskania;
        public ObservableCollection<PokazRozliczeniazPozyskaniaValues> Pozyskania
        {
            get { return _pozyskania; }
            set { _pozyskania = value; RaisePropertyChanged(nameof(Pozyskania)); }
        }

        internal async Task ShowBalance()
        {
            IsBusy = true;
            var result = await App.ApiService.ShowBalance(this._login, Address);
            // Only the first row of Tab is used.
            if (result != null && result?.Status == "OK")
            {
                HunterName = "Myśliwy: " + result.Tab[0].Mysliwy;
                Balance = "Saldo: " + result.Tab[0].Saldo;
                // Saldo is parsed with the invariant culture, so the dot is the decimal separator.
                // For example, "-12.50" gives the red message and dozaplaty.png, while "0" or
                // "12.50" give the green message and dozwrotu.png.
                Info = double.Parse(result.Tab[0].Saldo, CultureInfo.InvariantCulture) >= 0 ? "Zwrot dla myśliwego" : "Zaległość wobec koła łowieckiego";
                InfoTextColor = double.Parse(result.Tab[0].Saldo, CultureInfo.InvariantCulture) >= 0 ? Microsoft.Maui.Graphics.Colors.Green : Microsoft.Maui.Graphics.Colors.Red;
                Source = double.Parse(result.Tab[0].Saldo, CultureInfo.InvariantCulture) >= 0 ? Microsoft.Maui.Controls.ImageSource.FromFile("dozwrotu.png") : Microsoft.Maui.Controls.ImageSource.FromFile("dozaplaty.png");
            }
            else
                await Microsoft.Maui.Controls.Application.Current.MainPage.DisplayAlert("Info!", "Twoje konto jest zerowe.", "OK");


            var cashDocuments = await App.ApiService.PokazKase(this._login, Address);
            if (cashDocuments?.tab != null && cashDocuments?.status == "OK")
            {
                // Kasa and Pozyskania are cleared only when their call succeeds, so after a failed
                // call they keep whatever an earlier run loaded.
                Kasa.Clear();

                foreach (var item in cashDocuments.tab)
                {
                    // Any minus sign in the kwota text gives the row the #F0B2BE header colour;
                    // otherwise it gets #336633. These are System.Drawing colours from
                    // ColorTranslator.
                    item.HeaderColor = item.kwota.Contains("-") ? ColorTranslator.FromHtml("#F0B2BE") : ColorTranslator.FromHtml("#336633");
                    Kasa.Add(item);
                }
            }
            else
                await Microsoft.Maui.Controls.Application.Current.MainPage.DisplayAlert("Info!", "W kasie nie masz dokumentów.", "OK");

            var settlements = await App.ApiService.PokazRozliczeniazPozyskania(this._login, Address);
            if (settlements?.tab != null && settlements?.status == "OK")
            {
                Pozyskania.Clear();
                foreach (var item in settlements.tab)
                {
                    // The response items are changed in place before being added. For example, a
                    // Cena of "50" with Ryczalt "1" becomes "50 PLN / Ryczałt".
                    item.Cena = item.Cena + " PLN";
                    item.wartosc_tuszy = item.wartosc_tuszy + " PLN";
                    item.wartosc_zwrotu = item.wartosc_zwrotu + " PLN";
                    
                    if (item.Ryczalt == "1")
                        item.Cena = item.Cena + " / Ryczałt";
                    
                    Pozyskania.Add(item);
                }
            }
            else
                await Microsoft.Maui.Controls.Application.Current.MainPage.DisplayAlert("Info!", "Brak rozliczeń z pozyskania.", "OK");

            IsBusy = false;
        }
    }
}
