/*
 * Holds a bindable collection of PermissionModel items, and nothing in this class adds to it.
 * Assigning a new collection raises PropertyChanged, while changes inside it raise the
 * collection's own events.
 */
using Elmevo.ViewModel;
using System.Collections.ObjectModel;
using System.Security.Cryptography;

namespace Elmevo.ViewModels
{
    public class PermissionViewModel : BaseViewModel
    {
        private ObservableCollection<PermissionModel> _permissionCollection;

        public PermissionViewModel()
        {
            PermissionCollection = new ObservableCollection<PermissionModel>();
        }

        public ObservableCollection<PermissionModel> PermissionCollection
        {
            get => _permissionCollection;
            set { _permissionCollection = value; RaisePropertyChanged("PermissionCollection"); }

        }
    }
}
