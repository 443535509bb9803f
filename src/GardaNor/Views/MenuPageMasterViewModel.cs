/*
 * Builds the list of side-menu entries that a MAUI view binds to, and exposes an Opacity that dims
 * the menu for one member type. The constructor creates the collection, starts RefreshBurger
 * without awaiting it, and then checks the member type. RefreshBurger waits until two Settings
 * values are non-empty, clears the list and refills it from the current month and the Zarzad
 * value. It then calls filterItems, which may drop entry 10 and always adds entry 11. Opacity
 * changes are reported through OnPropertyChanged, and list changes through the
 * ObservableCollection itself.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Elmevo;
using Elmevo.Constants;
using Elmevo.Views;

namespace GardaNor.Views
{
    public class MenuPageMasterViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field for Opacity; the menu starts fully opaque.
        /// </summary>
        private double opacity = 1;

        public MenuPageMasterViewModel()
        {
            MenuItems = new ObservableCollection<MenuPageMenuItem>();
            // RefreshBurger is async void and is not awaited. If Settings are already filled, the
            // whole list is built before the next line runs. If not, the call returns at its first
            // await and the list stays empty until a later retry fills it.
            RefreshBurger();
            
            // An exact string comparison; only this value dims the menu to half opacity.
            if (Settings.TypCzlonka == "Org.kontr.")
            {
                Opacity = 0.5;
            }
        }

        /// <summary>
        /// The methods here only add to, remove from or clear this one instance; they never assign
        /// a new collection.
        /// </summary>
        public ObservableCollection<MenuPageMenuItem> MenuItems { get; set; }

        public double Opacity
        {
            get => opacity;
            // Each set raises PropertyChanged with the name Opacity, supplied by CallerMemberName,
            // even when the value is unchanged.
            set
            {
                opacity = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Assumes the list holds at least two items, because the insert index is Count - 2. Every
        /// list built below holds 9 to 12 items. In the "N" lists, entry 10 is never present, so
        /// the removal finds nothing.
        /// </summary>
        void filterItems()
        {
            if (Settings.OdstrzałyJednoznaczne != "1")
            {
                var existingItem = MenuItems.FirstOrDefault(x => x.Id == 10);
                if (existingItem != null)
                {
                    MenuItems.Remove(existingItem);
                }
            }
            
            // Runs in every case, so entry 11 is always added before the last two entries. For
            // example, in the 12-item list with the flag "1", Count - 2 = 10 puts it after "Edytuj
            // profil". With any other flag, entry 10 is removed first, and Count - 2 = 9 gives the
            // same spot.
            MenuItems.Insert(MenuItems.Count - 2, new MenuPageMenuItem { Title = "Zgłoś dzika do WET-u", Image = ImageSource.FromFile("boar"), Id = 11 });

        }
        
        /// <summary>
        /// Polls instead of failing. While either setting is null or empty, it waits 1000 ms and
        /// calls itself again, with no retry limit. Because it is async void, callers cannot await
        /// it or catch its exceptions.
        /// </summary>
        public async void RefreshBurger()
        {
            if (string.IsNullOrEmpty(Settings.Zarzad) || string.IsNullOrEmpty(Settings.OdstrzałyJednoznaczne))
            {
                // The recursive call after the delay is a fresh invocation, so any number of
                // retries still ends in a single rebuild.
                await Task.Delay(1000);
                RefreshBurger();
                return;
            }
            
            // Clearing first makes a repeated call rebuild the list rather than append a second
            // copy.
            MenuItems.Clear();
            // Chooses the season from local time: August to February take this branch, March to
            // July the other. For example, month 3 fails both tests and goes to the else branch.
            if (DateTime.Now.Month > 7 || DateTime.Now.Month < 3)
            {
                // Only the exact value "N" gets the shorter list. Any other non-empty value gets
                // the longer one, which adds entries 6 and 10, and 2 in this season.
                if (Settings.Zarzad == "N")
                {
                    MenuItems.Add(new MenuPageMenuItem { Id = 0, Title = "Menu", Image = ImageSource.FromFile("burgerbars") });
                    MenuItems.Add(new MenuPageMenuItem { Id = 1, Title = "Konfiguracja", Image = ImageSource.FromFile("burgergears") });
                    MenuItems.Add(new MenuPageMenuItem { Id = 3, Title = "Okresy polowań", Image = ImageSource.FromFile("burgercrosshairs") });
                    MenuItems.Add(new MenuPageMenuItem { Id = 8, Title = "Pomocna dłoń", Image = ImageSource.FromFile("helpmymenu") });
                    MenuItems.Add(new MenuPageMenuItem { Id = 9, Title = "Kupię/Sprzedam", Image = ImageSource.FromFile("sale") });
                    MenuItems.Add(new MenuPageMenuItem { Id = 12, Title = "Obserwacje", Image = ImageSource.FromFile("burgercrosshairs") });
                    MenuItems.Add(new MenuPageMenuItem { Id = 5, Title = "Edytuj profil", Image = ImageSource.FromFile("changepswd") });
                    MenuItems.Add(new MenuPageMenuItem { Id = 13, Title = "Uchwały", Image = ImageSource.FromFile("checklist") });
                    MenuItems.Add(new MenuPageMenuItem { Id = 4, Title = "Wyloguj", Image = ImageSource.FromFile("burgerpower") });
                    filterItems();
                }
                else
                {
                    MenuItems.Add(new MenuPageMenuItem { Id = 0, Title = "Menu", Image = ImageSource.FromFile("burgerbars") });
                    MenuItems.Add(new MenuPageMenuItem { Id = 1, Title = "Konfiguracja", Image = ImageSource.FromFile("burgergears") });
                    // Id 2 carries a different title and image depending on the season
                    // ("Zbiorówki" in the other branch), so the same Id stands for different
                    // entries across the year.
                    MenuItems.Add(new MenuPageMenuItem { Id = 2, Title = "Prace gospodarcze", Image = ImageSource.FromFile("burgertools") });
                    MenuItems.Add(new MenuPageMenuItem { Id = 3, Title = "Okresy polowań", Image = ImageSource.FromFile("burgercrosshairs") });
                    MenuItems.Add(new MenuPageMenuItem { Id = 6, Title = "Szkody łowieckie", Image = ImageSource.FromFile("klos") });
                    MenuItems.Add(new MenuPageMenuItem { Id = 8, Title = "Pomocna dłoń", Image = ImageSource.FromFile("helpmymenu") });
                    MenuItems.Add(new MenuPageMenuItem { Id = 9, Title = "Kupię/Sprzedam", Image = ImageSource.FromFile("sale") });
                    MenuItems.Add(new MenuPageMenuItem { Id = 10, Title = "Moje odstrzały", Image = ImageSource.FromFile("checklist") });
                    MenuItems.Add(new MenuPageMenuItem { Id = 12, Title = "Obserwacje", Image = ImageSource.FromFile("burgercrosshairs") });
                    MenuItems.Add(new MenuPageMenuItem { Id = 5, Title = "Edytuj profil", Image = ImageSource.FromFile("changepswd") });
                    MenuItems.Add(new MenuPageMenuItem { Id = 13, Title = "Uchwały", Image = ImageSource.FromFile("checklist") });
                    MenuItems.Add(new MenuPageMenuItem { Id = 4, Title = "Wyloguj", Image = ImageSource.FromFile("burgerpower") });
                    filterItems();
                }
            }
            else
            {
                // Same split on Zarzad as above. In this season, both lists include entry 2.
                if (Settings.Zarzad == "N")
                {
                    MenuItems.Add(new MenuPageMenuItem { Id = 0, Title = "Menu", Image = ImageSource.FromFile("burgerbars") });
                    MenuItems.Add(new MenuPageMenuItem { Id = 1, Title = "Konfiguracja", Image = ImageSource.FromFile("burgergears") });
                    MenuItems.Add(new MenuPageMenuItem { Id = 2, Title = "Zbiorówki", Image = ImageSource.FromFile("burgerusers") });
                    MenuItems.Add(new MenuPageMenuItem { Id = 3, Title = "Okresy polowań", Image = ImageSource.FromFile("burgercrosshairs") });
                    MenuItems.Add(new MenuPageMenuItem { Id = 8, Title = "Pomocna dłoń", Image = ImageSource.FromFile("helpmymenu") });
                    MenuItems.Add(new MenuPageMenuItem { Id = 9, Title = "Kupię/Sprzedam", Image = ImageSource.FromFile("sale") });
                    MenuItems.Add(new MenuPageMenuItem { Id = 12, Title = "Obserwacje", Image = ImageSource.FromFile("burgercrosshairs") });
                    MenuItems.Add(new MenuPageMenuItem { Id = 5, Title = "Edytuj profil", Image = ImageSource.FromFile("changepswd") });
                    MenuItems.Add(new MenuPageMenuItem { Id = 13, Title = "Uchwały", Image = ImageSource.FromFile("checklist") });
                    MenuItems.Add(new MenuPageMenuItem { Id = 4, Title = "Wyloguj", Image = ImageSource.FromFile("burgerpower") });
                    filterItems();
                }
                else
                {
                    MenuItems.Add(new MenuPageMenuItem { Id = 0, Title = "Menu", Image = ImageSource.FromFile("burgerbars") });
                    MenuItems.Add(new MenuPageMenuItem { Id = 1, Title = "Konfiguracja", Image = ImageSource.FromFile("burgergears") });
                    MenuItems.Add(new MenuPageMenuItem { Id = 2, Title = "Zbiorówki", Image = ImageSource.FromFile("burgerusers") });
                    MenuItems.Add(new MenuPageMenuItem { Id = 3, Title = "Okresy polowań", Image = ImageSource.FromFile("burgercrosshairs") });
                    MenuItems.Add(new MenuPageMenuItem { Id = 6, Title = "Szkody łowieckie", Image = ImageSource.FromFile("klos") });
                    MenuItems.Add(new MenuPageMenuItem { Id = 8, Title = "Pomocna dłoń", Image = ImageSource.FromFile("helpmymenu") });
                    MenuItems.Add(new MenuPageMenuItem { Id = 9, Title = "Kupię/Sprzedam", Image = ImageSource.FromFile("sale") });
                    MenuItems.Add(new MenuPageMenuItem { Id = 10, Title = "Moje odstrzały", Image = ImageSource.FromFile("checklist") });
                    MenuItems.Add(new MenuPageMenuItem { Id = 12, Title = "Obserwacje", Image = ImageSource.FromFile("burgercrosshairs") });
                    MenuItems.Add(new MenuPageMenuItem { Id = 5, Title = "Edytuj profil", Image = ImageSource.FromFile("changepswd") });
                    MenuItems.Add(new MenuPageMenuItem { Id = 13, Title = "Uchwały", Image = ImageSource.FromFile("checklist") });
                    MenuItems.Add(new MenuPageMenuItem { Id = 4, Title = "Wyloguj", Image = ImageSource.FromFile("burgerpower") });
                    filterItems();
                }
            }
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// CallerMemberName fills propertyName with the calling member's name, so setters can call
        /// this without arguments.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // The null-conditional call makes this do nothing when there are no subscribers.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
