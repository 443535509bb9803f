/*
 * Pairs a permission row type with a small view model that exposes an ObservableCollection of
 * those rows for binding.
 */
using System.Collections.ObjectModel;

namespace Elmevo.ViewModel
{
    public class PermissionModel
    {
        public int Id { get; set; }
        public string Person { get; set; }
        public string District { get; set; }
        public string Additional { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string CommentText { get; set; }

        /// <summary>
        /// True for any non-empty CommentText; null and empty both give false.
        /// </summary>
        public bool IsCommentVisible => !string.IsNullOrEmpty(CommentText);
    }

    public class ViewModel : NotificationObject
    {
        private ObservableCollection<PermissionModel> permission = new ObservableCollection<PermissionModel>();

        public ViewModel()
        {
        }

        public ObservableCollection<PermissionModel> PermissionCollection
        {
            get
            {
                return permission;
            }

            // Replacing the collection only swaps the stored reference; additions and removals
            // inside it are announced by ObservableCollection's own events.
            set
            {
                this.permission = value;
            }
        }
    }
}
