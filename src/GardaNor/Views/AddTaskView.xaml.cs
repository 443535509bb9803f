using Elmevo.db;
using Elmevo.ViewModels;
using MauiEx;
using System;
using System.Linq;

namespace GardaNor.Views;

/// <summary>
/// AddTask
/// </summary>
public partial class AddTaskView : ContentPage
{
    AddTaskViewModel _vm;
    string _login;

    /// <summary>
    /// Creates the page for adding a task
    /// </summary>
    /// <param name="login"></param>
    /// <param name="selectedDistrict"></param>
    public AddTaskView(string login, string selectedDistrict)
    {
        InitializeComponent();
        this.BindingContext = _vm = new AddTaskViewModel(login, selectedDistrict);
        _login = login;
        Resources = Elmevo.Constants.Settings.SetResources();
        // Deferred to the dispatcher so the login is written after the view is built; setting Text
        // from code also closes the list through the non-user branch.
        this.Dispatcher.Dispatch(() =>
        {
            HunterNameAutoComplete.Text = _login;
            HunterNameAutoComplete.IsSuggestionListOpen = false;
            HunterNameAutoComplete.Unfocus();
        });
    }

    /// <summary>
    /// Button save
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    async void Button_Clicked(object sender, EventArgs e)
    {
        // The page stays open when saving reports false.
        if (await _vm.SaveTask())
        {
            await Navigation.PopAsync();
        }
    }

    /// <summary>
    /// Name input edit
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Name_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Every focus gain clears the field, so the prefilled login is lost as soon as the box is
        // tapped.
        if (e.PropertyName == "IsFocused" && HunterNameAutoComplete.IsFocused)
        {
            this.Dispatcher.Dispatch(() =>
            {
                HunterNameAutoComplete.Text = string.Empty;
                HunterNameAutoComplete.IsSuggestionListOpen = true;
            });
        }
    }

    /// <summary>
    /// Loads the hunters' names for the suggestions
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private async void LoadHunterNames(object sender, EventArgs e)
    {
        _vm.HunterNameAutoDataSource = await App.ApiService.GetSurnames(_vm.Address);
    }

    protected async override void OnAppearing()
    {

    }

    /// <summary>
    /// Auto complete choose 
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void HunterNameAutoComplete_SuggestionChosen(object sender, AutoSuggestBoxSuggestionChosenEventArgs e)
    {
        // Assumes every suggestion is a Hunters item; any other type yields null and throws.
        HunterNameAutoComplete.Text = (e.SelectedItem as Hunters).Name;
        HunterNameAutoComplete.Unfocus();
    }

    /// <summary>
    /// Auto complete filter
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    private void AutoSuggestBox_TextChanged(object sender, AutoSuggestBoxTextChangedEventArgs args)
    {
        var box = sender as AutoSuggestBox;

        if (args.Reason == AutoSuggestionBoxTextChangeReason.UserInput)
        {
            //Set the ItemsSource to be your filtered dataset
            box.ItemsSource = _vm.HunterNameAutoDataSource.Where(x => x.Name.ToLower().Contains(_vm.Name.ToLower())).ToList();
        }
        else
        {
            // Text set from code (the login, a chosen name, the clear on focus) lands here, so the
            // list is closed and focus dropped instead of refiltering.
            this.Dispatcher.Dispatch(() =>
            {
                HunterNameAutoComplete.Unfocus();
                HunterNameAutoComplete.IsSuggestionListOpen = false;
            });

        }

    }
}
