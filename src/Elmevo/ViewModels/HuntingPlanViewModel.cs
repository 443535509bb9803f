/*
 * Prepares the hunting-plan page and fetches its plans. InitializePage reads the theme from the
 * settings row with ID "1", and the district and address from Preferences. It derives text and
 * background colours from the theme, then calls GetDataAsync, which uses the district and address
 * it just stored. The page receives the plan collection, or null when nothing could be fetched.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Elmevo.ViewModel;
using GardaNor;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Storage;

namespace Elmevo.ViewModels
{
    public class HuntingPlanViewModel : BaseViewModel
    {
        public string Theme { get; set; }
        private string _district;
        private string _address;

        private Color _textColor;
        private Color _bgColor;

        public HuntingPlanViewModel()
        {

        }

        public async Task<ObservableCollection<PlanModel>> InitializePage()
        {
            Preferences.Default.Set("loading", "LastMain");
            var settings = App.Database.Table<db.Settings>();
            foreach (var configdb in settings)
            {
                // Only the row with ID "1" is read. If there is none, Theme stays null and the
                // dark colours below apply.
                if (configdb.ID == "1")
                {
                    Theme = configdb.THEME;
                    break;
                }
            }

            _district = Preferences.Default.ContainsKey("district") ? Preferences.Default.Get("district", string.Empty) : string.Empty;
            _address = Preferences.Default.ContainsKey("address") ? Preferences.Default.Get("address", string.Empty) : string.Empty;
            // Any theme other than exactly "light", null included, gives white text on a #414040
            // background.
            TextColor = Theme == "light" ? Color.FromArgb("#000000") : Color.FromArgb("#ffffff");
            BgColor = Theme == "light" ? Colors.White : Color.FromArgb("#414040");
            return await GetDataAsync();
        }

        /// <summary>
        /// A thrown exception and a null list both come back as null, so callers cannot tell them
        /// apart.
        /// </summary>
        private async Task<ObservableCollection<PlanModel>> GetDataAsync()
        {
            try
            {
                var list = await App.ApiService.GetPlans(_address, _district);
                if (list == null)
                    return null;

                return list;
            }
            catch { return null; }
        }

        public Color BgColor
        {
            get => _bgColor;
            set
            {
                _bgColor = value;
                RaisePropertyChanged("BgColor");
            }
        }

        public Color TextColor
        {
            get => _textColor;
            set
            {
                _textColor = value;
                RaisePropertyChanged("TextColor");
            }
        }
    }
}
