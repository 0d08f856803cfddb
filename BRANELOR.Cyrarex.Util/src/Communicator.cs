using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using Wintellect.Threading.ResourceLocks;

namespace BRANELOR.Cyrarex.Util
{
	/// <summary>
	/// Class to allow use of Service Client to communicate in 
	/// separate thread from UI thread
	/// </summary>
	/// <typeparam name="TClient"></typeparam>
	public class Communicator<TClient> : IDisposable
		where TClient : class, IDisposable, ICommunicationObject
	{
		/// <summary>
		/// Number of consecutive failed passes after which queued work is abandoned and Error is
		/// raised; any completed task resets the count to zero.
		/// </summary>
		public const Int32 MAX_CONNECTION_FAULTS = 5;

		private ResourceLock _theLock;
		/// <summary>
		/// The task at the head of the queue stays there while it runs and is dequeued only after
		/// it succeeds, so a failed task is retried first on the next pass.
		/// </summary>
		private Queue<Action<TClient>> _tasks;
		private Int32 _connectionFaults;
		private Func<EndpointAddress, TClient> _createClientCallback;
		private IDebugReporter _debugReporter;
		/// <summary>
		/// Auto-reset handle: it is reset when a new batch starts and set when the queue drains or
		/// retries are given up, so a call to WaitForAllCommunicationsToFinish releases exactly one
		/// waiter.
		/// </summary>
		private EventWaitHandle _waitHandle;

		/// <summary>
		/// Read and written without the lock; it is set only while a caller waits for the queue to
		/// drain.
		/// </summary>
		private Boolean _blockAdd;
		private String _address;
		private Boolean _isCommunicating;
		private EventHandler _finished;
		private EventHandler _error;
		#region Events

		/// <summary>
		/// Occurs when all communication is finished.
		/// </summary>
		public event EventHandler Finished
		{
			add
			{
				using (_theLock.WaitToWrite())
				{
					_finished += value;
				}
			}
			remove
			{
				using (_theLock.WaitToWrite())
				{
					_finished -= value;
				}
			}
		}

		/// <summary>
		/// Occurs when there is an error during communications.
		/// </summary>
		public event EventHandler Error
		{
			add
			{
				using (_theLock.WaitToWrite())
				{
					_error += value;
				}
			}
			remove
			{
				using (_theLock.WaitToWrite())
				{
					_error -= value;
				}
			}
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets or sets the server address.
		/// </summary>
		/// <value>The server address.</value>
		public String ServerAddress
		{
			get
			{
				using (_theLock.WaitToRead())
					return _address;
			}
			set
			{
				using (_theLock.WaitToWrite())
				{
					// The lock is held, so a changed address is seen by the next client created,
					// not by one already open.
					if (_address != value)
						_address = value;
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance is communicating.
		/// </summary>
		/// <value><c>true</c> if this instance is communicating; 
		/// otherwise, <c>false</c>.</value>
		public Boolean IsCommunicating
		{
			get
			{
				using (_theLock.WaitToRead())
					return _isCommunicating;
			}
		}

		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="Communicator&lt;TClient&gt;"/> class.
		/// </summary>
		/// <param name="serverAddress">The server address.</param>
		/// <param name="createClientCallback">The create client callback.</param>
		/// <param name="debugReporter">The debug reporter.</param>
		public Communicator(
			String serverAddress,
			Func<EndpointAddress, TClient> createClientCallback,
			IDebugReporter debugReporter = null)
		{
			this._blockAdd = false;
			this._debugReporter = debugReporter;
			this._createClientCallback = createClientCallback;
			this._address = serverAddress;
			this._tasks = new Queue<Action<TClient>>();
			this._theLock = new ReaderWriterResourceLock();
			this._isCommunicating = false;
			this._connectionFaults = 0;
			this._waitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);

			DebugReport("Communicator created for {0}.", serverAddress);
		}
		#endregion

		#region Public Method

		/// <summary>
		/// Adds the communication task. This is the only way to 
		/// communicate with a server
		/// </summary>
		/// <param name="task">The task.</param>
		public void AddCommunicationTask(Action<TClient> task)
		{
			if (task == null)
				return;

			// Adding while someone waits for the queue to drain would keep the wait from ever
			// ending, so adding is refused for the length of the wait.
			if (_blockAdd)
				throw new InvalidOperationException("Calls to 'Add' are blocked.");

			using (_theLock.WaitToWrite())
			{
				_tasks.Enqueue(task);

				// A worker is already draining the queue and will pick up this task, so no second
				// worker is started.
				if (_isCommunicating)
					return;

				// A new batch starts with a clean fault count and an unsignalled handle, so a
				// waiter blocks until this batch ends.
				_connectionFaults = 0;
				_isCommunicating = true;
				_waitHandle.Reset();


				// We have to queue a thread here becaues we don't
				// want the caller thread to stall if the 
				// 'PerformCommunication' checks with the server
				// for whether our connection is valid or not.
				ThreadingUtil.QueueWorkItem(PerformCommunication);
			}
		}

		/// <summary>
		/// Waits for all communication to finish.
		/// </summary>
		/// <param name="millisecondsTimeout">The milliseconds timeout.
		/// If -1 wait indefinently</param>
		/// <returns>
		/// 	<c>true</c> if communication did not timeout; otherwise, <c>false</c>.
		/// </returns>
		public Boolean WaitForAllCommunicationsToFinish(Int32 millisecondsTimeout = -1)
		{
			try
			{
				_blockAdd = true;
				// Returns false on timeout. Adding is unblocked in finally even when the wait
				// times out or throws.
				return _waitHandle.WaitOne(millisecondsTimeout);
			}
			catch (Exception ex)
			{
				DebugReport("Problem waiting for Communicator<{0}> to finish", ex);
			}
			finally
			{
				_blockAdd = false;
			}

			return false;
		}

		/// <summary>
		/// Acquires the write lock of this instance.
		/// </summary>
		/// <returns>An object that releases the lock when disposed.</returns>
		public IDisposable WaitToWrite()
		{
			// Lets callers hold the same lock the queue and events use, for example to add several
			// tasks atomically.
			return _theLock.WaitToWrite();
		}

		#endregion

		#region IDisposable members

		/// <summary>
		/// Disposes this instance.
		/// </summary>
		public void Dispose()
		{
			DebugReport("Communicator disposing for server address {0}", _address);
			using (_theLock.WaitToWrite())
			{
				// Clearing the queue makes the worker stop after its current task. Setting
				// ServerAddress re-enters the write lock from inside the using block.
				_tasks.Clear();
				ServerAddress = null;
			}
		}
		#endregion
		#region Private

		/// <summary>
		/// Performs the communication task.
		/// </summary>
		private void PerformCommunication()
		{
			// Peek only; the task is removed after it completes, so an exception leaves it queued
			// for retry.
			var task = GetNextTask();

			// If no tasks, just leave
			if (task == null)
			{
				using (_theLock.WaitToWrite())
				{
					_isCommunicating = false;
				}
				return;
			}
			
			TClient client = null;
			try
			{
				// Create communication object

				client = GetClient();

				// While we have a valid communication object and more tasks, keep going

				while (client != null && task != null)
				{
					// Perform task

					task(client);

					// Remove task

					using (_theLock.WaitToWrite())
					{
						// Success clears earlier faults, so the limit counts only consecutive
						// failures.
						_connectionFaults = 0;
						_tasks.Dequeue();
					}
					
					// Take a breather
					
					task = GetNextTask(1000);
				}

				// Done with communication

				using (_theLock.WaitToWrite())
				{
					// A task added after the last check found the flag set and started no worker,
					// so it is picked up by a new pass.
					if (client != null && _tasks.Count > 0)
						ThreadingUtil.QueueWorkItem(PerformCommunication);
					else
						_isCommunicating = false;
				}
			}
			catch (Exception ex)
			{
				using (_theLock.WaitToWrite())
				{
					DebugReport(String.Format("ERROR: Communication error with server '{0}'", ServerAddress), ex);
					while (ex.InnerException != null)
					{
						ex = ex.InnerException;
						DebugReport("Inner ERROR: {0} - {1}",
							ex.GetType().Name, ex.Message);
					}

					_connectionFaults++;
					// Each retry is a fresh work item with a new client. For example, the fifth
					// straight failure makes the count 5, which is not below 5, so the work is
					// given up.
					if (_tasks.Count > 0 && _connectionFaults < MAX_CONNECTION_FAULTS)
					{
						DebugReport("Requeuing thread to retry communications with: {0}", 
							ServerAddress);
						ThreadingUtil.QueueWorkItem(PerformCommunication);
					}

					else 
					{
						DebugReport("Giving up communication with: {0}", 
							ServerAddress);
						_isCommunicating = false;
						// The handle is set here because the finally block signals only when the
						// fault count is zero.
						_waitHandle.Set();
						RaiseEventOnBackgroundThread(_error);
					}
				}
			}
			finally
			{
				// Finished fires only when the queue is empty and the last pass had no fault, so a
				// pass that gives up raises Error but not Finished.
				using (_theLock.WaitToRead())
				{
					if (_tasks.Count == 0 && _connectionFaults == 0)
					{
						_waitHandle.Set();
						RaiseEventOnBackgroundThread(_finished);
					}

					// Close connection 
					if (client != null)
					{
						DebugReport("Closing//disposing client connection...");
						CloseConnectionAndDispose(client);
					}
				}
			}
		}

		/// <summary>
		/// Gets the client.
		/// </summary>
		/// <returns></returns>
		private TClient GetClient()
		{
			TClient client;
			using (_theLock.WaitToRead())
			{
				DebugReport("Creating client communication interface to: {0}", ServerAddress);
				// The read lock keeps the address from changing while the endpoint is built and
				// the client opened.
				client = _createClientCallback(new EndpointAddress(ServerAddress));
				if (client != null)
				{
					client.Open();
				}
				else
				{
					DebugReport("Null client communication interface created for: {0}", ServerAddress);
				}
			}

			return client;
		}

		/// <summary>
		/// Closes the connection and dispose.
		/// </summary>
		/// <param name="client">The client.</param>
		private void CloseConnectionAndDispose(TClient client)
		{
			if (client == null)
				return;
			// To close or abort connections:
			//   Explicit abort will set state to 'Closed'
			//   Error on 'Close' will set state to 'Faulted'
			//   If not 'Closing' or 'Closed', then we need to abort
			try
			{
				// Close on a faulted channel throws, so a faulted client is aborted instead.
				if (client.State == CommunicationState.Faulted)
				{
					DebugReport("Not doing close - we're faulted, aborting connection...");
					client.Abort();
				}
				else if (client.State == CommunicationState.Created ||
						client.State == CommunicationState.Opening || 
						client.State == CommunicationState.Opened)
				{
					DebugReport("Attempting to close connection...");
					try
					{
						// Close can fail or time out; Abort then forces the channel shut.
						client.Close();
					}
					catch
					{
						DebugReport("Problem closing connection, we're now aborting...");
						client.Abort();
					}
				}
			}
			catch (Exception ex)
			{
				DebugReport("Problem while closing connection...", ex);
			}
			finally
			{
				try
				{
					// Dispose errors are swallowed so that cleanup never hides the original
					// outcome.
					client.Dispose();
					DebugReport("Client communication disposed.");
				}
				catch { }
			}
		}

		/// <summary>
		/// Raises the event on background thread.
		/// </summary>
		/// <param name="handler">The handler.</param>
		private void RaiseEventOnBackgroundThread(EventHandler handler)
		{
			// Handlers run on a pool thread, so a subscriber that touches the UI must marshal back
			// to its own thread.
			ThreadingUtil.QueueWorkItem(
				(Action)(() =>
				{
					if (handler != null)
						handler(this, EventArgs.Empty);
				}));
		}

		/// <summary>
		/// Debugs the report.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="args">The args.</param>
		private void DebugReport(String message, params Object[] args)
		{
			if (_debugReporter != null)
				_debugReporter.DebugReport(string.Format(
					"In Communicator - {0}",
					message),
				args);
		}

		/// <summary>
		/// Debugs the report.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="ex">The exception.</param>
		private void DebugReport(String message, Exception ex)
		{
			if (_debugReporter != null)
				_debugReporter.ExceptionReport(string.Format(
				   "In Communicator - {0}",
				   message),
				   ex);
		}

		/// <summary>
		/// Gets the next task.
		/// </summary>
		/// <param name="timeOut">The time out.</param>
		/// <returns></returns>
		private Action<TClient> GetNextTask(Int32 timeOut = 0)
		{
			using (_theLock.WaitToRead())
			{
				if (_tasks.Count > 0)
				{
					return _tasks.Peek();
				}
			}

			// Timeout 0 means poll once. The sleep is skipped while a waiter is blocking adds so
			// the wait can finish.
			if (timeOut == 0 || _blockAdd)
				return null;

			Thread.Sleep(timeOut);

			// Called with the default timeout, so this second check does not sleep again.
			return GetNextTask();
		}
		#endregion

	}
}
