using System;
using System.Windows;

namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// Typed base of the weak event managers: one manager per TManager, listening on sources of
    /// type TSource. Subclasses hook the event in StartListening and pass it to DeliverEvent.
    /// </summary>
    public abstract class WeakEventManagerBase<TManager, TSource> : WeakEventManager
        where TManager : WeakEventManagerBase<TManager, TSource>
        where TSource : class
    {
        public static void AddListener(TSource source, IWeakEventListener listener)
        {
            CurrentManager.ProtectedAddListener(source, listener);
        }

        public static void RemoveListener(TSource source, IWeakEventListener listener)
        {
            CurrentManager.ProtectedRemoveListener(source, listener);
        }

        protected abstract void StartListening(TSource source);

        protected abstract void StopListening(TSource source);

        protected sealed override void StartListening(object source)
        {
            StartListening((TSource)source);
        }

        protected sealed override void StopListening(object source)
        {
            StopListening((TSource)source);
        }

        private static TManager CurrentManager
        {
            get
            {
                Type managerType = typeof(TManager);
                var manager = (TManager)GetCurrentManager(managerType);
                if (manager == null)
                {
                    manager = (TManager)Activator.CreateInstance(managerType, true);
                    SetCurrentManager(managerType, manager);
                }
                return manager;
            }
        }
    }
}
