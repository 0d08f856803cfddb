using System.ComponentModel;
using System.Windows.Threading;

namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// Base of the data models: an object bound to the dispatcher of the thread that creates it,
    /// which tells its listeners before and after a property changes.
    /// </summary>
    public abstract class PropertyChangeNotifier : DispatcherObject, INotifyPropertyChanged, INotifyPropertyChanging
    {
        // Runs before DispatcherObject's constructor, so that the creating thread has a dispatcher
        // for it to take (Mono's DispatcherObject only takes an existing one).
        private readonly Dispatcher _creatorDispatcher = Dispatcher.CurrentDispatcher;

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
