/*
 * Shows the maintenance plan for a login and district, and reloads it through the view model each
 * time the page appears. Tapping an entry checks its date and headcount, and past or full entries
 * only raise an alert.
 */
using Elmevo.Constants;
using Elmevo.Models;
using Elmevo.ViewModels;
using Microsoft.Maui.Controls.Xaml;

namespace GardaNor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MaintenancePlan : ContentPage
    {
        private readonly MaintenancePlanViewModel _vm;
        public MaintenancePlan(string login, string selectedDistrict)
        {
            InitializeComponent();
            // The same view model instance is kept in _vm so that OnAppearing can reload it.
            BindingContext = _vm = new MaintenancePlanViewModel(login, selectedDistrict);
            Resources = Settings.SetResources();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, so returning from the detail page reloads the plan.
            _vm.LoadPlan();
        }

        private async void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var model = e.Item as PlanPracResponseValues;

            try
            {
                // DataPracy is read as year, month and day separated by hyphens.
                var dataArr = model.DataPracy.Split('-');
                var dataPracy = new DateTime(int.Parse(dataArr[0]), int.Parse(dataArr[1]), int.Parse(dataArr[2]));

                if (dataPracy.Date < DateTime.Today)
                {
                    await DisplayAlert("Uwaga!", "Wskazana praca już się odbyła", "OK");
                    return;                  
                }
                else if (int.Parse(model.IloscPracownikow) >= int.Parse(model.MaxIloscOsob))
                {
                    // Reached when the staff count meets the maximum, for example 5 of 5, and the
                    // page does not navigate.
                    await DisplayAlert("Uwaga!", "Ilość osób jest wystarczająca", "OK");
                    return;
                }
            }
            catch
            {

            }
            await Navigation.PushAsync(new MaintenanceDetailPage(model));
        }
    }
}
