using System;

namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// An item that tells the collection holding it that it changed and must be redrawn
    /// (see ObservableCollectionEx).
    /// </summary>
    public interface IObservedObject
    {
        /// <summary>
        /// True while the item is being redrawn; its notifications are then not passed on.
        /// </summary>
        bool IsObserverRefreshing { get; set; }

        /// <summary>
        /// Raised by the item when it changed.
        /// </summary>
        event EventHandler ObserverNotification;
    }
}
