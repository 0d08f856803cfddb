using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

using BRANELOR.Cyrarex.Core;
using BRANELOR.Cyrarex.Util;





namespace BRANELOR.Cyrarex.DataModels
{
    /// <summary>
    /// Base for models: counted activation, dirty tracking that applies only while Valid, and
    /// batched updates through BeginUpdate.
    /// </summary>
    public abstract class DataModelBase :
        PropertyChangeNotifier,
        IModelLifecycle,
        IDisposable
    {
        public const String PropIsActive = "IsActive";

        public const String PropIsDirty = "IsDirty";

        public const String PropState = "State";

        public const String PropActivationsCounter = "ActivationsCounter";

        //////////////////////////////////////////////////////////////////////////
        public event EventHandler Activated;

        public event EventHandler Deactivating;

        public event EventHandler Disposed;

        public event EventHandler IsDirtyChanged;



        //////////////////////////////////////////////////////////////////////////
        protected ModelStates _state;

        private Boolean isActive = false;

        private Boolean isDirty;

        private Int32 activationsCounter = 0;

        private AccessMonitor isUpdating;



        //////////////////////////////////////////////////////////////////////////
        public DataModelBase()
        {
            // Starts Invalid, so IsDirty cannot change until a derived class sets State to Valid.
            _state = _state = ModelStates.Invalid;
            isDirty = false;
            isUpdating = new AccessMonitor(false);
        } // DataModelBase().



        //////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Activates this model.
        /// </summary> 
        public void Activate()
        {
            // Only the first call activates; every call raises the counter, so each call needs a
            // matching Deactivate.
            if (!IsActive)
            {
                OnActivating();
                //ALWAYS Declare OnActivating() before IsActive = true;

                IsActive = true;
                OnActivated();
            } // If.


            // Allow to re-enter activation-process (button may be pressed more than once).
            ActivationsCounter = ActivationsCounter + 1;
        } // Activate().




        //////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Deactivates this model.
        /// </summary> 
        public void Deactivate()
        {
            // Allow to re-enter activation-process (button may be pressed more than once).
            if (ActivationsCounter > 0)
            {
                ActivationsCounter = ActivationsCounter - 1;
            } // If.


            // Deactivates only when the counter reaches zero; extra Deactivate calls at zero are
            // harmless.
            if (ActivationsCounter == 0)
            {
                if (IsActive)
                {
                    OnDeactivating();
                    //ALWAYS Declare OnDeactivating() before IsActive = false;

                    IsActive = false;
                    OnDeactivated();
                } // If.
            } // If.
        } // Deactivate().




        //////////////////////////////////////////////////////////////////////////
        public bool IsActive
        {
            get
            {
                return isActive;
            } // Get.

            private set
            {
                if (value != isActive)
                {
                    // Deactivating is raised before the flag changes and Activated after, so both
                    // handlers see the model active.
                    if (isActive)
                    {
                        SendEvent(Deactivating);
                    }

                    SendPropertyChanging(PropIsActive);
                    isActive = value;

                    if (isActive)
                    {
                        SendEvent(Activated);
                    }

                    SendPropertyChanged(PropIsActive);
                } // If.
            } // Set.
        } // IsActive.




        //////////////////////////////////////////////////////////////////////////
        public Boolean IsDirty
        {
            get
            {
                return isDirty;
            } // Get.

            set
            {
                // Ignored unless State is Valid, so changes during Updating or Invalid states
                // never mark the model dirty.
                if ((value != isDirty) && (State == ModelStates.Valid))
                {
                    SendPropertyChanging(PropIsDirty);
                    isDirty = value;
                    SendPropertyChanged(PropIsDirty);

                    SendEvent(IsDirtyChanged);

                    if (isDirty)
                    {
                        OnSetDirtyFlag();
                    }
                    else
                    {
                        OnClearDirtyFlag();
                    }
                } // If
            } // Set.
        } // IsDirty.




        //////////////////////////////////////////////////////////////////////////
        public ModelStates State
        {
            get
            {
                return _state;
            }

            protected set
            {
                if (value != _state)
                {
                    SendPropertyChanging(PropState);
                    _state = value;
                    SendPropertyChanged(PropState);
                } // If.
            } // Set.
        } // State.




        //////////////////////////////////////////////////////////////////////////
        public Boolean IsUpdating
        {
            get
            {
                return isUpdating.IsBusy;
            } // Get.
        } // IsUpdating.




        //////////////////////////////////////////////////////////////////////////
        public Int32 ActivationsCounter
        {
            get
            {
                return activationsCounter;
            } // Get.

            private set
            {
                if (activationsCounter != value)
                {
                    activationsCounter = value;
                    SendPropertyChanged(PropActivationsCounter);
                } // If ActivationsCounter changed.
            } // Set.
        } // ActivationsCounter.




        #region Methods

        /// <summary>
        /// To be called first in a `using`-block to begin a change to the model. Dispose of the stored return value to mark the model as not updating anymore. 
        /// </summary>
        /// <param name="setDirtyWhenDone">Does the model need to be saved after the update is done?</param>
        /// <returns>An object that is used by the `using`-block to unlock (dispose of) the lock.</returns>
        public IDisposable BeginUpdate(Boolean setDirtyWhenDone = true)
        {
            var dirty = setDirtyWhenDone;
            var prevState = State;
            // State becomes Updating while the scope is open, which also stops Touch and IsDirty
            // changes.
            State = ModelStates.Updating;

            // On disposal the previous state is restored before Touch and IsDirty run, so both
            // take effect; nested scopes would restore Updating.
            return isUpdating.StartAccess(() =>
            {
                State = prevState;
                Touch();
                IsDirty = dirty;
            });
        } // BeginUpdate().




        public void FinishUpdate()
        {
            isUpdating.FinishAccess();
        } // FinishUpdate().




        /// <summary>
        /// Marks this model and its parents as touched, unless it is being updated.
        /// </summary>
        public void Touch()
        {
            // Skipped while updating; BeginUpdate touches the model once when the update finishes.
            if (State == ModelStates.Updating)
            {
                return;
            } // If.

            OnTouch();

            if (HasParent)
            {
                // Walks up the parent chain; a cycle of parents would never end.
                GetParent().Touch();
            } // If.
        } // Touch().


        #endregion




        #region IDisposable members

        public void Dispose()
        {
            // Forcing the counter to zero makes Deactivate deactivate however many Activate calls
            // are still open.
            ActivationsCounter = 0; // Reset the counter in order to call Deactivate().
            Deactivate();
            State = ModelStates.Invalid;

            isUpdating.Dispose();

            OnDispose();
            SendEvent(Disposed);
        } // Dispose().




        #region Helper methods

        /// <summary>
        /// Called when this model is about to activate.
        /// </summary>
        protected virtual void OnActivating() { }


        /// <summary>
        /// Called when this model has activated.
        /// </summary>
        protected virtual void OnActivated() { }


        /// <summary>
        /// Called when this model is about to deactivate.
        /// </summary>
        protected virtual void OnDeactivating() { }


        /// <summary>
        /// Called when this model has deactivated.
        /// </summary>
        protected virtual void OnDeactivated() { }


        /// <summary>
        /// Called when this model's isDirty flag has been set to true.
        /// </summary>
        protected virtual void OnSetDirtyFlag() { }


        /// <summary>
        /// Called when this model's isDirty flag has been set to false.
        /// </summary>
        protected virtual void OnClearDirtyFlag() { }


        /// <summary>
        /// Called when this model has been disposed.
        /// </summary>
        protected virtual void OnDispose() { }


        /// <summary>
        /// Called when this model has been touched.
        /// </summary>
        protected virtual void OnTouch() { }


        /// <summary>
        /// Raises the given event, if it has any subscribers.
        /// </summary>
        protected void SendEvent(EventHandler @event)
        {
            if (@event != null)
            {
                @event(this, EventArgs.Empty);
            }
        } // SendEvent().

        #endregion

        #endregion




        //////////////////////////////////////////////////////////////////////////
        public Boolean HasParent
        {
            get
            {
                return (GetParent() != null);
            } // Get.
        } // HasParent.




        //////////////////////////////////////////////////////////////////////////
        public Boolean HasChildren
        {
            get
            {
                var children = GetChildren();
                return children != null && children.Count() > 0;
            } // Get.
        } // HasChildren.




        //////////////////////////////////////////////////////////////////////////
        public virtual Boolean IsSignificant
        {
            get
            {
                return true;
            } // Get.
        } // IsSignificant.




        //////////////////////////////////////////////////////////////////////////
        public virtual DataModelBase GetParent()
        {
            return null;
        } // GetParent().




        //////////////////////////////////////////////////////////////////////////
        public virtual IEnumerable<DataModelBase> GetChildren()
        {
            return null;
        } // GetChildren().




        //////////////////////////////////////////////////////////////////////////
        public DataModelBase GetTopParent()
        {
            var parent = GetParent();

            // Returns null, not this, when the model itself has no parent.
            while ((parent != null) && (parent.HasParent))
            {
                parent = parent.GetParent();
            } // While.


            return parent;
        } // GetTopParent().
    } // DataModelBase.
}
