using System;
using System.Xml.Serialization;

namespace BRANELOR.Cyrarex.Core
{
    /// <summary>
    /// This class represents a content of a container. When this content has been stored inside a container
    /// it will have its TopContainer and Parent properties set to valid references.
    /// </summary>
    /// <typeparam name="topContainerT">type of the TopContainer this object is added to</typeparam>
    [Serializable]
    public abstract class StorageContentBase<topContainerT> : IStorageContent, ISynchronizable
        where topContainerT : class, IStorageContainer, ISynchronizable
    {
        #region Fields
        private IStorageContainer _parent;
        private topContainerT _topContainer;
        #endregion Fields

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the StorageContentBase class.
        /// </summary>
        protected StorageContentBase()
        {
        }

        #endregion Constructors

        #region Properties
        /// <summary>
        /// This property refers to the direct parent container
        /// </summary>
        [XmlIgnore]
        public IStorageContainer Parent
        {
            get
            {
                return _parent;
            }
            set
            {
                // Only a different reference triggers the hooks, so reassigning the same parent
                // does nothing.
                if (!object.ReferenceEquals(_parent, value))
                {
                    if (value != null && !IsValidParent(value))
                        throw new ArgumentException("The container is not a valid parent for this object.", "value");
                    OnParentChanging(value);
                    _parent = value;
                    OnParentChanged();
                    // Update the top container when the parent changes.
                    UpdateTopContainer();
                }
            }
        }

        /// <summary>
        /// Top container of this object.
        /// This property is the KeywordFile object for e.g. KeywordEntry object and the referencing Loads, Supports, etc. object.
        /// </summary>
        [XmlIgnore]
        public topContainerT TopContainer
        {
            get
            {
                return _topContainer;
            }
            // Changing the top container happens under the old container's read lock; that lock
            // may be null when no container is set, which the using statement allows.
            protected set
            {
                if (!object.ReferenceEquals(_topContainer, value))
                {
                    // Note: Do not check if the calling thread holds the lock because this object can be either moved up or down the tree hence the top container can be any of it ancestors.
                    using (WaitToReadLock())
                    {
                        // Allegiance events bracket the change so listeners can detach from the
                        // old container before and attach to the new one after.
                        SendEvent(ChangingAllegiance);
                        OnTopContainerChanging(value);
                        _topContainer = value;
                        OnTopContainerChanged();
                        SendEvent(ChangedAllegiance);
                    }
                }
            }
        }
        #endregion Properties

        #region Events
        /// <summary>
        /// Object is about to change alligance from one container to another
        /// </summary>
        public event EventHandler ChangingAllegiance;

        /// <summary>
        /// Object is changed alligance from one container to another
        /// </summary>
        public event EventHandler ChangedAllegiance;
        #endregion Events

        #region Methods

        /// <summary>
        /// Derived classes recompute the top container from the new parent; called after every
        /// parent change.
        /// </summary>
        internal abstract void UpdateTopContainer();

        /// <summary>
        /// Each derived class should implement its own validation
        /// </summary>
        /// <param name="value">object to be validated</param>
        /// <returns>true if object is valid container</returns>
        protected virtual bool IsValidParent(IStorageContainer value)
        {
            return true;
        }

        /// <summary>
        /// Method is invoked before the parent is changed with the new value
        /// </summary>
        /// <param name="value">new value for the parent</param>
        protected virtual void OnParentChanging(IStorageContainer value)
        {
        }

        /// <summary>
        /// Method is invoked before the top container is changed with the new value.
        /// </summary>
        /// <param name="value">new value for the top container</param>
        protected virtual void OnTopContainerChanging(topContainerT value)
        {
        }

        /// <summary>
        /// Method is invoked after the parent is changed
        /// </summary>
        protected virtual void OnParentChanged()
        {
        }

        /// <summary>
        /// Method is invoked after the top container is changed.
        /// </summary>
        protected virtual void OnTopContainerChanged()
        {
        }

        /// <summary>
        /// Get a reference to the parent object as requested type
        /// </summary>
        /// <typeparam name="parentT">A type to which the object can be cast</typeparam>
        /// <returns>Parent object reference as requested type. Null if parent is not declared 'parentT'</returns>
        public parentT GetParent<parentT>()
            where parentT : class, IStorageContainer
        {
            return _parent as parentT;
        }

        /// <summary>
        /// Wait to lock the calling thread
        /// </summary>
        /// <returns>complex object that must be disposed when thread no longer needs the lock</returns>
        public IDisposable WaitToReadLock()
        {
            // Returns null when not inside a container; callers must allow a null disposable.
            if (_topContainer == null)
                return null;
            return _topContainer.WaitToReadLock();
        }

        /// <summary>
        /// Wait to lock the calling thread for writing
        /// </summary>
        /// <returns>complex object that must be disposed when thread no longer needs the lock</returns>
        public IDisposable WaitToWriteLock()
        {
            if (_topContainer == null)
                return null;
            return _topContainer.WaitToWriteLock();
        }

        /// <summary>
        /// Send event
        /// </summary>
        protected void SendEvent(EventHandler @event)
        {
            if (@event != null)
            {
                try
                {
                    @event(this, EventArgs.Empty);
                }
                catch (Exception caught)
                {
                    // Rethrowing this way resets the exception's stack trace to this method.
                    throw caught;
                }
            }
        }
        #endregion Methods
    }
}
