/*
 * On construction, queues a load of the user's own shooting entries on the current thread's
 * dispatcher. While loading it sets IsBusy, and it waits 500 ms before calling the API. It then
 * either alerts that no valid entries exist or replaces Items with the returned ones.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Elmevo.Models;
using GardaNor;
using Microsoft.Maui.Dispatching;

namespace Elmevo.ViewModels
{
    public class MojeOdstrzalyViewModel : BaseViewModel
    {
        public ObservableCollection<OdstrzalyTabValues> Items { get; set; }

        public MojeOdstrzalyViewModel()
        {
            Items = new ObservableCollection<OdstrzalyTabValues>();
            Init();
        }

        public void Init()
        {
            // Init needs a thread that has a dispatcher, such as the UI thread. The work is
            // queued, so Init returns at once.
            Dispatcher.GetForCurrentThread().Dispatch( async () =>
            {
                IsBusy = true;
                await Task.Delay(500);
                var response = await App.ApiService.MojeOdstrzaly();
                // A null response or an empty list only shows the alert, and Items keeps its
                // previous contents.
                if (response == null || response.tab.Length == 0)
                {
                    await Application.Current.MainPage.DisplayAlert("Uwaga", "Brak ważnych odstrzałów!", "OK");
                }
                else
                {
                    Items.Clear();
                    foreach (var item in response.tab)
                    {
                        Items.Add(item);
                    }
                }
                IsBusy = false;
            });
        }
    }
}
