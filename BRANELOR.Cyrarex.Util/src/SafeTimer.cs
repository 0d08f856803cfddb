/*
 * Runs a callback on a repeating interval while letting only one run proceed at a time. Each
 * Elapsed event, or a forced tick from Start or Restart, queues a work item that skips itself if a
 * previous run still holds the mutex. Dispose nulls the timer, which turns the control methods
 * into no-ops.
 */
#region --- Using Directives ---
using System;
using System.Timers;
using System.Threading;
using BRANELOR.Cyrarex.Util;
using Timer = System.Timers.Timer;
#endregion

namespace BRANELOR.Cyrarex.Util
{
    #region --- Class SafeTimer ---
    public class SafeTimer : IDisposable
    {
        #region --- Private Members ---
        private object _state;
        private Action<object> _timerCallback;
        private Timer _timer;
        private Mutex _mutexTickAction;
        #endregion

        #region --- Constructor ---
        /// <summary>
        /// timerInterval is in milliseconds; the timer is created stopped, so nothing fires before
        /// Start.
        /// </summary>
        public SafeTimer(Action<object> timerCallback, object state, long timerInterval)
        {
            if (null == timerCallback)
                throw new ArgumentNullException("SafeTimer action cannot be null.");
            this._state = state;
            this._timerCallback = timerCallback;
            this._mutexTickAction = new Mutex();
            this._timer = new Timer(timerInterval);
            this._timer.AutoReset = true;
            this._timer.Elapsed += _timer_Elapsed;
        }
        #endregion

        public void SetInterval(double interval)
        {
            if (null != _timer)
                _timer.Interval = interval;
        }

        public void Start(bool fireNow = false)
        {
            if (null != _timer)
            {
                this._timer.Start();
                // Fires once immediately rather than after a full interval, and is still subject
                // to the mutex.
                if(fireNow == true)
                    this.Tick();
            }
        }

        public void Stop()
        {
            if (null != _timer)
                _timer.Stop();
        }

        public void Restart(bool fireNow = false)
        {
            if (null != _timer)
            {
                // Stop then Start resets the countdown, so the next Elapsed comes a full interval
                // from now.
                _timer.Stop();
                _timer.Start();
                if (fireNow == true)
                    this.Tick();
            }
        }

        #region --- Timer Callback Handler ---
        private void _timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            this.Tick();
        }

        private void Tick()
        {
            ThreadingUtil.QueueWorkItem(() =>
            {
                // Callback exceptions are rethrown into this outer catch and swallowed, so none
                // escape the work item.
                try
                {
                    // WaitOne(0) returns false at once if another run holds the mutex, so
                    // overlapping ticks are dropped, not queued.
                    if (_mutexTickAction.WaitOne(0 /* Try & lock mutex, and do NOT wait */))
                    {
                        try
                        {
                            // Call the callback
                            _timerCallback(_state);
                        }
                        catch (Exception ex)
                        {
                            // Rethrow exception
                            throw ex;
                        }
                        finally
                        {
                            // Released on the thread that acquired it, as a Mutex requires.
                            _mutexTickAction.ReleaseMutex();
                        }
                    }
                }
                catch { }
            });
        }
        #endregion

        #region --- Destructor & IDispose Implementation ---
        public void Dispose()
        {
            // Stop the timer.
            if (null != _timer)
            {
                _timer.Stop();
                _timer.Elapsed -= _timer_Elapsed;
                _timer.Dispose();
                // With the timer null, SetInterval, Start, Stop and Restart do nothing.
                _timer = null;
            }
            try
            {
                _mutexTickAction.Dispose();
            }
            catch { }
            _state = null;
            _timerCallback = null;
        }
        #endregion
    }
    #endregion
}//end namespace
