/*
 * Base view model that stores a busy flag and a title, raising PropertyChanged after each set so
 * bound views refresh, and resolves the API address from login settings or stored preferences.
 */
using System.ComponentModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;

namespace Elmevo.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        private bool isBusy;
        private string title;

        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                isBusy = value;
                // Raises even when the value is unchanged, since the setter never compares the old
                // value with the new one.
                RaisePropertyChanged(nameof(IsBusy));
            }
        }

        public string Title
        {
            get { return title; }
            set
            {
                title = value;
                RaisePropertyChanged(nameof(Title));
            }
        }

        public INavigation Navigation { get; set; }

        /// <summary>
        /// The club's API address: the one set at login, else the "address" preference.
        /// </summary>
        public string Address
        {
            get { return !string.IsNullOrEmpty(Constants.Settings.Address) ? Constants.Settings.Address : Preferences.Default.Get("address", string.Empty); }
        }

        public void RaisePropertyChanged(string propName)
        {
            // The null-conditional call makes raising with no subscribers a no-op.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
