/*
 * Base for calendar view models that raises PropertyChanged with a name the caller supplies, so
 * bound views can refresh; it declares no properties itself.
 */
using System.ComponentModel;
using Xamarin.Forms;
using XamForms.Controls;

namespace AlviVio.ViewModels
{
    public class CalendarBaseViewModel : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged implementation

        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string propertyName)
        {
            // Raising is skipped when no handler is subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
