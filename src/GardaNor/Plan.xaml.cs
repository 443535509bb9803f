/*
 * Shows a hunting plan as a stack of colored rows, one per plan entry that passes a count filter.
 * The constructor creates the view model, makes it the binding context and builds the title from
 * Settings.Districts. Each time the page appears, InitializePage is awaited. A null result shows
 * an alert and leaves the page. Otherwise the rows are rebuilt, with their colors chosen from the
 * parsed counts, whether the name contains "RAZEM", and the view model's Theme.
 */
using Elmevo.Constants;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Elmevo.ViewModel;
using Elmevo.ViewModels;
using GardaNor.Controls;
using System;

namespace GardaNor;

public partial class Plan : ContentPage
{
    /// <summary>
    /// Set once in the constructor; read later for InitializePage and for Theme when row colors are
    /// picked.
    /// </summary>
    HuntingPlanViewModel _vm;

    public Plan()
    {
        InitializeComponent();
        _vm = new HuntingPlanViewModel();
        this.BindingContext = _vm;
        // Settings.Districts is read only here, so a later change shows in the title only on a new
        // Plan instance.
        this.Title = "Wykonanie Planu Obw. " + Settings.Districts;
    }

    protected async override void OnAppearing()
    {
        base.OnAppearing();

        var result = await _vm.InitializePage();

        if (result == null)
        {
            // With a null accept button the alert has only the "OK" cancel button, which makes
            // DisplayAlert return false, so dismissing it pops the page.
            var answer = await DisplayAlert("Plan", "Brak planu.", null, "OK");
            if (!answer)
            {
                await Navigation.PopAsync();
            }
        }
        else
        {
            // Rows of an earlier appearance are dropped before the rows are built again.
            animalStack.Children.Clear();
            foreach (var item in result)
            {
                // Any field that Int32.Parse rejects, or a null Animal, throws here. The empty
                // catch skips that item and the loop goes on. Every property is parsed before Add,
                // so a failed item adds no partial row.
                try
                {
                    // Only items with CountPlanned above zero or CountLeft below zero get a row;
                    // planned 0 with left 0 or left 3 shows nothing. The branches below test
                    // CountLeft as equal to, above or below zero, split by "RAZEM", so each item
                    // adds at most one row.
                    if (Int32.Parse(item.CountPlanned) > 0 || Int32.Parse(item.CountLeft) < 0 ||
                        (Int32.Parse(item.CountPlanned) > 0 && Int32.Parse(item.CountLeft) == 0) ||
                        (Int32.Parse(item.CountPlanned) == 0 && Int32.Parse(item.CountLeft) < 0))
                    {
                        // A fully used plan entry: planned 5, done 5, left 0 gives a pink row with
                        // black text and border in both themes.
                        if (Int32.Parse(item.CountPlanned) > 0 && Int32.Parse(item.CountLeft) == 0 && !item.Animal.Contains("RAZEM"))
                        {
                            animalStack.Children.Add(new PlanItemControl
                            {
                                BackgroundColor = Int32.Parse(item.CountLeft) == 0 ? Color.FromArgb("#ffadad") :
                            (_vm.Theme == "light" ? Colors.White : Color.FromArgb("#414040")),
                                AnimalName = item.Animal,
                                AnimalNumberDone = Int32.Parse(item.CountDone),
                                AnimalNumberLeft = Int32.Parse(item.CountLeft),
                                AnimalNumber = Int32.Parse(item.CountPlanned),
                                Number = Int32.Parse(item.No),
                                TextColor = (_vm.Theme == "light" ? Color.FromArgb("#000000") : Color.FromArgb("#000000")),
                                BorderColor = (_vm.Theme == "light" ? Color.FromArgb("#000000") : Color.FromArgb("#000000"))
                            });
                        }

                        // A plan still open, such as planned 5, done 2, left 3. The background is
                        // white in the light theme and dark gray otherwise, with text and border
                        // flipped to match.
                        if (Int32.Parse(item.CountPlanned) > 0 && Int32.Parse(item.CountLeft) > 0 && !item.Animal.Contains("RAZEM"))
                        {
                            animalStack.Children.Add(new PlanItemControl
                            {
                                BackgroundColor = Int32.Parse(item.CountLeft) == 0 ? Color.FromArgb("#ffadad") :
                           (_vm.Theme == "light" ? Colors.White : Color.FromArgb("#414040")),
                                AnimalName = item.Animal,
                                AnimalNumberDone = Int32.Parse(item.CountDone),
                                AnimalNumberLeft = Int32.Parse(item.CountLeft),
                                AnimalNumber = Int32.Parse(item.CountPlanned),
                                Number = Int32.Parse(item.No),
                                TextColor = (_vm.Theme == "light" ? Color.FromArgb("#000000") : Color.FromArgb("#ffffff")),
                                BorderColor = (_vm.Theme == "light" ? Color.FromArgb("#000000") : Color.FromArgb("#ffffff"))
                            });

                        }

                        // A "RAZEM" row with a positive remainder is drawn on green with white
                        // text. If CountPlanned is 0, the filter above has already dropped it.
                        if (Int32.Parse(item.CountLeft) > 0 && item.Animal.Contains("RAZEM"))
                        {
                            animalStack.Children.Add(new PlanItemControl
                            {
                                BackgroundColor = Color.FromArgb("#336633"),
                                AnimalName = item.Animal,
                                AnimalNumberDone = Int32.Parse(item.CountDone),
                                AnimalNumberLeft = Int32.Parse(item.CountLeft),
                                AnimalNumber = Int32.Parse(item.CountPlanned),
                                Number = Int32.Parse(item.No),
                                TextColor = Color.FromArgb("#ffffff"),
                                BorderColor = (_vm.Theme == "light" ? Color.FromArgb("#000000") : Color.FromArgb("#ffffff"))
                            });
                        }

                        // More taken than planned, such as planned 5, done 7, left -2, gives a
                        // pink row. This branch also catches entries where CountPlanned is 0.
                        if (Int32.Parse(item.CountLeft) < 0 && !item.Animal.Contains("RAZEM"))
                        {
                            animalStack.Children.Add(new PlanItemControl
                            {
                                BackgroundColor = Int32.Parse(item.CountLeft) < 0 ? Color.FromArgb("#ffadad") :
                           (_vm.Theme == "light" ? Colors.White : Color.FromArgb("#414040")),
                                AnimalName = item.Animal,
                                AnimalNumberDone = Int32.Parse(item.CountDone),
                                AnimalNumberLeft = Int32.Parse(item.CountLeft),
                                AnimalNumber = Int32.Parse(item.CountPlanned),
                                Number = Int32.Parse(item.No),
                                TextColor = (_vm.Theme == "light" ? Color.FromArgb("#000000") : Color.FromArgb("#000000")),
                                BorderColor = (_vm.Theme == "light" ? Color.FromArgb("#000000") : Color.FromArgb("#000000"))
                            });
                        }

                        // A "RAZEM" row with nothing left, or overdrawn, is pink with black text,
                        // whatever the theme.
                        if (Int32.Parse(item.CountLeft) <= 0 && item.Animal.Contains("RAZEM"))
                        {
                            animalStack.Children.Add(new PlanItemControl
                            {
                                BackgroundColor = Color.FromArgb("#ffadad"),
                                AnimalName = item.Animal,
                                AnimalNumberDone = Int32.Parse(item.CountDone),
                                AnimalNumberLeft = Int32.Parse(item.CountLeft),
                                AnimalNumber = Int32.Parse(item.CountPlanned),
                                Number = Int32.Parse(item.No),
                                TextColor = (_vm.Theme == "light" ? Color.FromArgb("#000000") : Color.FromArgb("#000000")),
                                BorderColor = (_vm.Theme == "light" ? Color.FromArgb("#000000") : Color.FromArgb("#000000"))
                            });
                        }
                    }
                }
                catch
                {

                }
            }
        }
    }

    /// <summary>
    /// Returning true marks the back press as handled, which stops MAUI's default back step. The
    /// page pops itself instead, and PopAsync is started without being awaited.
    /// </summary>
    protected override bool OnBackButtonPressed()
    {
        Navigation.PopAsync();
        return true;
    }
}
