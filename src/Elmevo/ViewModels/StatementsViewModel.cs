/*
 * A view model that adds nothing to BaseViewModel.
 */
namespace Elmevo.ViewModels
{
    public class StatementsViewModel: BaseViewModel
    {
        public StatementsViewModel()
        {

        }
    }

}
