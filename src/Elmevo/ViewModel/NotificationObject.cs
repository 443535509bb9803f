/*
 * Lets derived view models announce a property change by name through the standard PropertyChanged
 * event.
 */
using System.ComponentModel;

namespace Elmevo.ViewModel
{
    public class NotificationObject : INotifyPropertyChanged
    {
        public void RaisePropertyChanged(string propName)
        {
            // Raises only when a handler is subscribed.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        public event PropertyChangedEventHandler? PropertyChanged;
    }
}
