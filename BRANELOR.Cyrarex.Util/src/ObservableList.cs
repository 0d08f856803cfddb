using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// An observable collection with range operations and bulk operations that send one
    /// Reset notification at their end instead of one per change.
    /// </summary>
    public class ObservableList<T> : ObservableCollection<T>
    {
        private int _bulkDepth;
        private bool _changedInBulk;
        private bool _resetWhenBulkDone = true;

        public ObservableList()
        {
        }

        public ObservableList(IEnumerable<T> collection)
            : base(collection)
        {
        }

        /// <summary>
        /// Adds each item in turn, as Add does.
        /// </summary>
        public void AddRange(IEnumerable<T> items)
        {
            foreach (T item in items.ToList())
            {
                Add(item);
            }
        }

        /// <summary>
        /// Inserts the items in turn from index on, as Insert does.
        /// </summary>
        public void InsertRange(int index, IEnumerable<T> items)
        {
            foreach (T item in items.ToList())
            {
                Insert(index++, item);
            }
        }

        /// <summary>
        /// Removes the items from index to the end, without passing each through RemoveItem, and
        /// notifies once.
        /// </summary>
        public void RemoveRange(int index)
        {
            CheckReentrancy();
            while (Count > index)
            {
                Items.RemoveAt(index);
            }
            OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Removes each of the items in turn, as Remove does.
        /// </summary>
        public void RemoveRange(IEnumerable<T> items)
        {
            foreach (T item in items.ToList())
            {
                Remove(item);
            }
        }

        /// <summary>
        /// Runs the action on each item of a copy of the list, so the action may change the list.
        /// </summary>
        public void ForEach(Action<T> action)
        {
            foreach (T item in this.ToList())
            {
                action(item);
            }
        }

        /// <summary>
        /// Holds back notifications until the returned object is disposed; then one Reset is sent
        /// if anything changed.
        /// </summary>
        public IDisposable BeginBulkOperation()
        {
            return BeginBulkOperation(true);
        }

        /// <summary>
        /// As BeginBulkOperation(); with sendResetWhenDone false the held-back notifications are
        /// dropped and no Reset is sent at the end.
        /// </summary>
        public IDisposable BeginBulkOperation(bool sendResetWhenDone)
        {
            if (_bulkDepth == 0)
            {
                _resetWhenBulkDone = sendResetWhenDone;
            }
            _bulkDepth++;
            return new BulkOperation(this);
        }

        /// <summary>
        /// Sends the given notification, or a Reset when none is given.
        /// </summary>
        public void ForceChangeNotification(NotifyCollectionChangedEventArgs e = null)
        {
            OnCollectionChanged(e ?? new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (_bulkDepth > 0)
            {
                _changedInBulk = true;
                return;
            }
            base.OnCollectionChanged(e);
        }

        private void EndBulkOperation()
        {
            if (--_bulkDepth == 0 && _changedInBulk)
            {
                _changedInBulk = false;
                if (_resetWhenBulkDone)
                    ForceChangeNotification();
            }
        }

        private sealed class BulkOperation : IDisposable
        {
            private ObservableList<T> _list;

            public BulkOperation(ObservableList<T> list)
            {
                _list = list;
            }

            public void Dispose()
            {
                if (_list != null)
                {
                    _list.EndBulkOperation();
                    _list = null;
                }
            }
        }
    }
}
