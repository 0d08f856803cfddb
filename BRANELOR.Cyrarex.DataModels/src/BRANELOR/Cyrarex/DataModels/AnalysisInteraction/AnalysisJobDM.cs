using System;
using System.Collections.Generic;
using System.Linq;
using BRANELOR.Cyrarex.DataModels.FileModels;
using BRANELOR.Cyrarex.Util;
using BRANELOR.Cyrarex.Util.Resources;
using Wintellect.Threading.ResourceLocks;

namespace BRANELOR.Cyrarex.DataModels.AnalysisInteraction
{
    /// <summary>
    /// The analysis job data model.
    /// </summary>
    /// <remarks>
    /// This represents a single job within the full batch process list.
    /// </remarks>
    public class AnalysisJobDM : DataModelBase
    {
        #region Private Variables

        /// <summary>
        /// The dictionary of elements that represent each file within this job.
        /// </summary>
        /// <remarks>
        /// This is keyed to the file name the element is representing.
        /// </remarks>
        private Dictionary<string, AnalysisElementDM> elements;

        /// <see cref="Elements"/>
        private ObservableList<AnalysisElementDM> elementList;

        /// <summary>
        /// The lock to ensure the elements are only accessed once at a time.
        /// </summary>
        private ResourceLock elementLock;

        /// <summary>
        /// The properties lock to enforce access for properties that are not <see cref="DataModelBase"/> specific.
        /// </summary>
        private ResourceLock propertiesLock;

        /// <see cref="JobState"/>
        private JobStates jobState;

        /// <see cref="JobStatus"/>
        private string jobStatus;

        /// <summary>
        /// The cached version of the job's priority.
        /// </summary>
        private Priorities jobPriority;

        /// <see cref="Name"/>
        private string name;

        /// <see cref="JobID"/>
        private Guid jobID;

        /// <see cref="ProjectFile"/>
        private string projectFile;

        /// <see cref="OwnerDomain"/>
        private string ownerDomain;

        /// <see cref="OwnerName"/>
        private string ownerName;

        /// <see cref="JobType"/>
        private JobTypes jobType;

        /// <see cref="Root"/>
        private string root;

        /// <summary>
        /// Backer for <see cref="IsExternal"/>.
        /// </summary>
        private bool isExternal;

        /// <summary>
        /// Describes the analysis mode to the job is running under.
        /// </summary>
        /// <remarks>
        /// Backed by <see cref="AnalysisMode"/>, but this is not part of the thread-safe <see cref="propertiesLock"/>.
        /// </remarks>
        private AnalysisModes analysisMode;

        /// <summary>
        /// The property name of <see cref="IsExternal"/>.
        /// </summary>
        public const string PropIsExternal = nameof(IsExternal);

        /// <summary>
        /// Defines the number of remaining members of this job that have not been allocated time yet.
        /// </summary>
        private int queuedCounter;

        /// <summary>
        /// The property name of <see cref="QueuedCounter"/>.
        /// </summary>
        public const string PropQueuedCounter = nameof(QueuedCounter);

        /// <summary>
        /// Defines the number of remaining members of this job that have time allocation, but have not been
        /// completed yet.
        /// </summary>
        private int queueProgress;

        /// <summary>
        /// The property name of <see cref="QueueProgress"/>.
        /// </summary>
        public const string PropQueueProgress = nameof(QueueProgress);

        #endregion

        #region Construction and Destruction

