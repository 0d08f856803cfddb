/*
 * Tracks one analysis run for a single file. It hosts a WCF callback service and talks to a remote
 * monitor through a Communicator<MonitorClient>. Attach opens a callback host at a unique address,
 * connects the communicator and asks the server to StartReporting to that address. The server then
 * drives SetState, SetProgress, SetStatus, AddMessage, ClearMessages and AnalysisFinished, which
 * update the monitor and raise StateChanged, Updated and MessagesCollectionChanged.
 * AnalysisFinished or Detach writes a summary into Status and tears the channels down, while
 * Dispose closes both without a summary. State, the active flag and the message list are shared
 * between WCF and UI threads under a reader/writer lock, Attach and Detach are each serialised by
 * their own mutex, and each step is also written to a per-file debug log.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

using BRANELOR.Cyrarex.Util;

using IConcurrentLock = Wintellect.Threading.ResourceLocks.IConcurrentLock;
using ReaderWriterResourceLock = Wintellect.Threading.ResourceLocks.ReaderWriterResourceLock;
using CallbackService = BRANELOR.Cyrarex.DataModels.AnalysisInteraction.AnalysisMonitorCallback.IAnalysisMonitorCallbackService;





namespace BRANELOR.Cyrarex.DataModels.AnalysisInteraction
{
    /// <summary>
    /// The debugger shows the file name and active flag. IncludeExceptionDetailInFaults sends
    /// exception details back to remote callers of the callback contract that this class
    /// implements.
    /// </summary>
    [DebuggerDisplay("File name: {System.IO.Path.GetFileName(FileName)}, " +
        "{IsActive ? \"Active\" : \"Inactive\"}")]
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single,
        IncludeExceptionDetailInFaults = true)]
    public class AnalysisMonitor :
        IDebugReporter,
        AnalysisMonitorCallback.IAnalysisMonitorCallbackService,
        IDisposable
    {
        const int THREAD_INTERVAL = 250;

        /// <summary>
        /// Base path for callback endpoints. CreateCallbackHost appends a new GUID to it for every
        /// host it opens.
        /// </summary>
        static readonly string CALLBACK_ADDRESS_HTTP = AnalysisManager.CYRAREX_HTTP_SERVICE_BASE_ADDRESS +
            "/Cyrarex/AnalysisMonitor";

        //////////////////////////////////////////////////////////////////////////
        public AnalysisMonitor(string fileName)
        {
            FileName = fileName;

            // Application.Current must be non-null, so the monitor has to be created while a WPF
            // Application is running. The dispatcher is kept for posting collection-change
            // notifications to the UI thread.
            _clientDispatcher = Application.Current.Dispatcher;
            _resourceLock = new ReaderWriterResourceLock();
            _attachedFlagLock = new ReaderWriterResourceLock();
            _attachProcedureMutex = new Mutex();
            _detachProcedureMutex = new Mutex();

            // Unknown is one of the CanStart states, so a fresh monitor can be started
            // immediately.
            _state = MonitorStates.Unknown;

            _isAttached = false;

            _messages = new List<AnalysisMessage>();
            // Messages is a read-only wrapper over _messages, not a copy, so every later Add,
            // Clear or AddRange on _messages shows through it. Threads that enumerate it
            // concurrently should hold WaitToRead.
            Messages = new ReadOnlyCollection<AnalysisMessage>(_messages);
        } // AnalysisMonitor().




        //-------------------------------------------------------------------------
        ReaderWriterResourceLock _resourceLock;

        Dispatcher _clientDispatcher;


        /// <summary>
        /// This lock is used only for _isAttached, so Detach's attach check never contends with
        /// state or message updates under _resourceLock.
        /// </summary>
        ReaderWriterResourceLock _attachedFlagLock;

        /// <summary>
        /// Serialises whole Attach calls. Attach waits on it with no timeout.
        /// </summary>
        Mutex _attachProcedureMutex;

        /// <summary>
        /// Guards Detach, which tries it with a zero timeout, so a concurrent Detach returns
        /// without doing anything.
        /// </summary>
        Mutex _detachProcedureMutex;

        /// <summary>
        /// Null whenever the monitor is not connected. Detach, AnalysisFinished and Dispose clear
        /// it, and the host-fault handler treats null as the signal to stop re-registering.
        /// </summary>
        Communicator<MonitorClient> _analysisMonitorCommunicator;


        // callback-channel
        ServiceHost _callbackServiceHost;

        /// <summary>
        /// Full address of the current callback host, sent with StartReporting. It is null when no
        /// host is open or when opening failed.
        /// </summary>
        String _callbackServiceAddress;

        DateTime _servingStartTimestamp;


        /// <summary>
        /// _state, _isActive, _inProgress and _messages are read and written under _resourceLock.
        /// </summary>
        MonitorStates _state;

        bool _isActive;

        bool _isAttached;

        List<AnalysisMessage> _messages;

        /// <summary>
        /// Derived from _state in the State setter. It is true only for Running, RunningWarnings
        /// and Paused.
        /// </summary>
        bool _inProgress;

        String _logFileName;

        //////////////////////////////////////////////////////////////////////////

        /// <summary>
        /// This lock is used to protect the content of Cyrarex_X.log files.
        /// </summary>
        static Mutex _logFileLock = new Mutex();

        //////////////////////////////////////////////////////////////////////////
        #region Properties

        public bool IsDisposed { get; private set; }


        public String FileName { get; private set; }



        /// <summary>
        /// The setter does nothing when the value is unchanged, so StateChanged fires only on real
        /// transitions.
        /// </summary>
        public MonitorStates State
        {
            get
            {
                using (_resourceLock.WaitToRead())
                {
                    return _state;
                }
            } // Get.

            internal set
            {
                using (_resourceLock.WaitToWrite())
                {
                    if (_state != value)
                    {
                        _state = value;
                        // InProgress's setter takes no lock of its own; it relies on being called
                        // here while the write lock is held.
                        InProgress = MonitorStates.Running == _state || MonitorStates.RunningWarnings == _state ||
                            MonitorStates.Paused == _state;
                    } // If new value.
                    else
                    {
                        return;
                    }
                } // lock().

                // The event is raised after the write lock is released, so handlers can read State
                // or other locked properties without blocking on this writer.
                if (null != StateChanged)
                {
                    StateChanged(this, new ValueChangedEventArgs<MonitorStates>(_state));
                }
            } // Set.
        } // State




        /// <summary>
        /// Status and Progress are plain auto-properties and are not guarded by _resourceLock.
        /// </summary>
        public String Status { get; private set; }


        public Int32 Progress { get; internal set; }



        /// <summary>
        /// Becomes true after a successful connect in Attach and stays true until AnalysisFinished,
        /// Detach or Dispose. While it is true, Restore and ClearAll leave the monitor untouched.
        /// </summary>
        public Boolean IsActive
        {
            get
            {
                using (_resourceLock.WaitToRead())
                {
                    return _isActive;
                } // Using.
            }

            private set
            {
                using (_resourceLock.WaitToWrite())
                {
                    if (value != _isActive)
                    {
                        _isActive = value;
                    }
                    else
                    {
                        return;
                    }
                } // Using.
            } // Set.
        } // IsActive




        /// <summary>
        /// Attach sets this even when connecting fails, so a later Detach still closes the callback
        /// host. Every Detach that acquires its mutex clears it.
        /// </summary>
        bool IsAttached
        {
            get
            {
                using (_attachedFlagLock.WaitToRead())
                {
                    return _isAttached;
                } // Using.
            } // Get.

            set
            {
                using (_attachedFlagLock.WaitToWrite())
                {
                    _isAttached = value;
                } // Using.
            } // Set.
        } // IsAttached.




        public ReadOnlyCollection<AnalysisMessage> Messages { get; private set; }


        public bool InProgress
        {
            get
            {
                using (_resourceLock.WaitToRead())
                {
                    return _inProgress;
                }
            }

            private set
            {
                _inProgress = value;
            }
        }



        /// <summary>
        /// Every state is tested against the same _state under a single read lock, so the answer
        /// reflects one consistent state. AnalysisMonitor_AwaitingResponce, which Attach sets, is
        /// not in the list, so no start is allowed while the first reply is pending.
        /// </summary>
        public bool CanStart
        {
            get
            {
                using (_resourceLock.WaitToRead())
                {
                    // Returns whether the controller can start execution of this file.

                    return
                        (MonitorStates.Failed == _state) ||
                        (MonitorStates.Unknown == _state) ||
                        (MonitorStates.RerunRequired == _state) ||
                        (MonitorStates.Succeeded == _state) ||
                        (MonitorStates.SucceededWarnings == _state) ||
                        (MonitorStates.Stopped == _state) ||
                        (MonitorStates.FailedToExecute == _state) ||
                        (MonitorStates.NoLicense == _state) ||
                        (MonitorStates.Terminated == _state) ||
                        (MonitorStates.Analysis_FailedToConnect == _state) ||
                        (MonitorStates.Analysis_Disconnected == _state) ||
                        (MonitorStates.AnalysisMonitor_FailedToConnect == _state) ||
                        (MonitorStates.AnalysisMonitor_Disconnected == _state);
                } // Using.
            } // Get.
        } // CanStart.




        /// <summary>
        /// The same three states for which InProgress is true.
        /// </summary>
        public bool CanStop
        {
            get
            {
                using (_resourceLock.WaitToRead())
                {
                    // Returns whether the controller can command FlexSolver.exe to stop
                    // execution of this file.

                    return
                        (MonitorStates.Paused == _state) ||
                        (MonitorStates.Running == _state) ||
                        (MonitorStates.RunningWarnings == _state);
                }  // Using.
            } // Get.
        } // CanStop.




        /// <summary>
        /// Pause and resume are complementary: only a running state can pause, and only Paused can
        /// resume.
        /// </summary>
        public bool CanPause
        {
            get
            {
                using (_resourceLock.WaitToRead())
                {
                    // Returns whether the controller can pause the execution of this file.
                    return
                        (MonitorStates.Running == _state) ||
                        (MonitorStates.RunningWarnings == _state);
                }  // Using.
            } // Get.
        } // CanPause.




        public bool CanResume
        {
            get
            {
                using (_resourceLock.WaitToRead())
                {
                    // Returns whether the controller can resume execution of this file.
                    return
                        (MonitorStates.Paused == _state);
                } // Using.
            } // Get.
        } // CanResume.




        #endregion





        //////////////////////////////////////////////////////////////////////////
        #region Events

        public event EventHandler<ValueChangedEventArgs<MonitorStates>> StateChanged;

        /// <summary>
        /// Raised after Status or Progress change and after Restore or ClearAll. Handlers run
        /// synchronously on the calling thread, which for callbacks is a WCF service thread.
        /// </summary>
        public event EventHandler Updated;


        public event EventHandler Disposed;

        /// <summary>
        /// Raised synchronously by AddMessage (Add with the new item) and by ClearMessages and
        /// ClearAll (Reset). Restore replaces the list without raising it.
        /// </summary>
        public event NotifyCollectionChangedEventHandler MessagesCollectionChanged;

        #endregion





        //////////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Re/attaches to Analysis5++ by establishing all Cyrarex net communications of this
        /// monitor. The communications will continue until the Analysis task execution is
        /// finished, then the communications will be closed.
        /// </summary>
        /// <param name="address">Scheduler local EndpointAddress.</param>
        internal void Attach(EndpointAddress address)
        {
            // A null address makes Attach a silent no-op.
            if (null == address)
            {
                return;
            }

            try
            {
                // Blocks until no other Attach holds the mutex. A second caller for the same
                // address then finds the communicator already pointed there and returns.
                if (_attachProcedureMutex.WaitOne())
                {
                    try
                    {
                        // Re-attaching to the address the communicator already targets does
                        // nothing. A different address falls through and retargets the existing
                        // communicator.
                        if (_analysisMonitorCommunicator != null && _analysisMonitorCommunicator.ServerAddress == address.Uri.AbsoluteUri)
                        {
                            return;
                        }

                        // The debug log is reset on each attach, so each log covers one session.
                        ResetDebugReport();
                        DebugReport("Attaching to → {0}", address);

                        // ClearAll clears only when the monitor is inactive, so re-attaching
                        // during an active run keeps the existing state and messages.
                        ClearAll();
                        // The host must be open before the communicator is used, because
                        // StartReporting below sends its address to the server.
                        EnsureCallbackHostOpen();


                        try
                        {
                            EnsureAnalysisMonitorCommunicator(address.Uri.AbsoluteUri);

                            // The monitor is marked active before any callback can arrive. From
                            // here on, ClearAll and Restore refuse to touch it until the run ends.
                            IsActive = true;

                            State = MonitorStates.AnalysisMonitor_AwaitingResponce;

                            // The lambda reads _callbackServiceAddress when the communicator runs
                            // it, not when it is queued.
                            _analysisMonitorCommunicator.AddCommunicationTask(client => client.StartReporting(_callbackServiceAddress));
                        }
                        catch (Exception ex2)
                        {
                            // A connection failure is logged and becomes
                            // AnalysisMonitor_FailedToConnect, which CanStart accepts, so the file
                            // can be started again.
                            ExceptionReport(string.Format("Failed to connect to AnalysisMonitor on: {0}", address), ex2);
                            IsActive = false;
                            State = MonitorStates.AnalysisMonitor_FailedToConnect;
                        }

                        IsAttached = true;
                    }
                    catch
                    {
                        // Do nothing.
                    }
                    finally
                    {
                        // Released in finally on the acquiring thread, as Mutex requires.
                        _attachProcedureMutex.ReleaseMutex();
                    }
                }
            } // try.
            catch
            {
            } // catch.
        } // Attach().








        //////////////////////////////////////////////////////////////////////////
        internal void Detach()
        {
            if (!IsAttached)
            { // Do not continue if we are alredy detached from Analysis (FlexsolverBatch).
                return;
            } // If.

            try
            {
                // Zero timeout: if another Detach holds the mutex, this call skips all cleanup
                // instead of waiting.
                if (_detachProcedureMutex.WaitOne(0))
                {
                    try
                    {
                        DebugReport("Cyrarex Analysis task is terminating...");

                        if (_analysisMonitorCommunicator != null)
                        {
                            DebugReport("Terminating Analysis...");

                            // Final state and summary are set here; only the communicator shutdown
                            // runs on a worker thread, so Detach returns without waiting for the
                            // remote close.
                            var communicator = _analysisMonitorCommunicator;
                            // The field is cleared before the state change, so the host-fault
                            // handler stops re-registering and AnalysisFinished or Dispose find no
                            // communicator to close again.
                            _analysisMonitorCommunicator = null;
                            State = MonitorStates.AnalysisMonitor_Disconnected;
                            // The state was just set to AnalysisMonitor_Disconnected, so the
                            // summary reads "Analysis disconnected. 3 error… and 0 warning…
                            // encountered." for 3 errors, with the suffixes from GetPluralS.
                            SetFinalStatus();

                            ThreadingUtil.QueueWorkItem(() =>
                            {
                                try
                                {
                                    DebugReport("Disposing and closing analysis communicator...");
                                    // Only the local copy is disposed here, because the field is
                                    // already null.
                                    communicator.Dispose();
                                }
                                catch (Exception ex)
                                {
                                    ExceptionReport("Failed to properly close analysis monitor communicator.", ex);
                                }
                            });
                        } // If.

                        // CloseCallbackHost unsubscribes the Faulted handler before closing, so
                        // closing here does not trigger a reconnect.
                        CloseCallbackHost();


                        IsActive = false;
                    }
                    catch (Exception ex)
                    {
                        // This exception is handled in our AnalysisManager.
                        ExceptionReport("Failed to detach from Analysis.", ex);
                    } // catch.
                    finally
                    {
                        // Cleared even when cleanup threw, so the next Attach and Detach pair
                        // starts from a detached state.
                        IsAttached = false;
                        _detachProcedureMutex.ReleaseMutex();
                    }
                }
            } // try.
            catch
            {
                // Do nothing.
            } // catch.
        } // Detach().








        //////////////////////////////////////////////////////////////////////////
        #region Public Implementation.

        public IDisposable WaitToRead()
        {
            // Exposes the monitor's read lock so callers can enumerate Messages while AddMessage,
            // ClearMessages, Restore and ClearAll write under the same lock. Writers wait until
            // the returned object is disposed.
            return _resourceLock.WaitToRead();
        }




        //////////////////////////////////////////////////////////////////////////
        internal void Restore(MonitorStates state, String status, IEnumerable<AnalysisMessage> messages = null)
        {
            // A saved result is ignored while a run is active, so it cannot overwrite live data.
            if (IsActive)
            {
                return;
            }

            // Goes through the State setter, so StateChanged fires if the restored state differs.
            State = state;
            Status = status;

            using (_resourceLock.WaitToWrite())
            { // using it all.
                _messages.Clear();
                // The items are copied into _messages, so the caller's enumerable is read here.
                // Null or empty input just leaves the list cleared.
                if (messages != null && messages.Count() > 0)
                {
                    _messages.AddRange(messages);
                }
            } // using.

            // Only Updated is raised. Listeners that watch only MessagesCollectionChanged do not
            // see the replaced list.
            SendEvent(Updated);
        } // Restore().




        //////////////////////////////////////////////////////////////////////////
        void IDisposable.Dispose()
        {
            // Unlike Detach, this does not check IsAttached or take the detach mutex. It closes
            // the communicator synchronously on the calling thread and writes no summary.
            DebugReport("Disposing...");

            CloseCallbackHost();
            CloseAnalysisMonitorCommunicator();
            IsActive = false;

            try
            {
                // A throwing Disposed handler is logged, so IsDisposed is still set afterwards.
                SendEvent(Disposed);
            } // try.
            catch (Exception ex)
            {
                ExceptionReport("Sending MonitorDisposed event failed.", ex);
            } // catch.

            IsDisposed = true;
        } // IDisposable.Dispose().


        //////////////////////////////////////////////////////////////////////////
        public void Dispose()
        {
            (this as IDisposable).Dispose();
        } // Dispose().




        #endregion








        //////////////////////////////////////////////////////////////////////////
        #region Callback service implementation

        public void AnalysisFinished()
        {
            // Called by the server when a run ends. The monitor goes inactive before the summary
            // is built, and the communicator is closed. The callback host stays open until Detach
            // or Dispose.
            try
            {
                DebugReport("AnalysisFinished() callback received...");

                IsActive = false;

                SetFinalStatus();

                DebugReport("Closing analysis communicator...");
                CloseAnalysisMonitorCommunicator();
            }
            catch (Exception ex)
            {
                // This exception is handled in our AnalysisManager.
                ExceptionReport("Failed to finalize status.", ex);
            }
        }




        public void SetState(AnalysisMonitorCallback.EEMonitorStates state)
        {
            try
            {
                DebugReport("SetState({0}) callback received...", state);

                // The remote enum is cast by numeric value, so EEMonitorStates and MonitorStates
                // must keep identical member values. Going through the State setter updates
                // InProgress and raises StateChanged.
                State = (MonitorStates) state;
            } // try.
            catch (Exception ex)
            {
                // This exception is handled in our AnalysisManager.
                ExceptionReport("Failed to status state.", ex);
            } // catch.
        } // SetState().




        //////////////////////////////////////////////////////////////////////////
        public void SetProgress(int progress)
        {
            try
            {
                DebugReport("SetProgress({0}) callback received...", progress);

                // Stored as received; no range is enforced.
                Progress = progress;

                SendEvent(Updated);
            } // try.
            catch (Exception ex)
            {
                // This exception is handled in our AnalysisManager.
                ExceptionReport("Failed to set progress.", ex);
            } // catch.
        } // SetProgress().




        //////////////////////////////////////////////////////////////////////////
        public void SetStatus(String status)
        {
            try
            {
                DebugReport("SetStatus(\"{0}\") callback received...", status);

                // If the run later ends in FailedToExecute, SetFinalStatus uses this text as the
                // reason.
                Status = status;

                SendEvent(Updated);
            } // try.
            catch (Exception ex)
            {
                // This exception is handled in our AnalysisManager.
                ExceptionReport("Failed to set status.", ex);
            } // catch.
        } // SetStatus().




        //////////////////////////////////////////////////////////////////////////
        public void AddMessage(AnalysisMonitorCallback.EEAnalysisMessageTypes type, String message, String source, Int32 line)
        {
            try
            {
                DebugReport("AddMessage(\"{0}\", \"{1}\", \"{2}\", {3}) callback received...",
                    type, message, source, line);


                // The type is cast numerically, like SetState's state, and the arguments are
                // reordered into the constructor's order of type, line, location, message.
                var analysisMessage = new AnalysisMessage((AnalysisMessageTypes)type, line, source, message);
                using (_resourceLock.WaitToWrite())
                { // using it all.
                    _messages.Add(analysisMessage);
                } // using.

                // Raised on the callback thread after the lock is released, with the single added
                // item.
                if (MessagesCollectionChanged != null)
                {
                    MessagesCollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add,
                        analysisMessage));
                }
            } // try.
            catch (Exception ex)
            {
                // This exception is handled in our AnalysisManager.
                ExceptionReport("Failed to add message.", ex);
            } // catch.
        } // AddMessage().




        public void ClearMessages()
        {
            try
            {
                DebugReport("ClearMessages() callback received...");


                using (_resourceLock.WaitToWrite())
                {
                    _messages.Clear();
                }


                if (MessagesCollectionChanged != null)
                {
                    // Reset tells listeners to re-read the whole collection.
                    MessagesCollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                }
            }
            catch (Exception ex)
            {
                // This exception is handled in our AnalysisManager.
                ExceptionReport("Failed to clear all messages.", ex);
            }
        }


        #endregion




        //////////////////////////////////////////////////////////////////////////
        void OnCallbackServiceHostFaulted(object o, EventArgs eventArgs)
        {
            DebugReport("Callback host faulted...");

            // A faulted host cannot be closed normally, so it is aborted and discarded.
            AbortCallbackHost();

            // No communicator means Detach, AnalysisFinished or Dispose already ran, so there is
            // no server left to re-register with.
            if (null == _analysisMonitorCommunicator)
            {
                DebugReport("Monitor's port was closed, stopped attempts of connecting to it...");
                return;
            }

            // Create new port and sign 
            try
            {
                DebugReport("Attempting connection to callback...");

                // The new host gets a fresh GUID address, so StartReporting sends that address and
                // the server reports to the new endpoint.
                EnsureCallbackHostOpen();
                _analysisMonitorCommunicator.AddCommunicationTask(client => client.StartReporting(_callbackServiceAddress));

                DebugReport("StartReporting() for new callback sent to server...");
            }
            catch (Exception ex)
            {
                // This exception is handled in our AnalysisManager.
                ExceptionReport("Error while sendint new call back to Monitor (server).", ex);
            }
        }




        //////////////////////////////////////////////////////////////////////////
        void ClearAll()
        {
            if (IsActive)
            { // We will clear our monitor only when it is not active anymore.
                return;
            } // If.


            State = MonitorStates.Unknown;
            Status = string.Empty;
            Progress = 0;

            // Clear the content of our files from previous session(s).
            SendEvent(Updated);

            using (_resourceLock.WaitToWrite())
            { // using it all.
                _messages.Clear();
            } // using.

            if (MessagesCollectionChanged != null)
            {
                MessagesCollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        } // ClearAll().




        //////////////////////////////////////////////////////////////////////////
        void EnsureCallbackHostOpen()
        {
            // Recreates the host when none exists or when it is in any state other than Opening or
            // Opened, such as Created, Closing, Closed or Faulted.
            if (null == _callbackServiceHost || (CommunicationState.Opening != _callbackServiceHost.State &&
                CommunicationState.Opened != _callbackServiceHost.State))
            {
                CreateCallbackHost();
                _servingStartTimestamp = DateTime.Now;
            } // If.
        } // EnsureCallbackHostOpen().




        //////////////////////////////////////////////////////////////////////////
        void CreateCallbackHost()
        {
            try
            {
                // ServiceHost(this) hosts this very instance, which WCF allows only with
                // InstanceContextMode.Single as declared on the class.
                _callbackServiceHost = new ServiceHost(this);
                // Subscribed before Open, so a fault at any point reaches the abort-and-reconnect
                // handler.
                _callbackServiceHost.Faulted += OnCallbackServiceHostFaulted;

                // add an endpoint
                _callbackServiceAddress = String.Format("{0}/{1}", CALLBACK_ADDRESS_HTTP, Guid.NewGuid());

                // Each host listens on CALLBACK_ADDRESS_HTTP plus "/" and a new GUID, e.g.
                // "<base>/Cyrarex/AnalysisMonitor/<guid>", so a recreated host gets a new
                // endpoint. The binding uses WS-HTTP message security.
                _callbackServiceHost.AddServiceEndpoint(typeof(CallbackService),
                    new System.ServiceModel.WSHttpBinding(SecurityMode.Message), _callbackServiceAddress);

                _callbackServiceHost.Open();

                if ((_callbackServiceHost.State == CommunicationState.Opened) ||
                    _callbackServiceHost.State == CommunicationState.Opening)
                {
                    DebugReport("Opened callback service on (\"{0}\")...", _callbackServiceAddress);
                }
                else
                {
                    DebugReport("Failed to open a callback service on (\"{0}\")...", _callbackServiceAddress);
                }
            }
            catch (Exception ex)
            {
                ExceptionReport("Failed to open callback service...", ex);

                // Nulling both fields lets the next EnsureCallbackHostOpen try creating a host
                // again.
                _callbackServiceHost = null;
                _callbackServiceAddress = null;
            } // catch.
        } // CreateCallbackHost().




        //////////////////////////////////////////////////////////////////////////
        void CloseCallbackHost()
        {
            if (null != _callbackServiceHost)
            {
                // Unsubscribing first keeps a fault raised during Close from starting a reconnect.
                _callbackServiceHost.Faulted -= OnCallbackServiceHostFaulted;

                try
                {
                    DebugReport("Closing callback service on (\"{0}\")...", _callbackServiceAddress);

                    _callbackServiceHost.Close();
                } // try.
                catch (Exception ex)
                {
                    ExceptionReport(String.Format("Failed to properly close callback service on {0}",
                        _callbackServiceAddress), ex);

                    // Abort after a failed Close releases the host. It also nulls the fields,
                    // which the finally block repeats.
                    AbortCallbackHost();
                } // catch.
                finally
                {
                    _callbackServiceHost = null;
                    _callbackServiceAddress = null;
                } // finally.
            } // If.
        } // CloseCallbackHost().




        //////////////////////////////////////////////////////////////////////////
        void AbortCallbackHost()
        {
            // Used for faulted hosts and after a failed Close. Abort does not wait for pending
            // calls to finish.
            if (null != _callbackServiceHost)
            {
                _callbackServiceHost.Faulted -= OnCallbackServiceHostFaulted;

                try
                {
                    DebugReport("Aborting callback service on (\"{0}\")...", _callbackServiceAddress);

                    _callbackServiceHost.Abort();
                } // try.
                catch (Exception ex)
                {
                    ExceptionReport(String.Format("Failed to properly abort callback service on {0}",
                        _callbackServiceAddress), ex);
                } // catch.
                finally
                {
                    _callbackServiceAddress = null;
                    _callbackServiceHost = null;
                } // finally.
            } // If.
        } // AbortCallbackHost().




        //////////////////////////////////////////////////////////////////////////
        void EnsureAnalysisMonitorCommunicator(String preKeyAddress)
        {
            if (_analysisMonitorCommunicator == null)
            {
                // The factory builds a MonitorClient for a given endpoint with the same WS-HTTP
                // message-security binding as the callback host. This monitor is passed to the
                // Communicator as well.
                _analysisMonitorCommunicator = new Communicator<MonitorClient>(preKeyAddress, e => new MonitorClient(new WSHttpBinding(SecurityMode.Message), e), this);
            }
            else
            {
                // An existing communicator is kept and only retargeted to the new address.
                _analysisMonitorCommunicator.ServerAddress = preKeyAddress;
            }
        } // EnsureAnalysisMonitorCommunicator().




        //////////////////////////////////////////////////////////////////////////
        void CloseAnalysisMonitorCommunicator()
        {
            try
            {
                DebugReport("Disposing and closing analysis communicator...");

                if (null != _analysisMonitorCommunicator)
                {
                    _analysisMonitorCommunicator.Dispose();
                } // If.
            } // try.
            catch (Exception ex)
            {
                ExceptionReport("Failed to properly close analysis monitor communicator.",
                    ex);
            } // catch.
            finally
            {
                // Nulled in finally even if Dispose throws, so a failed close is not attempted a
                // second time.
                _analysisMonitorCommunicator = null;
            } // finally.
        } // CloseAnalysisMonitorCommunicator().




        /// <summary>
        /// Posts the notification to the client dispatcher through ThreadingUtil.DelayRun at Render
        /// priority. Subscribers are checked again inside the delegate because they may unsubscribe
        /// before it runs.
        /// </summary>
        void SendMessagesCollectionChangedEvent(NotifyCollectionChangedAction action, List<AnalysisMessage> messages)
        {
            if (MessagesCollectionChanged != null)
            {
                ThreadingUtil.DelayRun(_clientDispatcher, DispatcherPriority.Render,
                    () =>
                    {
                        if (MessagesCollectionChanged != null)
                        {
                            MessagesCollectionChanged(this, new NotifyCollectionChangedEventArgs(action, messages));
                        }
                    });
            }
        }




        //////////////////////////////////////////////////////////////////////////
        void SendEvent(EventHandler @event)
        {
            // While the dispatcher is disposed of (on shutdown), this event is null,
            // checking so seems to be the more elegant way.
            if (null != @event)
            {
                // Handlers run synchronously on the calling thread.
                @event(this, EventArgs.Empty);
            }
        } // SendEvent().




        //////////////////////////////////////////////////////////////////////////
        void SetFinalStatus()
        {
            // Runs under the write lock, so no message can be added while the error and warning
            // counts are taken.
            using (_resourceLock.WaitToWrite())
            {   // Aquire writer lock.

                // Run summary
                var statusMsg = string.Empty;
                var errorCount = Messages.Count(e => e.Type == AnalysisMessageTypes.Error);
                var warningCount = Messages.Count(e => e.Type == AnalysisMessageTypes.Warning);



                // States not listed here, such as Running or Unknown, leave statusMsg empty.
                switch (State)
                {
                    case MonitorStates.Terminated:
                        statusMsg = "Execution was terminated";
                        break;

                    case MonitorStates.Stopped:
                        statusMsg = "Execution was stopped";
                        break;

                    case MonitorStates.Succeeded:
                    case MonitorStates.SucceededWarnings:
                        statusMsg = "Execution finished successfully";
                        break;

                    case MonitorStates.NoLicense:
                        statusMsg = "No license";
                        break;

                    case MonitorStates.AnalysisMonitor_Disconnected:
                        statusMsg = "Analysis disconnected";
                        break;

                    case MonitorStates.FailedToExecute:
                        // For FailedToExecute, the last Status received from the server is kept as
                        // the reason when it has text.
                        if (string.IsNullOrWhiteSpace(Status))
                        {
                            statusMsg = string.Format("Failed to execute Analysis5++");
                        }
                        else
                        {
                            statusMsg = Status;
                        }
                        break;

                    case MonitorStates.Failed:
                        statusMsg = string.Format("Execution failed");
                        break;
                }

                // Prepare message to report...
                if (!string.IsNullOrWhiteSpace(statusMsg) || warningCount > 0 || errorCount > 0)
                {
                    // TrimEnd drops a trailing period so a reason ending in "." is not doubled.
                    // With State Failed, 2 errors and 1 warning, this gives "Execution failed. 2
                    // error… and 1 warning… encountered.", with the suffixes from GetPluralS.
                    Status = string.Format("{0}. {1} error{2} and {3} warning{4} encountered.",
                        statusMsg.TrimEnd('.'), errorCount, errorCount.GetPluralS(), warningCount, warningCount.GetPluralS());
                }
                else
                {
                    // A run with no recognised final state and no errors or warnings ends with an
                    // empty Status.
                    Status = string.Empty;
                }
            }
        } // SetFinalStatus().




        //////////////////////////////////////////////////////////////////////////
        #region IDebugReporter Implementation

        //////////////////////////////////////////////////////////////////////////
        void InitDebugReport()
        {
            try
            {
                // The log is set up once. It is skipped when debug reporting is off or the monitor
                // has no file name. After the first success _logFileName is non-null and this
                // check returns early.
                if (!DebugReporting.IsEnabled || string.IsNullOrWhiteSpace(FileName) || _logFileName != null)
                {
                    return;
                }

                // Any failure is swallowed and leaves _logFileName null, so the next report tries
                // again.
                _logFileName = DebugReporting.GenerateLogName(FileName, "CyrarexServer");
                DebugReporting.PrepareLogFile(_logFileLock, _logFileName);
            }
            catch
            {
                // Do nothing.
            }
        }








        /// <summary>
        /// ResetDebugReport, DebugReport and ExceptionReport all initialise the log lazily, so
        /// whichever report comes first creates it.
        /// </summary>
        public void ResetDebugReport()
        {
            InitDebugReport();

            DebugReporting.ResetLogFile(_logFileLock, _logFileName);
        } // ResetDebugReport().




        //////////////////////////////////////////////////////////////////////////
        public void DebugReport(String message, params Object[] values)
        {
            InitDebugReport();

            // All writes use the static _logFileLock, which every monitor instance shares.
            DebugReporting.AppendToReport(_logFileLock, _logFileName, message, values);
        } // DebugReport().




        //////////////////////////////////////////////////////////////////////////
        public void ExceptionReport(String message, Exception exception)
        {
            InitDebugReport();

            DebugReporting.AppendExceptionToReport(_logFileLock, _logFileName, message, exception, true);
        } // ExceptionReport().



        #endregion
    } // AnalysisMonitor.
}
