/*
 * Shows a popup of filter names as check boxes and reports the user's choices back. The
 * constructor copies each name and on/off value from the given dictionary into Entries and binds
 * it to FilterList, and tapping a row flips its check. OK rebuilds a dictionary from Entries,
 * raises FilterNamesChanged with it and closes the popup. Cancel only closes it, so subscribers
 * see only confirmed choices.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Mopups.Interfaces;
using Elmevo;
using System;

namespace GardaNor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MapFilters
    {
        private readonly IPopupNavigation popupNavigation;
        private ObservableCollection<CheckBoxLabel> entries;

        public ObservableCollection<CheckBoxLabel> Entries
        {
            get
            {
                return entries;
            }
            set
            {
                entries = value;
            }
        }
        public event EventHandler<FilterNamesChangedEventArgs> FilterNamesChanged;

        public MapFilters(Dictionary<string, bool> filterNames)
        {
            InitializeComponent();

            // Fetched as the global instance; both buttons use it to close this popup.
            popupNavigation = DependencyService.Get<IPopupNavigation>(DependencyFetchTarget.GlobalInstance);
            Entries = new ObservableCollection<CheckBoxLabel>();
            foreach (var entry in filterNames)
            {
                Entries.Add(new CheckBoxLabel
                {
                    IsChecked = entry.Value,
                    Title = entry.Key
                });
            }
            FilterList.ItemsSource = Entries;
        }

        async void ok_Clicked(object sender, EventArgs e)
        {
            Dictionary<string, bool> filterNames = new Dictionary<string, bool>();

            foreach (CheckBoxLabel checkBoxLabel in Entries)
            {
                // Titles start as the given dictionary's keys, so they are unique; Add throws if
                // two entries share a title.
                filterNames.Add(checkBoxLabel.Title, checkBoxLabel.IsChecked);
            }

            // With no subscriber nothing is raised, but the popup still closes.
            FilterNamesChanged?.Invoke(this, new FilterNamesChangedEventArgs { Entries = filterNames });

            await popupNavigation.PopAsync();
        }

        async void cancel_Clicked(object sender, EventArgs e)
        {
            await popupNavigation.PopAsync();
        }
        void listItemClicked(object sender, ItemTappedEventArgs e)
        {
            var item = e.Item as CheckBoxLabel;
            // A tap anywhere on the row toggles its filter.
            item.IsChecked = !item.IsChecked;
        }
        public class FilterNamesChangedEventArgs : EventArgs
        {
            public Dictionary<string, bool> Entries { get; set; }
        }
    }
}
