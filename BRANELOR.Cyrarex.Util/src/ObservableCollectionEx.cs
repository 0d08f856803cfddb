using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// An ObservableCollection that also reports a change of one of its items: when an item
    /// raises ObserverNotification the collection raises a Reset CollectionChanged.
    /// </summary>
    public class ObservableCollectionEx<T> : ObservableCollection<T> where T : IObservedObject
    {
        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            Observe(item);
        }

        protected override void SetItem(int index, T item)
        {
            Forget(this[index]);
            base.SetItem(index, item);
            Observe(item);
        }

        protected override void RemoveItem(int index)
        {
            Forget(this[index]);
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (T item in this)
                Forget(item);
            base.ClearItems();
        }

        private void Observe(T item)
        {
            if (item != null)
                item.ObserverNotification += OnItemNotification;
        }

        private void Forget(T item)
        {
            if (item != null)
                item.ObserverNotification -= OnItemNotification;
        }

        private void OnItemNotification(object sender, EventArgs e)
        {
            var item = sender as IObservedObject;
            if (item != null && item.IsObserverRefreshing)
                return;
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