        /// <summary>
        /// Constructs a new <see cref="AnalysisJobDM"/>.
        /// </summary>
        /// <param name="jobID">Defines the ID of the object.</param>
        /// <param name="name">Defines the name of the job.</param>
        /// <param name="projectFile">Defines the project file that was used.</param>
        /// <param name="jobType">Defines the job type that this job represents.</param>
        /// <param name="jobRoot">Defines the folder that has associated with this job; <see langword="null"/> if none was used.</param>
        /// <exception cref="ArgumentException">
        /// <paramref name="projectFile"/> is <see langword="null"/>.
        /// </exception>
        public AnalysisJobDM(Guid jobID, string name, string projectFile, JobTypes jobType, string jobRoot)
        {
            // The null check must come first, because RefreshIsExternal at the end calls Equals on
            // the project file and would otherwise throw a NullReferenceException.
            if (projectFile == null)
            {
                throw new ArgumentException(Errors.ERR_ANALYSIS_INTERACT_NULL_PROJECT);
            }

            this.SetProjectFile(projectFile);
            // Both locks are created before anything that might take them, since SetJobState and
            // the element methods use them unconditionally.
            this.elementLock = new ReaderWriterResourceLock();
            this.propertiesLock = new ReaderWriterResourceLock();
            this.jobState = JobStates.None;

            this.JobID = jobID;
            this.Name = name;
            this.SetPriority(Priorities.Normal);
            this.JobType = jobType;
            this.Root = jobRoot;
            // Names are compared case-insensitively, so "A.dat" and "a.dat" are the same element,
            // and the first spelling added is the one kept.
            this.elements = new Dictionary<string, AnalysisElementDM>(StringComparer.OrdinalIgnoreCase);
            this.elementList = new ObservableList<AnalysisElementDM>();

            // This must run last, because it reads ProjectFile and raises a property change
            // through the dispatcher. Since isExternal starts false, a change is only raised when
            // the job turns out to be external.
            this.RefreshIsExternal();
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the list of elements within this job.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<AnalysisElementDM> Elements => this.elementList;

        /// <summary>
        /// Gets the list of element names within the job.
        /// </summary>
        public List<string> ElementsByName
        {
            get
            {
                using (this.elementLock.WaitToRead())
                {
                    // The keys are copied while the lock is held, so callers may enumerate the
                    // result while other threads add or remove elements.
                    return new List<string>(this.elements.Keys);
                }
            }
        }

        /// <summary>
        /// Gets or sets the default name of the top element.
        /// </summary>
        public string Name
        {
            get => this.name;

            set => this.name = value;
        }

        /// <summary>
        /// Gets the ID for this job.
        /// </summary>
        public Guid JobID
        {
            get => this.jobID;

            set => this.jobID = value;
        }

        /// <summary>
        /// Gets the name of the project file that was used to generate this job.
        /// </summary>
        public string ProjectFile => this.projectFile;

        private void SetProjectFile(string value)
        {
            this.projectFile = value;
        }

        /// <summary>
        /// Gets the domain of the account that owns this job.
        /// </summary>
        public string OwnerDomain => this.ownerDomain;

        private void SetOwnerDomain(string value)
        {
            this.ownerDomain = value;
        }

        /// <summary>
        /// Gets the name of the account that owns this job.
        /// </summary>
        public string OwnerName => this.ownerName;

        private void SetOwnerName(string value)
        {
            this.ownerName = value;
        }

        /// <summary>
        /// Gets or sets the type of job this object represents.
        /// </summary>
        public JobTypes JobType
        {
            get => this.jobType;
            set => this.jobType = value;
        }

        /// <summary>
        /// Gets or sets the root folder for this job if the job is a folder analysis.
        /// </summary>
        public string Root
        {
            get => this.root;
            set => this.root = value;
        }

        /// <summary>
        /// Gets whether this job is determined to be external to the local manager.
        /// </summary>
        public bool IsExternal => this.isExternal;

        private void SetIsExternal(bool value)
        {
            if (this.isExternal != value)
            {
                this.isExternal = value;
                // The notification is posted to the dispatcher instead of being raised inline, so
                // listeners bound to the UI receive it on the dispatcher's thread, after this call
                // has returned.
                ThreadingUtil.DelayRun<string>(
                    this.Dispatcher,
                    this.SendPropertyChanged,
                    PropIsExternal);
            }
        }

        /// <summary>
        /// Gets the priority that is to be set within the jobs 'root' element for a 
        /// multi-element job.
        /// </summary>
        public Priorities Priority => this.jobPriority;

        internal void SetPriority(Priorities priority)
        {
            this.jobPriority = priority;
            // Unlike SetJobState, this takes no lock and skips no equal values, so every call
            // raises PriorityChanged.
            this.PriorityChanged?.Invoke(this, new Util.ValueChangedEventArgs<Priorities>(this.jobPriority));
        }

        /// <summary>
        /// Gets the state the overall job is in.
        /// </summary>
        public JobStates JobState => this.jobState;

        /// <summary>
        /// Sets the state of the job.
        /// </summary>
        /// <param name="state">
        /// The new state of the job.
        /// </param>
        internal void SetJobState(JobStates state)
        {
            // The write lock covers only the compare and the store. The event is raised after the
            // lock is released, so handlers that read CanStart or the other Can properties do not
            // block on it.
            using (this.propertiesLock.WaitToWrite())
            {
                if (this.jobState == state)
                {
                    return;
                }

                this.jobState = state;
            }

            // The field is read again outside the lock, so if another thread changes the state in
            // between, the event argument may show the newer state.
            this.JobStateChanged?.Invoke(this, new ValueChangedEventArgs<JobStates>(this.jobState));
        }

        /// <summary>
	/// Gets the status message for the job.
	/// </summary>
	public string JobStatus => this.jobStatus;

        /// <summary>
        /// Updates the job's status message.
        /// </summary>
        /// <param name="message">
        /// The new status.
        /// </param>
        internal void SetJobStatus(string message)
        {
            using (this.propertiesLock.WaitToWrite())
            {
                // An equal message, including null against null, raises no event.
                if (this.jobStatus == message)
                {
                    return;
                }

                this.jobStatus = message;
            }

            this.JobStatusChanged?.Invoke(this, new ValueChangedEventArgs<string>(this.jobStatus));
        }

        /// <summary>
        /// Gets or sets the mode that the file should be walked under.
        /// </summary>
        public AnalysisModes AnalysisMode
        {
            get => this.analysisMode;
            set => this.analysisMode = value;
        }

        /// <summary>
        /// Gets the list of file paths to be used for analysis from this job.
        /// </summary>
        public IEnumerable<string> AllFiles
        {
            get
            {
                using (this.elementLock.WaitToRead())
                {
                    // Each monitor is looked up through AnalysisManager while the read lock is
                    // held. The result is copied into a list so that the lock is released before
                    // the caller enumerates it.
                    return this.elementList
                        .Select(e => e.Monitor.FileName)
                        .ToList();
                }
            }
        }

        /// <summary>
        /// Gets whether this job can be started.
        /// </summary>
        public bool CanStart
        {
            get
            {
                using (this.propertiesLock.WaitToRead())
                {
                    // External jobs can never be started from here, whatever state they are in.
                    // The default(JobStates) test only adds something if the default value differs
                    // from None.
                    return !this.isExternal &&
                        (JobStates.Finished == this.jobState ||
                        default(JobStates) == this.jobState ||
                        JobStates.Stopped == this.jobState ||
                        JobStates.None == this.jobState);
                }
            }
        }

        /// <summary>
        /// Gets whether this job can be resumed.
        /// </summary>
        public bool CanResume
        {
            get
            {
                using (this.propertiesLock.WaitToRead())
                {
                    // Unlike CanStart, this check ignores isExternal, so an external job in a
                    // paused state reports that it can be resumed.
                    return JobStates.Paused == this.jobState ||
                        JobStates.Pausing == this.jobState;
                }
            }
        }

        /// <summary>
        /// Gets whether this job can be paused.
        /// </summary>
        public bool CanPause
        {
            get
            {
                using (this.propertiesLock.WaitToRead())
                {
                    return JobStates.Active == this.jobState;
                }
            }
        }

        /// <summary>
        /// Gets whether this job can be stopped.
        /// </summary>
        public bool CanStop
        {
            get
            {
                using (this.propertiesLock.WaitToRead())
                {
                    return JobStates.Active == this.jobState ||
                        JobStates.Paused == this.jobState || JobStates.Pausing == this.jobState;
                }
            }
        }

        /// <summary>
        /// Gets whether this job can be deleted.
        /// </summary>
        public bool CanDelete
        {
            get
            {
                using (this.propertiesLock.WaitToRead())
                {
                    // This is exactly the complement of CanStop, so a job can always either be
                    // stopped or deleted, never both.
                    return JobStates.Active != this.jobState &&
                        JobStates.Paused != this.jobState && JobStates.Pausing != this.jobState;
                }
            }
        }
        #endregion

        /// <summary>
        /// Gets or sets the number of remaining jobs to analyze.
        /// </summary>
        public int QueuedCounter
        {
            // The getter reads without the lock, which is safe because an int read is atomic, but
            // the value may be stale.
            get => this.queuedCounter;
            set
            {
                using (this.propertiesLock.WaitToWrite())
                {
                    if (this.queuedCounter == value)
                    {
                        return;
                    }

                    this.queuedCounter = value;
                }

                // The property change is raised after the lock has been released, and on the
                // calling thread; UpdateQueueStatus is what routes it through the dispatcher.
                this.SendPropertyChanged(PropQueuedCounter);
            }
        }

        /// <summary>
        /// Gets or sets the number of remaining jobs to analysis that have been allocated and not finished.
        /// </summary>
        public int QueueProgress
        {
            get => this.queueProgress;
            set
            {
                using (this.propertiesLock.WaitToWrite())
                {
                    if (this.queueProgress == value)
                    {
                        return;
                    }

                    this.queueProgress = value;
                }

                this.SendPropertyChanged(PropQueueProgress);
            }
        }

        #region Public Events

        /// <summary>
        /// Signals that the <see cref="JobState"/> was changed to a new value.
        /// </summary>
        public event EventHandler<Util.ValueChangedEventArgs<JobStates>> JobStateChanged;

        /// <summary>
        /// Signals that the <see cref="JobStatus"/> was changed to a new value.
        /// </summary>
        public event EventHandler<Util.ValueChangedEventArgs<string>> JobStatusChanged;

        /// <summary>
        /// Signals that the job owner changed to a new user.
        /// </summary>
        public event EventHandler JobOwnerChanged;

        /// <summary>
        /// Signals that the <see cref="Priority"/> was changed to a new value.
        /// </summary>
        public event EventHandler<Util.ValueChangedEventArgs<Priorities>> PriorityChanged;

        #endregion
        #region Public Methods

        /// <summary>
        /// Waits to read for the <see cref="AnalysisJobDM.Elements"/>.
        /// </summary>
        /// <remarks>
        /// Use this method when iterating over the collection in cases where there are multiple steps
        /// being taken.
        /// </remarks>
        /// <returns>
        /// The resource lock.
        /// </returns>
        public IDisposable WaitToReadElements()
        {
            // The caller must dispose the returned object to release the read lock. While it is
            // held, every add, remove, replace and RestoreMonitors call blocks.
            return this.elementLock.WaitToRead();
        }
        #endregion
        #region Internal Methods

        /// <summary>
        /// Determines whether this job is external to the local manager.
        /// </summary>
        internal void RefreshIsExternal()
        {
            // The job counts as external whenever no project is open. Otherwise it is external
            // when its project file differs from the open one, ignoring case, so "C:\P.fcp" and
            // "c:\p.fcp" are the same project.
            this.SetIsExternal(!ProjectManager.IsInitialized || !this.ProjectFile.Equals(ProjectManager.ProjectFileName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Adds a new entry within this job.
        /// </summary>
        /// <param name="name">The element name.</param>
        internal void AddElement(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return;
            }

            using (this.elementLock.WaitToWrite())
            {
                this.AddElementUnlocked(name);
            }
        }

        /// <summary>
        /// Removes an entry from this job.
        /// </summary>
        /// <param name="name">The element name.</param>
        internal void RemoveElement(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return;
            }

            using (this.elementLock.WaitToWrite())
            {
                this.RemoveElementUnlocked(name);
            }
        }

        /// <summary>
        /// Sets the priority for a specific element within this job.
        /// </summary>
        /// <param name="name">The element to set the priority on.</param>
        /// <param name="priority">The level.</param>
        internal void SetElementPriority(string name, Priorities priority)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return;
            }

            // A read lock is enough here because only an existing element's priority changes, not
            // the collections. Its PriorityChanged handlers run while this lock is held.
            using (this.elementLock.WaitToRead())
            {
                if (this.elements.ContainsKey(name))
                {
                    this.elements[name].Priority = priority;
                }
            }
        }

