using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// Helpers that run work on pool threads or on a dispatcher thread. Some overloads take a task
    /// id, and repeated requests under one id are collapsed so that only the latest is kept.
    /// </summary>
    public static class ThreadingUtil
    {
        public static Guid DEBUG_TASK_ID = Guid.Empty;

        /// <summary>
        /// For each task id, the dispatcher work that is pending. A null value means a run is in
        /// flight with nothing waiting behind it.
        /// </summary>
        private static Dictionary<Guid, Action> _uiTaskCancel = new Dictionary<Guid, Action>();
        /// <summary>
        /// For each task id, the pool work that is pending. A null value means the latest method
        /// has been taken to run.
        /// </summary>
        private static Dictionary<Guid, Action> _taskDictionary = new Dictionary<Guid, Action>();
        private static DispatcherPriority _defaultPriority = DispatcherPriority.Background;

        #region Queue work items

        /// <summary>
        /// Run a method on a thread pool
        /// </summary>
        public static void QueueWorkItem(Action method)
        {
            // Any exception is passed to the UI dispatcher at Send priority and thrown again
            // there, so pool-thread failures reach the application's dispatcher exception handling
            // rather than being lost.
            ThreadPool.UnsafeQueueUserWorkItem(delegate
            {
                try
                {
                    method();
                }
                catch (Exception ex)
                {
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(delegate
                    {
                        throw new Exception("Unable to execute method.", ex);
                    }));
                }
            }, null);
        }

        /// <summary>
        /// Run a method on a thread pool
        /// </summary>
        public static void QueueWorkItem<argT>(Action<argT> method, argT param)
        {
            ThreadPool.UnsafeQueueUserWorkItem(delegate
            {
                try
                {
                    method(param);
                }
                catch (Exception ex)
                {
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(delegate
                    {
                        throw new Exception("Unable to execute method.", ex);
                    }));
                }
            }, null);
        }

        /// <summary>
        /// Run a method on a thread pool
        /// </summary>
        public static void QueueWorkItem<arg1T, arg2T>(Action<arg1T, arg2T> method, arg1T param1, arg2T param2)
        {
            ThreadPool.UnsafeQueueUserWorkItem(delegate
            {
                try
                {
                    method(param1, param2);
                }
                catch (Exception ex)
                {
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(delegate
                    {
                        throw new Exception("Unable to execute method.", ex);
                    }));
                }
            }, null);
        }

        /// <summary>
        /// Run a method on a thread pool
        /// </summary>
        public static AutoResetEvent QueueWorkItemWithSignal(Action method)
        {
            // The event is set in the finally block, so a waiting caller is released even when the
            // method throws.
            AutoResetEvent signal = new AutoResetEvent(false);
            ThreadPool.UnsafeQueueUserWorkItem(delegate
            {
                try
                {
                    method();
                }
                catch (Exception ex)
                {
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(delegate
                    {
                        throw new Exception("Unable to execute method.", ex);
                    }));
                }
                finally
                {
                    signal.Set();
                }
            }, null);
            return signal;
        }

        /// <summary>
        /// Run a method on a thread pool, queued tasks having same id are discared
        /// </summary>
        public static void QueueWorkItem(Guid taskID, Action method, Int32 delay = 0)
        {
            // Only the newest method for an id is kept. A pool item is queued only when the id was
            // absent, so at most one item per id is in flight.
            lock (_taskDictionary)
            {
                bool existing = _taskDictionary.ContainsKey(taskID);

                _taskDictionary[taskID] = method;
                if (existing) return;
            }

            ThreadPool.UnsafeQueueUserWorkItem(delegate
            {
                // The wait happens before the method is taken from the table, so any requests that
                // arrive during the delay are merged into one run.
                if (delay > 0) Thread.Sleep(delay);
                RunMethod(taskID);
            }, null);
        }

        /// <summary>
        /// Used to execute cancelable methods
        /// </summary>
        private static void RunMethod(Guid taskGuid)
        {
            Action method = null;

            lock (_taskDictionary)
            {
                if (_taskDictionary.ContainsKey(taskGuid))
                {
                    method = _taskDictionary[taskGuid];
                    // Setting the entry to null instead of removing it keeps the id present, so
                    // new requests only replace the method and do not queue a second pool item.
                    _taskDictionary[taskGuid] = null;
                }
            }

            if (method == null) return;

            try
            {
                method();
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(delegate
                {
                    throw new Exception("Unable to execute method.", ex);
                }));
            }

            // After the run, a non-null entry means a newer request came in. That request runs at
            // once on this same thread; otherwise the id is removed and the next request queues a
            // fresh item.
            bool runAgain = false;
            lock (_taskDictionary)
            {
                if (_taskDictionary.ContainsKey(taskGuid))
                {
                    if (_taskDictionary[taskGuid] != null) // version is queued for execution
                    {
                        // The recursive call is made after the lock is released, so other
                        // callers are not blocked while the newer method runs.
                        runAgain = true;
                    }
                    else
                    {
                        _taskDictionary.Remove(taskGuid); // no version queued so we can remove it
                    }
                }
            }

            if (runAgain) RunMethod(taskGuid);
        }

        #endregion

        #region Delay run methods

        /// <summary>
        /// Run method after all other queued tasks
        /// </summary>
        public static void DelayRun(Action method, AsyncCallback callback)
        {
            Action action = method;
            // The delegate is passed as the async state so the callback can reach it and call
            // EndInvoke.
            action.BeginInvoke(callback, action);
        }

        /// <summary>
        /// This methods must be used when a method must be run at the end of another
        /// </summary>
        public static void DelayRun<argT>(Action<argT> method, argT arg, AsyncCallback callback)
        {
            Action<argT> action = method;
            action.BeginInvoke(arg, callback, action);
        }

        /// <summary>
        /// Run method after all other queued tasks
        /// </summary>
        public static void DelayRun<resultT, argT>(Func<argT, resultT> method, argT arg, AsyncCallback callback)
        {
            Func<argT, resultT> action = method;
            action.BeginInvoke(arg, callback, action);
        }

        /// <summary>
        /// This methods must be used when a method must be run at the end of another
        /// </summary>
        public static void DelayRun<resultT, arg0T, arg1T>(Func<arg0T, arg1T, resultT> method, arg0T arg0, arg1T arg1, AsyncCallback callback)
        {
            Func<arg0T, arg1T, resultT> action = method;
            action.BeginInvoke(arg0, arg1, callback, action);
        }

        /// <summary>
        /// This methods must be used when a method must be run at the end of another
        /// </summary>
        public static void DelayRun(DispatcherObject obj, Action method)
        {
            if (obj == null) throw new ArgumentNullException("obj");

            // GetRunningTask always returns null at present, so the info value passed on is null.
            TaskItem info = GetRunningTask(_defaultPriority);
            DelayRun(info, obj.Dispatcher, _defaultPriority, method);
        }

        /// <summary>
        /// This methods must be used when a method must be run at the end of another
        /// </summary>
        public static void DelayRun(DispatcherObject obj, DispatcherPriority priority, Action method)
        {
            if (obj == null) throw new ArgumentNullException("obj");

            TaskItem info = GetRunningTask(priority);
            DelayRun(info, obj.Dispatcher, priority, method);
        }

        /// <summary>
        /// This methods must be used when a method must be run at the end of another
        /// </summary>
        public static void DelayRun(Dispatcher dispatcher, Action method)
        {
            TaskItem info = GetRunningTask(DispatcherPriority.Background);
            DelayRun(info, dispatcher, DispatcherPriority.Background, method);
        }

        /// <summary>
        /// This methods must be used when a method must be run at the end of another
        /// </summary>
        public static void DelayRun(Dispatcher dispatcher, DispatcherPriority priority, Action method)
        {
            TaskItem info = GetRunningTask(priority);
            DelayRun(info, dispatcher, priority, method);
        }

        /// <summary>
        /// This methods must be used when a method must be run at the end of another
        /// </summary>
        public static void DelayRun(Guid taskID, DispatcherObject obj, Action method)
        {
            if (obj == null) throw new ArgumentNullException("obj");
            DelayRun(taskID, GetRunningTask(DispatcherPriority.Background), obj.Dispatcher, DispatcherPriority.Background, method);
        }

        /// <summary>
        /// This methods must be used when a method must be run at the end of another
        /// </summary>
        public static void DelayRun(Guid taskID, DispatcherObject obj, DispatcherPriority priority, Action method)
        {
            if (obj == null) throw new ArgumentNullException("obj");
            DelayRun(taskID, GetRunningTask(priority), obj.Dispatcher, priority, method);
        }

        /// <summary>
        /// This methods must be used when a method must be run at the end of another
        /// </summary>
        public static void DelayRun(Guid taskID, Dispatcher dispatcher, Action method)
        {
            DelayRun(taskID, GetRunningTask(DispatcherPriority.Background), dispatcher, DispatcherPriority.Background, method);
        }

        /// <summary>
        /// This methods must be used when a method must be run at the end of another
        /// </summary>
        public static void DelayRun(Guid taskID, Dispatcher dispatcher, DispatcherPriority priority, Action method)
        {
            DelayRun(taskID, GetRunningTask(priority), dispatcher, priority, method);
        }

        /// <summary>
        /// This methods must be used when a method must be run at the end of another
        /// </summary>
        public static void DelayRun<argT>(DispatcherObject obj, Action<argT> method, argT arg)
        {
            if (obj == null) throw new ArgumentNullException("obj");
            TaskItem info = GetRunningTask(_defaultPriority);
            DelayRun(info, obj.Dispatcher, _defaultPriority, method, arg);
        }

        /// <summary>
        /// This methods must be used when a method must be run at the end of another
        /// </summary>
        public static void DelayRun<argT>(DispatcherObject obj, DispatcherPriority priority, Action<argT> method, argT arg)
        {
            if (obj == null) throw new ArgumentNullException("obj");
            TaskItem info = GetRunningTask(priority);
            DelayRun(info, obj.Dispatcher, priority, method, arg);
        }

        /// <summary>
        /// This methods must be used when a method must be run at the end of another
        /// </summary>
        public static void DelayRun<argT>(Dispatcher dispatcher, Action<argT> method, argT arg)
        {
            TaskItem info = GetRunningTask(_defaultPriority);
            DelayRun(info, dispatcher, _defaultPriority, method, arg);
        }

        /// <summary>
        /// This methods must be used when a method must be run at the end of another
        /// </summary>
        public static void DelayRun<argT>(Dispatcher dispatcher, DispatcherPriority priority, Action<argT> method, argT arg)
        {
            TaskItem info = GetRunningTask(priority);
            DelayRun(info, dispatcher, priority, method, arg);
        }

        /// <summary>
        /// Perform a method on the main thread
        /// </summary>
        public static void Run(DispatcherObject obj, Action method)
        {
            if (obj == null) throw new ArgumentNullException("obj");
            // On the dispatcher's own thread the method runs directly. A synchronous Invoke from
            // that thread would queue the work and wait for itself.
            if (obj.Dispatcher.Thread == Thread.CurrentThread)
            {
                method();
            }
            else
            {
                obj.Dispatcher.Invoke(_defaultPriority, method);
            }
        }

        /// <summary>
        /// Perform a method on the main thread
        /// </summary>
        public static void Run(DispatcherObject obj, DispatcherPriority priority, Action method)
        {
            if (obj == null) throw new ArgumentNullException("obj");
            if (obj.Dispatcher.Thread == Thread.CurrentThread)
            {
                method();
            }
            else
            {
                obj.Dispatcher.Invoke(priority, method);
            }
        }

        /// <summary>
        /// Perform a method on the main thread
        /// </summary>
        public static void Run(Dispatcher dispatcher, Action method)
        {
            if (dispatcher.Thread == Thread.CurrentThread)
            {
                method();
            }
            else
            {
                dispatcher.Invoke(_defaultPriority, method);
            }
        }

        /// <summary>
        /// Perform a method on the main thread
        /// </summary>
        public static void Run(Dispatcher dispatcher, DispatcherPriority priority, Action method)
        {
            if (dispatcher.Thread == Thread.CurrentThread)
            {
                method();
            }
            else
            {
                dispatcher.Invoke(priority, method);
            }
        }

        /// <summary>
        /// Perform a method on the main thread
        /// </summary>
        public static void Run<argT>(DispatcherObject obj, Action<argT> method, argT arg)
        {
            if (obj == null) throw new ArgumentNullException("obj");
            if (obj.Dispatcher.Thread == Thread.CurrentThread)
            {
                method(arg);
            }
            else
            {
                obj.Dispatcher.Invoke(_defaultPriority, method, arg);
            }
        }

        /// <summary>
        /// Perform a method on the main thread
        /// </summary>
        public static void Run<argT>(DispatcherObject obj, DispatcherPriority priority, Action<argT> method, argT arg)
        {
            if (obj == null) throw new ArgumentNullException("obj");
            if (obj.Dispatcher.Thread == Thread.CurrentThread)
            {
                method(arg);
            }
            else
            {
                obj.Dispatcher.Invoke(priority, method, arg);
            }
        }

        /// <summary>
        /// Perform a method on the main thread
        /// </summary>
        public static void Run<argT>(Dispatcher dispatcher, Action<argT> method, argT arg)
        {
            if (dispatcher.Thread == Thread.CurrentThread)
            {
                method(arg);
            }
            else
            {
                dispatcher.Invoke(_defaultPriority, method, arg);
            }
        }

        /// <summary>
        /// Perform a method on the main thread
        /// </summary>
        public static void Run<argT>(Dispatcher dispatcher, DispatcherPriority priority, Action<argT> method, argT arg)
        {
            if (dispatcher.Thread == Thread.CurrentThread)
            {
                method(arg);
            }
            else
            {
                dispatcher.Invoke(priority, method, arg);
            }
        }

        /// <summary>
        /// Perform a method on the main thread
        /// </summary>
        public static resultT Run<resultT>(DispatcherObject obj, Func<resultT> method)
        {
            if (obj == null) throw new ArgumentNullException("obj");
            if (obj.Dispatcher.Thread == Thread.CurrentThread)
            {
                return method();
            }
            else
            {
                // The Func overloads without a priority use Background directly, not the shared
                // default field. The two are equal while that field is unchanged.
                return (resultT)obj.Dispatcher.Invoke(DispatcherPriority.Background, method);
            }
        }

        /// <summary>
        /// Perform a method on the main thread
        /// </summary>
        public static resultT Run<resultT>(DispatcherObject obj, DispatcherPriority priority, Func<resultT> method)
        {
            if (obj == null) throw new ArgumentNullException("obj");
            if (obj.Dispatcher.Thread == Thread.CurrentThread)
            {
                return method();
            }
            else
            {
                return (resultT)obj.Dispatcher.Invoke(priority, method);
            }
        }

        /// <summary>
        /// Perform a method on the main thread
        /// </summary>
        public static resultT Run<resultT>(Dispatcher dispatcher, Func<resultT> method)
        {
            if (dispatcher.Thread == Thread.CurrentThread)
            {
                return method();
            }
            else
            {
                return (resultT)dispatcher.Invoke(DispatcherPriority.Background, method);
            }
        }

        /// <summary>
        /// Perform a method on the main thread
        /// </summary>
        public static resultT Run<resultT>(Dispatcher dispatcher, DispatcherPriority priority, Func<resultT> method)
        {
            if (dispatcher.Thread == Thread.CurrentThread)
            {
                return method();
            }
            else
            {
                return (resultT)dispatcher.Invoke(priority, method);
            }
        }

        /// <summary>
        /// Perform a method on the main thread
        /// </summary>
        public static resultT Run<resultT, argT>(DispatcherObject obj, Func<argT, resultT> method, argT arg)
        {
            if (obj == null) throw new ArgumentNullException("obj");
            if (obj.Dispatcher.Thread == Thread.CurrentThread)
            {
                return method(arg);
            }
            else
            {
                return (resultT)obj.Dispatcher.Invoke(DispatcherPriority.Background, method, arg);
            }
        }

        /// <summary>
        /// Perform a method on the main thread
        /// </summary>
        public static resultT Run<resultT, argT>(DispatcherObject obj, DispatcherPriority priority, Func<argT, resultT> method, argT arg)
        {
            if (obj == null) throw new ArgumentNullException("obj");
            if (obj.Dispatcher.Thread == Thread.CurrentThread)
            {
                return method(arg);
            }
            else
            {
                return (resultT)obj.Dispatcher.Invoke(priority, method, arg);
            }
        }

        /// <summary>
        /// Perform a method on the main thread
        /// </summary>
        public static resultT Run<resultT, argT>(Dispatcher dispatcher, Func<argT, resultT> method, argT arg)
        {
            if (dispatcher.Thread == Thread.CurrentThread)
            {
                return method(arg);
            }
            else
            {
                return (resultT)dispatcher.Invoke(DispatcherPriority.Background, method, arg);
            }
        }

        /// <summary>
        /// Perform a method on the main thread
        /// </summary>
        public static resultT Run<resultT, argT>(Dispatcher dispatcher, DispatcherPriority priority, Func<argT, resultT> method, argT arg)
        {
            if (dispatcher.Thread == Thread.CurrentThread)
            {
                return method(arg);
            }
            else
            {
                return (resultT)dispatcher.Invoke(priority, method, arg);
            }
        }

        private static void DelayRun(TaskItem info, Dispatcher dispatcher, DispatcherPriority priority, Action method)
        {
            // The info argument is not used here; BeginInvoke posts the method and returns without
            // waiting.
            dispatcher.BeginInvoke(priority, method);
        }

        private static void DelayRun<argT>(TaskItem info, Dispatcher dispatcher, DispatcherPriority priority, Action<argT> method, argT arg)
        {
            dispatcher.BeginInvoke(priority, method, arg);
        }

        private static void DelayRun(Guid taskID, TaskItem info, Dispatcher dispatcher, DispatcherPriority priority, Action method)
        {
            lock (_uiTaskCancel)
            {
                // If the id is already in use, only the newest method is stored, and it runs after
                // the current one finishes. Requests in between are dropped.
                if (_uiTaskCancel.ContainsKey(taskID))
                {
                    _uiTaskCancel[taskID] = method;
                    return;
                }
                else
                {
                    // A null entry marks the id as busy, with no newer version waiting yet.
                    _uiTaskCancel[taskID] = null;
                }
            }

            ExecuteMethod(taskID, info, dispatcher, priority, method);
        }

        private static void ExecuteMethod(Guid taskGuid, TaskItem info, Dispatcher dispatcher, DispatcherPriority priority, Action method)
        {
            dispatcher.BeginInvoke(priority, new Action(delegate
            {
                // If the method throws, the table is still updated in the finally block before the
                // exception reaches the dispatcher, so later requests for this id are not lost.
                try
                {
                    method();
                }
                finally
                {
                    lock (_uiTaskCancel) // if we have a queue version, run it!
                    {
                        if (_uiTaskCancel.ContainsKey(taskGuid))
                        {
                            if (_uiTaskCancel[taskGuid] != null)
                            {
                                // The waiting version is posted again on the dispatcher and its slot
                                // is cleared. This keeps the id busy while the new run is queued.
                                ExecuteMethod(taskGuid, info, dispatcher, priority, _uiTaskCancel[taskGuid]);
                                _uiTaskCancel[taskGuid] = null;
                            }
                            else
                            {
                                _uiTaskCancel.Remove(taskGuid); // done! we can remove it
                            }
                        }
                    }
                }
            }));
        }

        /// <summary>
        /// Always returns null, so every TaskItem argument passed through these helpers is null.
        /// </summary>
        private static TaskItem GetRunningTask(DispatcherPriority priority)
        {
            return null;
        }

        private sealed class TaskItem
        {
            private string _trace;
            private DispatcherPriority _priority;
            private DateTime _time;

            public string StackTrace
            {
                get { return _trace; }
                set { _trace = value; }
            }

            public DispatcherPriority Priority
            {
                get { return _priority; }
                set { _priority = value; }
            }

            public DateTime Time
            {
                get { return _time; }
                set { _time = value; }
            }

            /// <summary>
            /// Two items are equal when their stack traces and priorities match. StackTrace must
            /// not be null on the item being compared, or the call throws.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (base.Equals(obj)) return true;

                TaskItem item = obj as TaskItem;
                if (item == null) return false;

                if (item.StackTrace.Equals(StackTrace) && item.Priority == Priority)
                {
                    return true;
                }

                return false;
            }

            public override int GetHashCode()
            {
                // The hash comes from the object's identity, so two items that Equals treats as
                // equal can still have different hash codes.
                return base.GetHashCode();
            }
        }
        #endregion
    }
}
