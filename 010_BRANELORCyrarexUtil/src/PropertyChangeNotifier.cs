using System.ComponentModel;
using System.Windows.Threading;

namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// Base of the data models: a dispatcher-bound object that tells its listeners before and
    /// after a property changes.
    /// </summary>
    public abstract class PropertyChangeNotifier : DispatcherObject, INotifyPropertyChanged, INotifyPropertyChanging
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public event PropertyChangingEventHandler PropertyChanging;

        protected void SendPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void SendPropertyChanging(string propertyName)
        {
            PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));
        }
    }
}