        /// <summary>
        /// Restores the monitors of all elements within this job.
        /// </summary>
        internal void RestoreMonitors()
        {
            using (this.elementLock.WaitToWrite())
            {
                foreach (AnalysisElementDM e in this.elementList)
                {
                    // The write lock keeps the element set fixed while each monitor is reset.
                    e.Monitor.Restore(MonitorStates.Unknown, string.Empty, null);
                }
            }
        }

        /// <summary>
        /// Updates the count progress remaining for this job.
        /// </summary>
        /// <param name="counter">The new overall counter.</param>
        /// <param name="progress">The new local queue counter.</param>
        internal void UpdateQueueStatus(int counter, int progress)
        {
            // Both counters are set together in one dispatcher callback, so listeners see the new
            // counter and the new progress from the same update.
            ThreadingUtil.DelayRun(this.Dispatcher, () =>
            {
                this.QueuedCounter = counter;
                this.QueueProgress = progress;
            });
        }

        /// <summary>
        /// Swaps the job's ownership to a new user.
        /// </summary>
        /// <param name="domain">The new owner domain.</param>
        /// <param name="name">The new name.</param>
        internal void SetOwner(string domain, string name)
        {
            this.SetOwnerDomain(domain);
            this.SetOwnerName(name);
            // The owner fields are written without a lock, and the event is posted to the
            // dispatcher only afterwards, so handlers see both new values.
            ThreadingUtil.DelayRun<EventHandler>(this.Dispatcher, this.SendEvent, this.JobOwnerChanged);
        }

