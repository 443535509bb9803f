/*
 * At construction, reads the chosen district, the address and the "dodziewiatej" value from
 * Preferences, using an empty string for any key that is missing. It also writes "LastMain" under
 * "loading" and takes Theme from the settings row with ID "1". No value is refreshed after
 * construction.
 */
using Elmevo.Services;
using GardaNor;
using MauiEx;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Storage;
using Plugin.LocalNotification;

namespace Elmevo.ViewModels
{
    public class MapPostViewModel : BaseViewModel
    {
        public string SelectedDistrict { get; set; }
        public string Address { get; set; }
        public string ToNine { get; set; }
        /// <summary>
        /// Theme stays empty when no settings row has ID "1".
        /// </summary>
        public string Theme { get; set; } = string.Empty;

        public MapPostViewModel()
        {
            SelectedDistrict = Preferences.Default.ContainsKey("district") ? Preferences.Default.Get("district", string.Empty) : string.Empty;
            Address = Preferences.Default.ContainsKey("address") ? Preferences.Default.Get("address", string.Empty) : string.Empty;
            ToNine = Preferences.Default.ContainsKey("dodziewiatej") ? Preferences.Default.Get("dodziewiatej", string.Empty) : string.Empty;

            Preferences.Default.Set("loading", "LastMain");
            var settings = App.Database.Table<db.Settings>();
            foreach (var configdb in settings)
            {
                if (configdb.ID == "1")
                {
                    Theme = configdb.THEME;
                    break;
                }
            }
        }
    }
}
