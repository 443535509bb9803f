/*
 * Loads observations from the API into MenuItems. It clears the list first, so repeated calls do
 * not duplicate entries. A null response leaves the list empty and shows no message.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Elmevo.Models;

namespace Elmevo.ViewModels
{
    public class ObserwacjeViewModel : BaseViewModel
    {
        public ObservableCollection<Obserwacje> MenuItems { get; set; }
        public ObserwacjeViewModel()
        {
            MenuItems = new ObservableCollection<Obserwacje>();
        }

        public async Task Init()
        {
            IsBusy = true;
            MenuItems.Clear();
            var obserwacje = await GardaNor.App.ApiService.GetObserwacje();
            if(obserwacje == null)
            {
                IsBusy = false;
                return;
            }

            // Each item's Id is replaced by its 1-based position in the response, so the third
            // item becomes "3".
            int id = 1;
            foreach (var item in obserwacje.tab)
            {
                item.Id = id.ToString();
                id = id + 1;
                MenuItems.Add(item);
            }
            IsBusy = false;

        }
    }
}