        /// <summary>
        /// Adds a new entry within this job without taking the element lock.
        /// </summary>
        /// <param name="name">The element name.</param>
        private void AddElementUnlocked(string name)
        {
            // This repeats the caller's check so that an empty name can never become a key, even
            // when this method is called directly.
            if (string.IsNullOrWhiteSpace(name))
            {
                return;
            }

            if (!this.elements.ContainsKey(name))
            {
                var dm = new AnalysisElementDM(name);
                this.elements[name] = dm;
                // The dictionary and the list are always updated together under the lock, so they
                // hold the same elements.
                this.elementList.Add(dm);
            }
        }

        /// <summary>
        /// Removes an entry from this job without taking the element lock.
        /// </summary>
        /// <param name="name">The element name.</param>
        private void RemoveElementUnlocked(string name)
        {
            if (this.elements.ContainsKey(name))
            {
                AnalysisElementDM dm = this.elements[name];
                this.elementList.Remove(dm);
                this.elements.Remove(name);
            }
        }

        /// <summary>
        /// Adds a range of element names to the <see cref="Elements"/> for this job.
        /// </summary>
        /// <param name="names">The element names.</param>
        internal void AddElements(IEnumerable<string> names)
        {
            if (names == null)
            {
                return;
            }

            using (this.elementLock.WaitToWrite())
            {
                var addList = new List<AnalysisElementDM>();

                foreach (string name in names)
                {
                    // Unlike AddElement, a null or blank name is not filtered out here. A null
                    // name throws from ContainsKey, and a name repeated in the input is added only
                    // once.
                    if (!this.elements.ContainsKey(name))
                    {
                        var dm = new AnalysisElementDM(name);
                        this.elements[name] = dm;
                        addList.Add(dm);
                    }
                }

                // The new elements are added in a single range call rather than one at a time, and
                // an input with no new names adds an empty range.
                this.elementList.AddRange(addList);
            }
        }

