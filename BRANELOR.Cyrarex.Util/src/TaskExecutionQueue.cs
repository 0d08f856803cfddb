/*
 * Runs queued actions one after another, in the order they were added, on at most one thread-pool
 * worker at a time. AddTask appends a task under the lock and starts a worker only when none is
 * running, which the IsExecuting flag tracks. The worker drains the queue, clears IsExecuting when
 * it finds the queue empty, signals mrEnqueueFinished and raises Finished. Exceptions from a task
 * are reported and raise Error without stopping the queue, and both events are handed to
 * ThreadingUtil.QueueWorkItem instead of being invoked inline.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Wintellect.Threading.ResourceLocks;

namespace BRANELOR.Cyrarex.Util
{
    public class TaskExecutionQueue : IDisposable
    {
        #region Public Methods & Properties

        /// <summary>
        /// Creates the wait handle as auto-reset and unsignalled, so each drained queue releases at
        /// most one waiter of WaitForAllTasksToFinish.
        /// </summary>
        public TaskExecutionQueue(IDebugReporter debugReporter = null)
        {
            this.debugReporter = debugReporter;
            this.qTasks = new Queue<Tuple<Action, string>>();
            this.mrEnqueueFinished = new EventWaitHandle(false, EventResetMode.AutoReset);
            this.mtxQ = new Wintellect.Threading.ResourceLocks.MutexResourceLock();
            this.IsExecuting = false;
            DebugReport("Task Queue Created");
        }

        public bool IsBusy
        {
            // True from the moment AddTask starts a worker until that worker finds the queue
            // empty.
            get { using (this.mtxQ.WaitToRead()) { return this.IsExecuting; } }
        }

        public event EventHandler Finished
        {
            add { using (this.mtxQ.WaitToWrite()) { this.onFinished += value; } }
            remove { using (this.mtxQ.WaitToWrite()) { this.onFinished -= value; } }
        }

        public event EventHandler Error
        {
            add { using (this.mtxQ.WaitToWrite()) { this.onError += value; } }
            remove { using (this.mtxQ.WaitToWrite()) { this.onError -= value; } }
        }

        /// <summary>
        /// A null task is reported and dropped; when a worker is already running, the new task is
        /// only appended, because that worker will reach it before it stops.
        /// </summary>
        public void AddTask(Action task, string description = null)
        {
            if (task == null)
            {
                DebugReport("Invalid(NULL) task ====> {0}", description != null ? string.Format("Description: {0}", description) : string.Empty);
                return;
            }
            using (this.mtxQ.WaitToWrite())
            {
                qTasks.Enqueue(new Tuple<Action, string>(task, description));
                if (IsExecuting)
                {
                    return;
                }
                // Setting the flag inside the same lock as the enqueue keeps a second AddTask from
                // starting another worker, so tasks run strictly one at a time.
                IsExecuting = true;
                ThreadPool.QueueUserWorkItem(new WaitCallback(taskExecutionCallback));
            }
        }

        /// <summary>
        /// Blocks until a worker signals that it has drained the queue, or until the timeout in
        /// milliseconds passes, where -1 waits without limit. Because the event auto-resets, a
        /// signal raised before this call is consumed by it, and one signal satisfies only one
        /// waiter.
        /// </summary>
        public bool WaitForAllTasksToFinish(int timeout = -1)
        {
            try
            {
                return mrEnqueueFinished.WaitOne(timeout);
            }
            catch (Exception excep)
            {
                ExceptionReport("Failed to wait for all tasks to finish", excep);
            }
            return false;
        }

        /// <summary>
        /// Drops tasks that have not started; a task already running still finishes, and the worker
        /// then ends normally, signalling and raising Finished.
        /// </summary>
        public void Dispose()
        {
            DebugReport("TaskQueue disposed, remaining task(s) will be cancelled");
            using (this.mtxQ.WaitToWrite())
            {
                qTasks.Clear();
            }
        }
        #endregion

        #region Private Members

        private Wintellect.Threading.ResourceLocks.ResourceLock mtxQ;
        private Queue<Tuple<Action, string>> qTasks;
        private IDebugReporter debugReporter;
        private EventWaitHandle mrEnqueueFinished;
        private bool IsExecuting;

        private EventHandler onFinished;
        private EventHandler onError;

        #endregion

        #region Private Methods

        private void taskExecutionCallback(Object stateInfo)
        {
            DebugReport("TaskQueue Callback started");
            Tuple<Action, string> task = null;

            while (true)
            {
                using (this.mtxQ.WaitToRead())
                {
                    if (this.qTasks.Count > 0)
                    {
                        task = this.qTasks.Dequeue();
                    }
                    else
                    {
                        // Clearing the flag in the same locked step that sees the empty queue lets
                        // the next AddTask start a new worker.
                        IsExecuting = false;
                        break;
                    }
                }
                string syntheticDescription = task.Item2 != null ? string.Format("Description: {0}", task.Item2) : string.Empty;
                try
                {
                    DebugReport("Executing task Item ===> {0}", syntheticDescription);
                    task.Item1();
                }
                catch (Exception excep)
                {
                    // A failing task is reported and Error is raised, then the loop moves on to
                    // the next task.
                    ExceptionReport(string.Format("Exception occurred when executing task Item ===> {0}", syntheticDescription), excep);
                    RunSafely(onError);
                }
            }
            DebugReport("TaskQueue Callback ended, raises mrEnqueueFinished");
            mrEnqueueFinished.Set();
            RunSafely(onFinished);
        }

        private void RunSafely(EventHandler eh)
        {
            // Copies the delegate at call time and hands the invocation to
            // ThreadingUtil.QueueWorkItem; a null handler list is skipped.
            EventHandler local = eh;
            ThreadingUtil.QueueWorkItem(
                () => { if (local != null) local(this, EventArgs.Empty); });
        }

        /// <summary>
        /// Adds the "[TaskQueue]" prefix and passes the message on only when a reporter was
        /// supplied; the args are handed to the reporter for formatting.
        /// </summary>
        private void DebugReport(string message, params object[] args)
        {
            if (debugReporter != null)
            {
                debugReporter.DebugReport(string.Format("[TaskQueue]{0}", message), args);
            }
        }

        private void ExceptionReport(string message, Exception excep)
        {
            if (debugReporter != null)
            {
                debugReporter.ExceptionReport(string.Format("[TaskQueue]{0}", message), excep);
            }
        }

        #endregion Private Methods
    }
}
