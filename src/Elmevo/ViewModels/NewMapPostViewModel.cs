using Elmevo.Constants;
using Elmevo.Models;
using Elmevo.Services;
using GardaNor;
using MauiEx;
using Microsoft.Maui.Storage;
using Plugin.LocalNotification;

namespace Elmevo.ViewModels
{
    public class NewMapPostViewModel : NewPostBaseViewModel
    {
        /// <summary>
        /// Loads the stored settings immediately; district and address are filled only when
        /// SetDistrictAndAddress is called.
        /// </summary>
        public NewMapPostViewModel(INavigation navigation)
        {
            Navigation = navigation;
            SetProperties();
        }

        public void SetDistrictAndAddress()
        {
            SelectedDistrict = Preferences.Default.ContainsKey("district") ? Preferences.Default.Get("district", string.Empty) : string.Empty;
            Address = Preferences.Default.ContainsKey("address") ? Preferences.Default.Get("address", string.Empty) : string.Empty;
        }
    }
}
