/*
 * Finds instances of the described services in three ways (UDP announcements, UDP find requests
 * and a DirectDiscoveryService). Each sighting is filtered by host and URI path label and then
 * forwarded as a ServiceDiscovered or ServiceOffline event on a queued work item. Found endpoints
 * are kept in m_endpoints, keyed by absolute URI. A periodic ghost check opens a client to each
 * stored endpoint and drops endpoints that keep failing; it shares that map and the failure counts
 * with the discovery handlers under m_ghostingLock. Start tears down earlier listeners before
 * setting them up again, unless the announcement host is already opening or open. Stop undoes the
 * listeners and empties both maps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Discovery;
using System.ServiceModel.Description;
using System.Threading;
using Wintellect.Threading.ResourceLocks;

namespace BRANELOR.Cyrarex.Util
{
	public class ServiceDiscoverer : IDebugReporter
	{
		private IDebugReporter m_reporter = null;
		/// <summary>
		/// Descriptors keyed by ServiceTypeName. The keys decide which contracts are accepted, and
		/// which client the ghost check creates for an endpoint.
		/// </summary>
		private Dictionary<string, ServiceDescriptor> m_serviceDescriptors;
		private DirectDiscoveryService m_directDiscoveryService;
		private AnnouncementService m_announcementService;
		private ServiceHost m_announcementServiceHost;
		/// <summary>
		/// Consecutive faults of the announcement host. It is reset to 0 when the host opens, and
		/// once it reaches 10 the fault handler stops listening again.
		/// </summary>
		private int m_announcementErrorCount;
		/// <summary>
		/// Used in ValdiateEndpointAddress together with m_allowOtherVersions: m_localOnly demands
		/// the local host name, and unless m_allowOtherVersions is set a path segment must equal
		/// m_machineName.
		/// </summary>
		private bool m_localOnly;
		private bool m_allowOtherVersions;
		private ResourceLock m_ghostingLock;
		/// <summary>
		/// Endpoints seen so far, keyed by absolute URI ignoring case; read and changed inside
		/// m_ghostingLock.
		/// </summary>
		private Dictionary<string, EndpointDiscoveryMetadata> m_endpoints;
		/// <summary>
		/// Per-endpoint count of consecutive failed opens by the ghost check; a successful open
		/// removes the entry.
		/// </summary>
		private Dictionary<string, int> m_badEndpointLastSeen;
		/// <summary>
		/// Held by a ghost check while it runs, so a tick that finds it taken returns at once, and
		/// Stop can wait for a running check.
		/// </summary>
		private Mutex m_ghostingMutex;
		private SafeTimer m_ghostDetectionTimer;
		private string m_versionExperationString;
		/// <summary>
		/// Static, so once set the log name and its named mutex are shared by every instance.
		/// </summary>
		private static string m_debugReportBaseName;
		private static Mutex m_debugReportMutex;
		/// <summary>
		/// Set from versionOverride or the current master version label, and compared against URI
		/// path segments by VersionExpired.
		/// </summary>
		private string m_machineName;
		/// <summary>
		/// Backing delegates for the two events; they are changed through compare-exchange loops
		/// and copied into a local before invoking.
		/// </summary>
		private EventHandler<ServiceDiscoveryEventArgs> m_onServiceDiscovered;
		private EventHandler<ServiceDiscoveryEventArgs> m_onServiceOffline;

		/// <summary>
		/// Builds through the versionOverride overload with a null override, then stores the
		/// reporter.
		/// </summary>
		public ServiceDiscoverer(
			bool localOnly,
			bool allowOtherVersions,
			IDebugReporter reporter,
			params ServiceDescriptor[] serviceDescriptors
			)
			: this(null, localOnly, allowOtherVersions, serviceDescriptors)
		{
			m_reporter = reporter;
		}

		public ServiceDiscoverer(
			bool localOnly,
			bool allowOtherVersions,
			params ServiceDescriptor[] serviceDescriptors
			)
			: this(null, localOnly, allowOtherVersions, serviceDescriptors)
		{}

		public ServiceDiscoverer(
			string versionOverride, 
			bool localOnly,
			bool allowOtherVersions,
			params ServiceDescriptor[] serviceDescriptors
			)
		{
			// Reads the calling method's declaring type from the stack; any failure leaves the
			// string null.
			try	{ m_versionExperationString = String.Format("Cyrarex.{0}", new System.Diagnostics.StackFrame(1).GetMethod().DeclaringType.Name, DateTime.Now.Ticks); }
			catch { }
			// A null versionOverride falls back to WellKnownServiceInfo.CurrentMasterVersionLabel.
			m_machineName = versionOverride != null ? versionOverride : WellKnownServiceInfo.CurrentMasterVersionLabel;

			m_announcementErrorCount = 0;
			m_localOnly = localOnly;
			m_allowOtherVersions = allowOtherVersions;

			m_endpoints = new Dictionary<string, EndpointDiscoveryMetadata>(StringComparer.OrdinalIgnoreCase);
			m_badEndpointLastSeen = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
			// Each tick copies the map under the read lock, so the slow client opens run without
			// holding the lock; failure counts are then updated under the write lock.
			m_ghostDetectionTimer = new SafeTimer(
				(arg) =>
				{
					try
					{
						// WaitOne(0) does not block: if another thread's check holds the mutex,
						// this tick is skipped.
						if (!m_ghostingMutex.WaitOne(0)) return;
						try
						{
							Dictionary<string, EndpointDiscoveryMetadata> endpointsClone;
							using (m_ghostingLock.WaitToRead())
							{
								if (m_endpoints.Count == 0) return;
								endpointsClone = m_endpoints.ToDictionary(r => r.Key, r => r.Value);
							}
							foreach (var endpoint in endpointsClone)
							{
								// Only the first contract name picks the descriptor, and endpoints
								// with no matching descriptor are not checked.
								if (!m_serviceDescriptors.ContainsKey(endpoint.Value.ContractTypeNames[0].Name)) continue;
								var descriptor = m_serviceDescriptors[endpoint.Value.ContractTypeNames[0].Name];
								ICommunicationObject client = null;
								try
								{
									try
									{
										client = descriptor.CreateClient(endpoint.Value.Address);
										// A successful open clears any failure count, so failures
										// must be consecutive to remove an endpoint.
										client.Open();
										using (m_ghostingLock.WaitToWrite())
											if (m_badEndpointLastSeen.Remove(endpoint.Key))
												DebugReport("Ghost Detection: Endpoint did not fail {0}!!!", endpoint.Key);
									}
									catch
									{
										using (m_ghostingLock.WaitToWrite())
										{
											if (m_badEndpointLastSeen.ContainsKey(endpoint.Key))
											{
												// Trace: the first failure sets 1, the next two
												// raise it to 2 and 3, and the fourth failure in a
												// row sees 3, removes the endpoint from both maps
												// and raises ServiceOffline.
												if (m_badEndpointLastSeen[endpoint.Key] == 3)
												{
													DebugReport("Ghost Detection: Endpoint seen as ghost {0}!!!", endpoint.Key);
													m_endpoints.Remove(endpoint.Key);
													m_badEndpointLastSeen.Remove(endpoint.Key);
													OnGhostedService(ServiceDiscoveryTypes.GhostDetection, endpoint.Value);
												}
												else
													m_badEndpointLastSeen[endpoint.Key]++;
											}
											else
											{
												DebugReport("Ghost Detection: Strange place I never thought I should see you {0}!!!", endpoint.Key);
												m_badEndpointLastSeen[endpoint.Key] = 1;
											}
										}
									}
								}
								finally
								{
									// The client is closed whether or not Open succeeded, and a
									// Close that throws falls back to Abort.
									if (client != null && client.State != CommunicationState.Closed)
									{
										try { client.Close(); }
										catch { client.Abort(); }
									}
								}
							}
						}
						catch (Exception ex) { ExceptionReport("Ghost Detection: Check went bad", ex); }
						finally
						{
							try { m_ghostingMutex.ReleaseMutex(); }
							catch { }
						}
					}
					catch { }
				}, null, 3 * 60 * 1000); // NOTE: How often we check if our discoveries are still online
			// Ticking begins at construction, before Start; Start stops it and restarts it only
			// when FeatGhosting allows.
			m_ghostDetectionTimer.Start(false);

			m_ghostingMutex = new Mutex();
			m_ghostingLock = new ReaderWriterResourceLock();
			// ToDictionary throws on two descriptors with the same ServiceTypeName, so each name
			// may appear only once.
			m_serviceDescriptors = serviceDescriptors.ToDictionary(r => r.ServiceTypeName);

			m_directDiscoveryService = new DirectDiscoveryService(
				this,
				m_machineName,
				serviceDescriptors
				);
		}

		#region Feature Toggles
		/// <summary>
		/// True while the announcement host is opening or open, which makes Start return early on
		/// repeated calls.
		/// </summary>
		private bool FeatCheckIfWeAreAlreadyListening()
		{
			return m_announcementServiceHost != null && (
				m_announcementServiceHost.State == CommunicationState.Opened ||
				m_announcementServiceHost.State == CommunicationState.Opening);
		}

		/// <summary>
		/// Announcement listening, descriptive find and ghost checks are each switched off when
		/// IsEnabledWCFDetectionBlock is set; direct discovery is not.
		/// </summary>
		private bool FeatListenForAnnouncements()
		{
			return !CyrarexGlobalConfig.Default.IsEnabledWCFDetectionBlock;
		}

		private bool FeatFindDescriptiveClients()
		{
			return !CyrarexGlobalConfig.Default.IsEnabledWCFDetectionBlock;
		}

		private bool FeatUseDirectDiscovery()
		{
			return true;
		}

		private bool FeatGhosting()
		{
			return !CyrarexGlobalConfig.Default.IsEnabledWCFDetectionBlock;
		}
		#endregion

		#region Events
		public event EventHandler<ServiceDiscoveryEventArgs> ServiceDiscovered
		{
			// Lock-free subscribe: Combine onto a snapshot, then publish it with CompareExchange.
			// If another thread changed the field in between, retry with the value CompareExchange
			// returned.
			add
			{
				EventHandler<ServiceDiscoveryEventArgs> prev = m_onServiceDiscovered;
				EventHandler<ServiceDiscoveryEventArgs> curr;
				do
				{
					curr = prev;
					EventHandler<ServiceDiscoveryEventArgs> val = (EventHandler<ServiceDiscoveryEventArgs>)Delegate.Combine(curr, value);
					prev = System.Threading.Interlocked.CompareExchange<EventHandler<ServiceDiscoveryEventArgs>>(ref m_onServiceDiscovered, val, curr);
				} while (prev != curr);
			}
			// Same retry loop, using Delegate.Remove.
			remove
			{
				EventHandler<ServiceDiscoveryEventArgs> prev = m_onServiceDiscovered;
				EventHandler<ServiceDiscoveryEventArgs> curr;
				do
				{
					curr = prev;
					EventHandler<ServiceDiscoveryEventArgs> val = (EventHandler<ServiceDiscoveryEventArgs>)Delegate.Remove(curr, value);
					prev = System.Threading.Interlocked.CompareExchange<EventHandler<ServiceDiscoveryEventArgs>>(ref m_onServiceDiscovered, val, curr);
				} while (prev != curr);
			}
		}

		public event EventHandler<ServiceDiscoveryEventArgs> ServiceOffline
		{
			// Same compare-exchange pattern as ServiceDiscovered, applied to the offline delegate.
			add
			{
				EventHandler<ServiceDiscoveryEventArgs> prev = m_onServiceOffline;
				EventHandler<ServiceDiscoveryEventArgs> curr;
				do
				{
					curr = prev;
					EventHandler<ServiceDiscoveryEventArgs> val = (EventHandler<ServiceDiscoveryEventArgs>)Delegate.Combine(curr, value);
					prev = System.Threading.Interlocked.CompareExchange<EventHandler<ServiceDiscoveryEventArgs>>(ref m_onServiceOffline, val, curr);
				} while (prev != curr);
			}
			remove
			{
				EventHandler<ServiceDiscoveryEventArgs> prev = m_onServiceOffline;
				EventHandler<ServiceDiscoveryEventArgs> curr;
				do
				{
					curr = prev;
					EventHandler<ServiceDiscoveryEventArgs> val = (EventHandler<ServiceDiscoveryEventArgs>)Delegate.Remove(curr, value);
					prev = System.Threading.Interlocked.CompareExchange<EventHandler<ServiceDiscoveryEventArgs>>(ref m_onServiceOffline, val, curr);
				} while (prev != curr);
			}
		}
		#endregion

		#region Discovery Event Handlers
		/// <summary>
		/// Direct discovery results take the same validate-and-record path as announcements and
		/// searches.
		/// </summary>
		private void OnDirectDiscoveryOnline(object sender, ServiceDiscoveryEventArgs e) { OnServiceFound(ServiceDiscoveryTypes.Direct, e.EndpointMetadata); }

		private void OnDirectDiscoveryOffline(object sender, ServiceDiscoveryEventArgs e) { OnServiceLost(ServiceDiscoveryTypes.Direct, e.EndpointMetadata); }

		private void OnAnnouncementServiceOpened(object sender, EventArgs args)
		{
			DebugReport("Announcement service open");
			m_announcementErrorCount = 0;
		}

		/// <summary>
		/// Each fault aborts the host and listens again. Counts 1 to 9 retry, while a tenth
		/// consecutive fault with no Opened in between leaves listening stopped.
		/// </summary>
		private void OnAnnouncementServiceError(object sender, EventArgs args)
		{
			m_announcementErrorCount++;
			DebugReport("Announcement service error count = {0}", m_announcementErrorCount);

			AbortlistenForAnnoucements();
			if (m_announcementErrorCount < 10)
				ListenForAnnoucements();
		}

		/// <summary>
		/// Cleanup detaches handlers but keeps m_announcementServiceHost set, so
		/// ListenForAnnoucements returns early until the teardown in Start clears it.
		/// </summary>
		private void OnAnnouncementServiceClose(object sender, EventArgs args)
		{
			DebugReport("Announcement service closed");
			CleanupAnnouncementService();
		}

		private void OnFindProgressChanged(object sender, FindProgressChangedEventArgs args)
		{
			OnServiceFound(ServiceDiscoveryTypes.Search, args.EndpointDiscoveryMetadata);
		}

		/// <summary>
		/// Each search has its own DiscoveryClient; when the search ends, its handlers are detached
		/// and it is closed, and failures are only reported.
		/// </summary>
		private void OnFindCompleted(object sender, FindCompletedEventArgs args)
		{
			var c = sender as DiscoveryClient;
			if (c != null)
			{
				try
				{
					c.FindProgressChanged -= OnFindProgressChanged;
					c.FindCompleted -= OnFindCompleted;
					c.Close();
				}
				catch (Exception ex) { ExceptionReport("Find Completed Event", ex); }
			}
		}

		private void OnAnnounced(object sender, AnnouncementEventArgs args)
		{
			OnServiceFound(ServiceDiscoveryTypes.Annoucement, args.EndpointDiscoveryMetadata);
		}

		private void OnOffline(object sender, AnnouncementEventArgs args)
		{
			OnServiceLost(ServiceDiscoveryTypes.Annoucement, args.EndpointDiscoveryMetadata);
		}
		#endregion

		#region Intialization
		/// <summary>
		/// Returns before the work item runs. The teardown steps let ListenForAnnoucements pass its
		/// null check, and they keep direct discovery handlers from being attached twice.
		/// </summary>
		public void Start()
		{
			// Kick off our own thread to try to avoid holding up our parent
			ThreadingUtil.QueueWorkItem(() =>
			{
				if (FeatCheckIfWeAreAlreadyListening()) return;
				CloselistenForAnnoucements();
				AbortGhostDetectionTimer();
				StopDirectDiscovery();
				ListenForAnnoucements();
				PerformDirectDiscovery();
				PerformDescriptiveDiscovery();
				BeginGhostDetectionTimer();
			});
		}

		/// <summary>
		/// Stops the timer, listeners and direct discovery, and waits up to 500 ms for a running
		/// ghost check. It then empties both endpoint maps, so a later Start begins with no known
		/// endpoints or failure counts.
		/// </summary>
		public void Stop()
		{
			try { m_ghostDetectionTimer.Stop(); }
			catch (Exception ex) { ExceptionReport("Bad Ghost Detection Timer Stop", ex); }

			CloselistenForAnnoucements();
			StopDirectDiscovery();

			bool ghostingHeld = false;
			try
			{
				ghostingHeld = m_ghostingMutex.WaitOne(500);
				if (!ghostingHeld)
				{
					DebugReport("Ghost Detection Mutex had to be forcefully relased");
					m_ghostingMutex.ReleaseMutex();
				}
			}
			catch { }

			try
			{
				using (m_ghostingLock.WaitToWrite())
				{
					m_endpoints.Clear();
					m_badEndpointLastSeen.Clear();
				}
			}
			catch (Exception ex) { ExceptionReport("Bad Ghost Detection Lock", ex); }

			// The mutex is released only if this call acquired it.
			if (ghostingHeld)
			{
				try { m_ghostingMutex.ReleaseMutex(); }
				catch { }
			}
		}

		public static void RegisterService(string service, string version, string address, IDebugReporter reporter = null)
		{
			RegisterService(service, version, address, null, reporter);
		}

		/// <summary>
		/// Makes up to three attempts, passing the attempt index 0, 1, 2 to the client, and stops
		/// after the first success. Busy-server and endpoint-not-found errors retry silently, and
		/// other errors are reported when a reporter is given and also retry. After three failures
		/// it returns without throwing.
		/// </summary>
		public static void RegisterService(string service, string version, string address, string scope, IDebugReporter reporter = null)
		{
			for (int rCount = 0; rCount < 3; rCount++)
				try
				{
					var d = new DiscoveryManagementServiceClient(version, service, rCount);
					if (scope == null) d.RegisterService(address);
					else d.RegisterService(address, scope);
					d.Close();
					break;
				}
				catch (ServerTooBusyException)
				{
				}
				catch (EndpointNotFoundException)
				{
				}
				catch (Exception ex) { if (reporter != null) reporter.ExceptionReport(String.Format("Unable to register Service Type {0} / Version {1} to Address {2} & Wait Time {3}", service, version, address, rCount), ex); }
		}

		public static void UnregisterService(string service, string version, string address, IDebugReporter reporter = null)
		{
			UnregisterService(service, version, address, null, reporter);
		}

		/// <summary>
		/// Same three-attempt loop as RegisterService, calling UnregisterService.
		/// </summary>
		public static void UnregisterService(string service, string version, string address, string scope, IDebugReporter reporter = null)
		{
			for (int rCount = 0; rCount < 3; rCount++)
				try
				{
					var d = new DiscoveryManagementServiceClient(version, service, rCount);
					if (scope == null) d.UnregisterService(address);
					else d.UnregisterService(address, scope);
					d.Close();
					break;
				}
				catch (ServerTooBusyException)
				{
				}
				catch (EndpointNotFoundException)
				{
				}
				catch (Exception ex) { if (reporter != null) reporter.ExceptionReport(String.Format("Unable to unregister Service Type {0} / Version {1} to Address {2} & Wait Time {3}", service, version, address, rCount), ex); }
		}
		#endregion

		#region Annoucement Discovery
		/// <summary>
		/// Does nothing if the feature is off, or if an earlier service or host is still
		/// referenced; those must be cleared first.
		/// </summary>
		private void ListenForAnnoucements()
		{
			if (!FeatListenForAnnouncements()) return;
			if (m_announcementService != null || m_announcementServiceHost != null) return;

			DebugReport("Get the data!");
			try
			{
				m_announcementService = new AnnouncementService();
				m_announcementService.OnlineAnnouncementReceived += OnAnnounced;
				m_announcementService.OfflineAnnouncementReceived += OnOffline;
				m_announcementServiceHost = new ServiceHost(m_announcementService);
				m_announcementServiceHost.AddServiceEndpoint(new UdpAnnouncementEndpoint());

				// Handlers are attached before Open, so the Opened event from this call reaches
				// OnAnnouncementServiceOpened and resets the error count.
				m_announcementServiceHost.Opened += OnAnnouncementServiceOpened;
				m_announcementServiceHost.Faulted += OnAnnouncementServiceError;
				m_announcementServiceHost.Closed += OnAnnouncementServiceClose;

				m_announcementServiceHost.Open();
			}
			catch (Exception ex) { ExceptionReport("Announcement Service Throw Exception", ex); }
		}

		/// <summary>
		/// Handlers are detached first, so closing the host does not call back into
		/// OnAnnouncementServiceClose. A host that is Closed or Faulted is not closed, and a failed
		/// Close falls back to abort.
		/// </summary>
		private void CloselistenForAnnoucements()
		{
			CleanupAnnouncementService();

			if (m_announcementServiceHost != null)
			{
				DebugReport("Arming up the loaders!");

				try
				{
					if (m_announcementServiceHost.State != CommunicationState.Closed && m_announcementServiceHost.State != CommunicationState.Faulted)
						m_announcementServiceHost.Close();
				}
				catch (Exception ex) { ExceptionReport("Smooth close of Announcement ServiceHost has failed", ex); AbortlistenForAnnoucements(); }
				finally { m_announcementServiceHost = null; }
			}
		}

		/// <summary>
		/// Used by the fault handler: it detaches handlers, aborts unless the host is already
		/// closed, and drops the host reference even if Abort throws.
		/// </summary>
		private void AbortlistenForAnnoucements()
		{
			CleanupAnnouncementService();

			if (m_announcementServiceHost != null)
			{
				DebugReport("Arming up the loaders!");

				try
				{
					if (m_announcementServiceHost.State != CommunicationState.Closed)
						m_announcementServiceHost.Abort();
				}
				catch { }
				finally { m_announcementServiceHost = null; }
			}
		}

		/// <summary>
		/// Nulls m_announcementService but not the host; callers that need the host gone use the
		/// close or abort path.
		/// </summary>
		private void CleanupAnnouncementService()
		{
			if (m_announcementServiceHost != null)
			{
				m_announcementServiceHost.Opened -= OnAnnouncementServiceOpened;
				m_announcementServiceHost.Faulted -= OnAnnouncementServiceError;
				m_announcementServiceHost.Closed -= OnAnnouncementServiceClose;
			}
			if (m_announcementService != null)
			{
				m_announcementService.OnlineAnnouncementReceived -= OnAnnounced;
				m_announcementService.OfflineAnnouncementReceived -= OnOffline;
				m_announcementService = null;
			}
		}
		#endregion

		#region Descriptive Discovery
		/// <summary>
		/// Starts one asynchronous UDP find per descriptor, each lasting 60 seconds, with results
		/// arriving through OnFindProgressChanged. A client whose creation failed is skipped.
		/// </summary>
		private void PerformDescriptiveDiscovery()
		{
			if (!FeatFindDescriptiveClients()) return;
			foreach (var sd in m_serviceDescriptors.Values)
			{
				DiscoveryClient client = CreateDescriptiveDiscoveryClient();
				if (client != null)
				{
					try
					{
						var criteria = new FindCriteria(sd.ServiceType);
						criteria.Duration = TimeSpan.FromSeconds(60.0);
						client.FindAsync(criteria);
					}
					catch (Exception ex) { ExceptionReport(String.Format("Descriptive Discovery of Service '{0}'", sd.ServiceTypeName), ex); }
				}
			}
		}

		private DiscoveryClient CreateDescriptiveDiscoveryClient()
		{
			DiscoveryClient client = null;
			try
			{
				client = new DiscoveryClient(new UdpDiscoveryEndpoint());
				client.FindProgressChanged += OnFindProgressChanged;
				client.FindCompleted += OnFindCompleted;
			}
			catch (Exception ex) { ExceptionReport("Bad Create Client", ex); }
			return client;
		}

		#endregion

		#region Direct Service Discovery
		/// <summary>
		/// Handlers are added on every call, so StopDirectDiscovery has to run first, as it does in
		/// Start, to avoid duplicate events.
		/// </summary>
		private void PerformDirectDiscovery()
		{
			if (!FeatUseDirectDiscovery()) return;
			m_directDiscoveryService.ServiceOnline += OnDirectDiscoveryOnline;
			m_directDiscoveryService.ServiceOffline += OnDirectDiscoveryOffline;

			m_directDiscoveryService.Start();
		}

		private void StopDirectDiscovery()
		{
			m_directDiscoveryService.Stop();
			m_directDiscoveryService.ServiceOnline -= OnDirectDiscoveryOnline;
			m_directDiscoveryService.ServiceOffline -= OnDirectDiscoveryOffline;
		}

		private void BeginGhostDetectionTimer()
		{
			if (!FeatGhosting()) return;
			// Start the timer to fire every x seconds
			m_ghostDetectionTimer.Start(false);
		}

		private void AbortGhostDetectionTimer()
		{
			m_ghostDetectionTimer.Stop();
		}
		#endregion

		#region Validation
		/// <summary>
		/// Example: with m_localOnly true and m_allowOtherVersions false, a URI passes when its
		/// host equals the local host name ignoring case and a segment such as "L1/" matches an
		/// m_machineName of "L1". A remote host fails when m_localOnly is set, and any label passes
		/// when m_allowOtherVersions is set.
		/// </summary>
		private bool ValdiateEndpointAddress(EndpointDiscoveryMetadata meta)
		{
			var byMachine = StringComparer.OrdinalIgnoreCase.Equals(SystemInfo.GetLocalHostName(), meta.Address.Uri.DnsSafeHost); 
			// Segments keep their trailing slash, for example "/", "Svc/", "L1/" for /Svc/L1/, and
			// VersionExpired trims it before comparing.
			var byConfigVersion = meta.Address.Uri.Segments.FirstOrDefault(a => VersionExpired(a)) != null;
			return (!m_localOnly | byMachine) && (m_allowOtherVersions | byConfigVersion);
		}

		/// <summary>
		/// True when at least one of the endpoint's contract names is a descriptor key.
		/// </summary>
		private bool ValdiateEndpointContract(EndpointDiscoveryMetadata meta)
		{
			return m_serviceDescriptors.Keys.Intersect(meta.ContractTypeNames.Select(b => b.Name)).FirstOrDefault() != null;
		}
		#endregion

		#region Event Firing
		/// <summary>
		/// Invalid sightings are dropped silently. A valid one is stored only if its URI is new,
		/// but ServiceDiscovered is raised on every valid sighting, including repeats that come
		/// through different ways.
		/// </summary>
		void OnServiceFound(ServiceDiscoveryTypes discoveredVia, EndpointDiscoveryMetadata meta)
		{
			if (!ValdiateEndpointAddress(meta) || !ValdiateEndpointContract(meta)) return;
			var firstName = meta.ContractTypeNames.FirstOrDefault();
			DebugReport(
				"Found Service Type Name = {0}; Scooter Fired = {1}; Mapping By = {2}; URI = {3}",
				(null == firstName)
					? "UNKNOWN"
					: firstName.Name,
				((m_onServiceDiscovered != null)
					? "YES"
					: "NO"),
				discoveredVia,
				meta.Address.Uri.AbsoluteUri
				);

			using (m_ghostingLock.WaitToWrite())
				if (!m_endpoints.ContainsKey(meta.Address.Uri.AbsoluteUri))
					m_endpoints[meta.Address.Uri.AbsoluteUri] = meta;

			RaiseServiceDiscovered(discoveredVia, meta);
		}

		/// <summary>
		/// Removes the endpoint by URI and raises ServiceOffline, even if it was never recorded.
		/// </summary>
		void OnServiceLost(ServiceDiscoveryTypes discoveredVia, EndpointDiscoveryMetadata meta)
		{
			if (!ValdiateEndpointAddress(meta) || !ValdiateEndpointContract(meta)) return;
			var firstName = meta.ContractTypeNames.FirstOrDefault();
			var endPointAddress = meta.Address;
			DebugReport(
				"Lost Service Type {0}; Scooter Fired = {1}; Mapping By = {2}; URI = {3}",
				(null == firstName)
					? "UNKNOWN"
					: firstName.Name,
				((m_onServiceOffline != null)
					? "YES"
					: "NO"),
				discoveredVia,
				endPointAddress.Uri.AbsoluteUri
				);

			using (m_ghostingLock.WaitToWrite())
				m_endpoints.Remove(meta.Address.Uri.AbsoluteUri);

			OnGhostedService(discoveredVia, meta);
		}

		/// <summary>
		/// Raises ServiceOffline on a queued work item with a null sender; handler exceptions are
		/// reported, not passed to the caller.
		/// </summary>
		private void OnGhostedService(ServiceDiscoveryTypes discoveredVia, EndpointDiscoveryMetadata meta)
		{
			ThreadingUtil.QueueWorkItem(() =>
				{
					try 
					{ 
						var ha = m_onServiceOffline;
						if (ha != null)
							ha(null, new ServiceDiscoveryEventArgs(meta, discoveredVia));
					}
					catch (Exception ex) { ExceptionReport("Raising Event of Lost Service", ex); }
				});
		}

		/// <summary>
		/// Copies the delegate into a local, so a concurrent unsubscribe cannot null it between the
		/// check and the call.
		/// </summary>
		void RaiseServiceDiscovered(ServiceDiscoveryTypes discoveredVia, EndpointDiscoveryMetadata meta)
		{
			ThreadingUtil.QueueWorkItem(() =>
				{
					var callback = m_onServiceDiscovered;
					if (callback != null)
					{
						try
						{
							callback(
								null,
								new ServiceDiscoveryEventArgs(
									meta,
									discoveredVia
									)
								);
						}
						catch (Exception ex) { ExceptionReport("Exception Calling Service Discovered Event", ex); }
					}
				});
		}
		#endregion

		#region Helpers
		/// <summary>
		/// Static state, set up when debug reporting is enabled and either value is missing; errors
		/// are swallowed, so logging setup never throws to callers.
		/// </summary>
		private void EnsureLogParametersAreInitialized()
		{
			try
			{
				if (!DebugReporting.IsEnabled
					|| ((m_debugReportMutex != null) && (m_debugReportBaseName != null))) return;
				m_debugReportBaseName = DebugReporting.GenerateLogName("ServiceDiscoverer", null);
				m_debugReportMutex = MutexHelper.SafeCreateMutex(false, m_debugReportBaseName, false);
				DebugReporting.PrepareLogFile(m_debugReportMutex, m_debugReportBaseName);
			}
			catch {}
		}

		public void DebugReport(string message, params object[] values)
		{
			EnsureLogParametersAreInitialized();
			DebugReporting.AppendToReport(m_debugReportMutex, m_debugReportBaseName, message, values);
		}

		public void ExceptionReport(string message, Exception exception)
		{
			EnsureLogParametersAreInitialized();
			DebugReporting.AppendExceptionToReport(m_debugReportMutex, m_debugReportBaseName, message, exception, true);
		}

		/// <summary>
		/// Trims slash characters from both ends, then makes a case-sensitive ordinal comparison
		/// with m_machineName; for example "L1/" and "/L1" both match "L1".
		/// </summary>
		private bool VersionExpired(string endPointName)
		{
			return endPointName.Trim(new char[] {System.IO.Path.AltDirectorySeparatorChar, System.IO.Path.DirectorySeparatorChar}) == m_machineName;
		}
		#endregion
	}
}