        /// <summary>
        /// Removes elements from the list in this job.
        /// </summary>
        /// <param name="names">The element names.</param>
        internal void RemoveElements(IEnumerable<string> names)
        {
            if (names == null)
            {
                return;
            }

            using (this.elementLock.WaitToWrite())
            {
                var removeList = new List<AnalysisElementDM>();

                foreach (string name in names)
                {
                    if (this.elements.ContainsKey(name))
                    {
                        removeList.Add(this.elements[name]);
                        this.elements.Remove(name);
                    }
                }

                // Elements are removed from the dictionary while looping but from the observable
                // list in one call at the end. An input name that is not present is ignored.
                this.elementList.RemoveRange(removeList);
            }
        }

        /// <summary>
        /// Removes all elements within this job.
        /// </summary>
        internal void ClearElements()
        {
            using (this.elementLock.WaitToWrite())
            {
                this.elements.Clear();
                this.elementList.Clear();
            }
        }

        /// <summary>
        /// Adds or removes the element list such that the list matches the parameter list.
        /// </summary>
        /// <param name="names">the list to match.</param>
        /// <param name="completeStart">Signals that this list is the whole list and that even if empty all outstanding names should be removed.</param>
        internal void ReplaceElements(IEnumerable<string> names, bool completeStart)
        {
            if (names == null)
            {
                return;
            }

            using (this.elementLock.WaitToWrite())
            {
                if (completeStart)
                {
                    // The list is materialised with ToList before removing, because removing while
                    // enumerating the dictionary's keys would invalidate that enumerator. Except
                    // here uses the default, case-sensitive comparison.
                    IEnumerable<string> removeList = this.elements.Keys
                        .Except(names)
                        .ToList();
                    // RemoveElements and AddElements take the write lock again while this method
                    // already holds it, so this only works if ReaderWriterResourceLock allows the
                    // same thread to re-enter a write lock.
                    this.RemoveElements(removeList);
                }
                this.AddElements(names);
            }
        }
        #endregion
    }
}
