/*
 * Generic tree node over DataModelBase that holds a parent reference and an ObservableList of
 * children. Dirty flags propagate up when set and down when cleared. While change detection is
 * enabled, the list's collection events are recorded into pending added and removed lists, which
 * the Take methods drain so a consumer can apply only the delta. An AccessMonitor pauses this
 * recording. Pauses can be propagated recursively into children implementing
 * IChangeDetectionPausable, and each pause and resume raises a Children property change.
 * ChildrenCollectionChanged relays the list's events with this model as sender.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

using BRANELOR.Cyrarex.Util;


namespace BRANELOR.Cyrarex.DataModels
{
    public abstract class HierarchicalDataModel<TParent, TChild>
        : DataModelBase, IChangeDetectionPausable
        where TParent : DataModelBase
        where TChild : DataModelBase
    {
        #region Protexted Fields

        /// <summary>
        /// 11 is the length of int.MinValue as text, "-2147483648": ten digits plus the sign.
        /// </summary>
        protected const int IntAsStrMAXLength = 11;

        #endregion

        #region Private Fields

        /// <summary>
        /// A child that is added and then removed before a Take appears in both pending lists.
        /// </summary>
        private readonly List<TChild> _InsertedChildren;
        private readonly List<TChild> _RemovedChildren;

        private bool _EnableChangeDetection;
        /// <summary>
        /// While this monitor is busy, OnCollectionChanged records nothing, so changes made during
        /// a pause never reach the pending lists.
        /// </summary>
        private AccessMonitor _DetectionMonitor;

        private TParent _Parent;

        private NotifyCollectionChangedEventHandler _ChildrenCollectionChanged;

        #endregion

        #region Constructors

        public HierarchicalDataModel(TParent parent)
            : this()
        {
            Parent = parent;
        }

        /// <summary>
        /// The field already defaults to false, so this assignment is a no-op and never touches
        /// Children, which is still null at this point. Setting true here would dereference null.
        /// </summary>
        public HierarchicalDataModel()
        {
            EnableChangeDetection = false;

            _DetectionMonitor = new AccessMonitor(true);

            Children = new ObservableList<TChild>();

            _InsertedChildren = new List<TChild>();
            _RemovedChildren = new List<TChild>();
        }

        #endregion

        #region Public properties

        public virtual TParent Parent
        {
            get { return _Parent; }
            internal set { _Parent = value; }
        }

        public const string PropChildren = @"Children";

        public ObservableList<TChild> Children { get; private set; }

        #endregion

        #region Protected properties

        /// <summary>
        /// Enabling subscribes the recorder to Children. Disabling unsubscribes it and discards any
        /// pending deltas.
        /// </summary>
        protected bool EnableChangeDetection
        {
            get { return _EnableChangeDetection; }
            set
            {
                if (_EnableChangeDetection != value)
                {
                    _EnableChangeDetection = value;

                    if (_EnableChangeDetection)
                    {
                        Children.CollectionChanged += OnCollectionChanged;
                    }
                    else
                    {
                        Children.CollectionChanged -= OnCollectionChanged;

                        _InsertedChildren.Clear();
                        _RemovedChildren.Clear();
                    }
                }
            }
        }

        #endregion

        #region Public Properties

        public bool IsChangeDetectionPaused { get { return _DetectionMonitor.IsBusy; } }

        #endregion

        #region Public Indexer

        /// <summary>
        /// Out-of-range indexes such as -1 or Count return default (null for reference types)
        /// instead of throwing.
        /// </summary>
        public TChild this[int index]
        {
            get { return index >= 0 && index < Children.Count ? Children[index] : default(TChild); }
        }

        #endregion

        #region Public event

        /// <summary>
        /// The relay is attached to Children only for the first subscriber and detached when the
        /// last one leaves, so the list holds no handler while nobody listens.
        /// </summary>
        public event NotifyCollectionChangedEventHandler ChildrenCollectionChanged
        {
            add
            {
                if (_ChildrenCollectionChanged == null)
                {
                    Children.CollectionChanged += OnChildrenCollectionChanged;
                }

                _ChildrenCollectionChanged += value;
            }
            remove
            {
                _ChildrenCollectionChanged -= value;

                if (_ChildrenCollectionChanged == null)
                {
                    Children.CollectionChanged -= OnChildrenCollectionChanged;
                }
            }
        }

        #endregion

        #region Public Methods

        public override IEnumerable<DataModelBase> GetChildren()
        {
            return Children;
        }

        public override DataModelBase GetParent()
        {
            return Parent;
        }

        /// <summary>
        /// Only a true flag travels upward. It reaches further ancestors only if the parent's own
        /// OnSetDirtyFlag forwards it as well.
        /// </summary>
        protected override void OnSetDirtyFlag()
        {
            if (Parent != null && IsDirty)
            {
                Parent.IsDirty = true;
            }
        }

        /// <summary>
        /// Clearing cascades downward through each child's own clear hook; null entries are
        /// skipped.
        /// </summary>
        protected override void OnClearDirtyFlag()
        {
            Children.ForEach(
                e =>
                    {
                        if (e != null)
                        {
                            e.IsDirty = false;
                        }
                    });
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Besides dropping pending deltas, this forces the monitor to finish, ending any
        /// outstanding pause.
        /// </summary>
        protected void ResetChangeDetection()
        {
            _InsertedChildren.Clear();
            _RemovedChildren.Clear();

            _DetectionMonitor.ForceFinishAccess();
        }

        #endregion

        #region Child changed event handler

        private void OnChildrenCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var eh = _ChildrenCollectionChanged;

            if (eh != null)
            {
                eh(this, e);
            }
        }

        #endregion

        #region Child Items changed eventhandler

        /// <summary>
        /// Add and Replace record new items, and Remove and Replace record old items. Reset and
        /// Move record nothing. OfType drops nulls and items that are not TChild.
        /// </summary>
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (EnableChangeDetection && !_DetectionMonitor.IsBusy)
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        if (e.NewItems != null)
                        {
                            _InsertedChildren.AddRange(e.NewItems.OfType<TChild>());
                        }
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        if (e.OldItems != null)
                        {
                            _RemovedChildren.AddRange(e.OldItems.OfType<TChild>());
                        }
                        break;
                    case NotifyCollectionChangedAction.Reset:
                        break;
                    case NotifyCollectionChangedAction.Replace:
                        if (e.NewItems != null)
                        {
                            _InsertedChildren.AddRange(e.NewItems.OfType<TChild>());
                        }

                        if (e.OldItems != null)
                        {
                            _RemovedChildren.AddRange(e.OldItems.OfType<TChild>());
                        }
                        break;
                    case NotifyCollectionChangedAction.Move:
                        break;
                }
            }
        }

        #endregion

        #region Virtual methods

        protected void SetParent(TParent parent)
        {
            Parent = parent;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Recursive mode pauses the children first and gives the monitor a callback that resumes
        /// them. Non-recursive mode gives a callback that only raises a Children change. The
        /// monitor's token is returned to the caller.
        /// </summary>
        internal IDisposable BeginChangeDetectionPause(bool isRecursive)
        {
            IDisposable res;

            if (isRecursive)
            {
                foreach (var pausable in Children.OfType<IChangeDetectionPausable>())
                {
                    pausable.PauseChangeDetectionRecursive();
                }

                res = _DetectionMonitor.StartAccess(InternalResumeChangeDetectionRecursive);
            }
            else
            {
                res = _DetectionMonitor.StartAccess(() => SendPropertyChanged(@"Children"));
            }

            SendPropertyChanged(@"Children");

            return res;
        }

        /// <summary>
        /// Recursive mode finishes this monitor and resumes every pausable child. Non-recursive
        /// mode finishes only this monitor.
        /// </summary>
        internal void EndChangeDetectionPause(bool isRecursive)
        {
            if (isRecursive)
            {
                ResumeChangeDetectionRecursive();
            }
            else
            {
                _DetectionMonitor.FinishAccess();
            }
        }

        #endregion

        #region Internal methods

        internal bool HasDirtyChildren()
        {
            // The result includes pending lists even when detection is off.
            return _InsertedChildren.Count > 0
                   || _RemovedChildren.Count > 0
                   || Children.FirstOrDefault(e => e != null && e.IsDirty) != null;
        }

        /// <summary>
        /// Pending entries of type T count whether dirty or not. Current children must be of type T
        /// and also dirty.
        /// </summary>
        internal bool HasDirtyChildOfType<T>()
        {
            return _InsertedChildren.FirstOrDefault(e => e is T) != null
                   || _RemovedChildren.FirstOrDefault(e => e is T) != null
                   || Children.FirstOrDefault(e => e is T && e.IsDirty) != null;
        }

        internal IEnumerable<TChild> DirtyChildren()
        {
            return
                Children.Where(e => e != null)
                    .Where(e => e.IsDirty);
        }

        /// <summary>
        /// OfType already excludes nulls, so no separate null check is needed.
        /// </summary>
        internal IEnumerable<T> DirtyChildrenOfType<T>()
            where T : DataModelBase
        {
            return Children.OfType<T>()
                .Where(e => e.IsDirty);
        }

        /// <summary>
        /// Copies the list, then clears it. For example, after adding A and B, the first call
        /// returns [A, B] and the next returns [] until new events arrive.
        /// </summary>
        internal List<TChild> TakeAddedChildren()
        {
            var res = new List<TChild>(_InsertedChildren);
            _InsertedChildren.Clear();

            return res;
        }

        /// <summary>
        /// Only entries of type T are removed, so other types stay pending for a later call.
        /// </summary>
        internal List<T> TakeAddedChildrenOfType<T>()
            where T : DataModelBase
        {
            var res = new List<T>(_InsertedChildren.OfType<T>());
            _InsertedChildren.RemoveAll(e => e is T);

            return res;
        }

        internal List<TChild> TakeRemovedChildren()
        {
            var res = new List<TChild>(_RemovedChildren);
            _RemovedChildren.Clear();

            return res;
        }

        internal List<T> TakeRemovedChildrenOfType<T>()
            where T : DataModelBase
        {
            var res = new List<T>(_RemovedChildren.OfType<T>());
            _RemovedChildren.RemoveAll(e => e is T);

            return res;
        }

        #endregion

        #region IChangeDetectionPausable Member

        /// <summary>
        /// Pauses this model before descending depth-first, and each level raises its own Children
        /// change. Every call must be matched by one ResumeChangeDetectionRecursive.
        /// </summary>
        public void PauseChangeDetectionRecursive()
        {
            _DetectionMonitor.StartAccess();

            foreach (var pausable in Children.OfType<IChangeDetectionPausable>())
            {
                pausable.PauseChangeDetectionRecursive();
            }

            SendPropertyChanged(@"Children");
        }

        /// <summary>
        /// Finishes this model's monitor before resuming the children, mirroring the pause order.
        /// </summary>
        public void ResumeChangeDetectionRecursive()
        {
            _DetectionMonitor.FinishAccess();

            foreach (var pausable in Children.OfType<IChangeDetectionPausable>())
            {
                pausable.ResumeChangeDetectionRecursive();
            }

            SendPropertyChanged(@"Children");
        }

        /// <summary>
        /// Same as the public resume but leaves the monitor alone, since it runs as the monitor's
        /// own finish callback and finishing again would double-count.
        /// </summary>
        private void InternalResumeChangeDetectionRecursive()
        {
            foreach (var pausable in Children.OfType<IChangeDetectionPausable>())
            {
                pausable.ResumeChangeDetectionRecursive();
            }

            SendPropertyChanged(@"Children");
        }

        public const string PropIsChangeDetectionPaused = @"IsChangeDetectionPaused";

        #endregion
    }
}
