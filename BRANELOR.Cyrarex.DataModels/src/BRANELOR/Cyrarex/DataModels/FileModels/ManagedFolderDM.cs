namespace BRANELOR.Cyrarex.DataModels.FileModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Threading;
    using BRANELOR.Cyrarex.Util;
    using OffshoreTubularStress.Localize.Strings;
    using RscLock = Wintellect.Threading.ResourceLocks.ReaderWriterResourceLock;
    using DispatcherPriority = System.Windows.Threading.DispatcherPriority;

    /// <summary>
    /// This object can subscribe to content changes of any folder (be it the root folder of
    /// the project, or a sub-folder of the project
    /// </summary>
    public sealed class ManagedFolderDM : ManagedFSItem
    {
        #region Fields
        /// <summary>
        /// The characters that separate the parts of a path
        /// </summary>
        static readonly Char[] Separators = new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
        FSItemsDictionary m_subItemsMap;
        /// <summary>
        /// Contains all items discovered so far in this folder. An item can be a MODEL file, a complete
        /// static analysis, a load case or a group of load cases. 
        /// </summary>
        ObservableList<ManagedFSItem> m_subItems;
        /// <summary>
        /// Prevents users from modifying the container
        /// </summary>
        ReadOnlyObservableCollection<ManagedFSItem> m_readOnlySubItems;
        /// <summary>
        /// The lock provides us with the ability to freeze the evolution of the content of the <c>SubItems</c>
        /// collection
        /// </summary>
        RscLock m_subitemsLock;
        /// <summary>
        /// The list of names that are being watched by an SSCD file system watcher
        /// </summary>
        List<string> m_monitors;
        /// <summary>
        /// The list of names that are not currently monitored
        /// </summary>
        List<string> m_unmonitored;
        /// <summary>
        /// Whether the <c>Subitems</c> collection is empty
        /// </summary>
        bool m_isEmpty;
        /// <summary>
        /// Timer that checks the emptyness of the folder
        /// </summary>
        SafeTimer m_emptyFolderCheckTimer;
        /// <summary>
        /// Timer thet checks the content of the folder
        /// </summary>
        SafeTimer m_contentCheckTimer;
        #endregion // Fields

        #region Props
        /// <summary>
        /// Gets a lock objects the provides us with the ability to freeze the
        /// evolution of the <c>SubItems</c> collection
        /// </summary>
        public RscLock SubitemsAccessLock { get {return m_subitemsLock;} }
        /// <summary>
        /// Gets the contianer for the items contained in this folder
        /// </summary>
        public ReadOnlyObservableCollection<ManagedFSItem> Subitems { get {return m_readOnlySubItems;} }
        /// <summary>
        /// Gets/sets whether the folder is empty
        /// </summary>
        public bool IsEmpty
        {
            // Assigned only through the setter so property-change notifications are raised.
            get { return m_isEmpty; }
            set
            {
                if (value != m_isEmpty)
                {
                    SendPropertyChanging(PropIsEmpty);
                    m_isEmpty = value;
                    SendPropertyChanged(PropIsEmpty);
                }
            }
        }
        /// <summary>
        /// Property name for the completeness of the folder property
        /// </summary>
        public const String PropIsEmpty = "IsEmpty";
        /// <summary>
        /// Gets/sets whether new files/folders added to the current folder should be checked for new files/folders
        /// </summary>
        public Boolean TimedContentCheckOn
        {
            get { return m_contCheckOn; }
            set
            {
                // The timer is started or stopped only on a real change of the flag.
                if (m_contCheckOn != value)
                {
                    m_contCheckOn = value;
                    if (m_contCheckOn)
                        m_contentCheckTimer.Start();
                    else
                        m_contentCheckTimer.Stop();
                }
            }
        }
        Boolean m_contCheckOn;
        #endregion // Props

        /// <summary>
        /// The indexer property of the class
        /// </summary>
        /// <param name="name">The name of the items contained in the folder</param>
        /// <returns></returns>
        public ManagedFSItem this[String name]
        {
            get
            {
                return m_subItemsMap.GetItem(name);
            }
        }

        /// <summary>
        /// This method should be called to attempt to complete the contents of the <c>SubItems</c> of this class.
        /// </summary>
        /// <param name="justPopulating">whether this call is the very first call to populate the item's content</param>
        public void EnsurePopulation(Boolean justPopulating)
        {
            // The flag is copied into a local so the queued work item sees the value passed at
            // call time.
            var populating = justPopulating;
            // Cheap pre-check before queuing; the real claim is StartProcessingAddRemoveFiles
            // inside the work item, which must be paired with FinishProcessingAddRemoveFiles in
            // the finally block.
            if (!ProjectManager.CanStartProcessingAddRemoveFiles())
                return;
            ThreadingUtil.QueueWorkItem(() =>
                {
                    // CurrentlyFree is checked first so a scan never queues behind a writer; if
                    // the folder is busy or gone, this pass is skipped and a later timer tick
                    // retries.
                    if (m_subitemsLock.CurrentlyFree() && Directory.Exists(FullName) && ProjectManager.StartProcessingAddRemoveFiles())
                        try
                        {
                            // The write lock keeps the list, the map and the monitor lists
                            // consistent while the difference is computed and recorded.
                            using (m_subitemsLock.WaitToWrite())
                            {
                                IEnumerable<string> allNames = null;
                                try
                                {
                                    // Any failure to enumerate ends the scan silently; the finally
                                    // block still releases the add/remove processing slot.
                                    allNames = Directory.GetFileSystemEntries(FullName);   
                                }
                                catch (Exception)
                                {
                                    // This might happen when trying to access a drive like A:\ while it
                                    // doesn't exists. Just to try to access the drive causes the exception.
                                    return;
                                }
                                if (null == allNames)
                                    return;
                                // Entries come back as full paths, while sub-items are keyed by
                                // bare name, so both sides are reduced to names before comparing.
                                allNames = allNames.Select(e => Path.GetFileName(e));
                                IEnumerable<string> existingNames = m_subItems.Select(e => e.Name);
                                //
                                var justAdded = allNames.Except(existingNames).Except(m_unmonitored).ToArray();
                                // Names in m_monitors were already reported as removed, so
                                // repeated scans do not report them again.
                                var justRemoved = existingNames.Except(allNames).Except(m_monitors).ToArray();
                                //
                                if (0 != justAdded.Length || 0 != justRemoved.Length)
                                {
                                    // Removed names are recorded before the handlers are detached,
                                    // and added names are parked in m_unmonitored until
                                    // AddSubItems takes them out.
                                    m_monitors.AddRange(justRemoved);
                                    ProjectManager.RemoveHandlerToFolderUpdates(FullName, justRemoved);
                                    m_unmonitored.AddRange(justAdded);
                                    // The first population raises a folder-update notification;
                                    // later scans raise files-added instead.
                                    if (populating)
                                        ProjectManager.RaiseFolderUpdated(FullName, justAdded);
                                    else
                                        ProjectManager.RaiseFilesAdded(FullName, justAdded);                                    
                                    CheckEmptyness();
                                }
                            } /* using (m_subitemsLock.WaitToWrite()) */
                        }
                        catch
                        {
                        }
                        finally
                        {
                            // Runs on every exit path, including the early returns inside the
                            // lock.
                            ProjectManager.FinishProcessingAddRemoveFiles();
                        }
                }); /* m_subitemsLock.CurrentlyFree() . . . */
        }

        /// <summary>
        /// Accepts names relative to this folder, nested relative paths, or rooted paths under
        /// FullName. Validation throws on the first bad entry before anything is added; duplicates
        /// collapse in the set.
        /// </summary>
        internal void AddItems(String[] subitemNames)
        {
            using (m_subitemsLock.WaitToWrite())
            {
                HashSet<string> forAddition = new HashSet<string>();

                foreach (var sn in subitemNames)
                {
                    if (!FSItemBase.IsValidPath(sn))
                        throw new ArgumentException(MsgR.MANAGED_FOLDER_INVALID_SUBITEM);

                    var isRooted = Path.IsPathRooted(sn);
                    if (isRooted && sn.Equals(FullName, StringComparison.OrdinalIgnoreCase) && !sn.StartsWith(FullName)) // Prevent to add super-folder
                        throw new ArgumentException(MsgR.MANAGED_FOLDER_INVALID_FOLDER_OR_SUBITEM);
                    var relativeName = sn;
                    // A rooted path is cut to the part after FullName plus one separator, so it
                    // must lie under this folder.
                    if (isRooted)
                        relativeName =  sn.Substring(FullName.Length + 1);

                    if (!FSItemBase.ItemExists(Path.Combine(FullName, relativeName)))
                        throw new ArgumentException(MsgR.MANAGED_FOLDER_SUBITEM_DOES_NOT_EXIST);

                    // Only names that are not yet known are passed on to AddInternal.
                    var ss = FindSubItem(relativeName);
                    if (null == ss)
                        forAddition.Add(relativeName);
                }

                AddInternal(forAddition.ToArray());
                CheckEmptyness();
            }
        }

        /// <summary>
        /// Mirrors AddItems, but names that are not found are ignored instead of throwing, so
        /// removing twice is harmless.
        /// </summary>
        internal void RemoveItems(String[] subitemNames)
        {
            using (m_subitemsLock.WaitToWrite())
            {
                HashSet<string> forRemoval = new HashSet<string>();
                foreach (var sn in subitemNames)
                {
                    if (!FSItemBase.IsValidPath(sn))
                        throw new ArgumentException(MsgR.MANAGED_FOLDER_SUBITEM_NAME_INVALID, "subitemName");
                    bool isRooted = Path.IsPathRooted(sn);
                    if (isRooted && sn.Equals(FullName, StringComparison.OrdinalIgnoreCase) && !sn.StartsWith(FullName)) // Remove root item from itself
                        throw new ArgumentException(MsgR.MANAGED_FOLDER_INVALID_FOLDER_OR_SUBITEM);
                    var relativeName = sn;
                    if (isRooted)
                        relativeName = sn.Substring(FullName.Length + 1);
                    if (null != FindSubItem(relativeName))
                        forRemoval.Add(relativeName);
                }

                RemoveInternal(forRemoval.ToArray());
                CheckEmptyness();
            }
        }

        /// <summary>
        /// Gets an arbitrary item in the <c>Subitems</c>. The parameter <c>path</c>
        /// could be a path relative to the current folder or could specify a nested
        /// item by expressing a path made with sub-item names. This method will not
        /// attempt to expand the contents of the item specified in the path if the
        /// item exists as a folder but its contents have note been discovered yet.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public ManagedFSItem FindSubItem(String path)
        {
            // Rooted or invalid paths return null rather than throwing.
            if (FSItemBase.IsValidPath(path) && !Path.IsPathRooted(path))
            {
                var firstSeparatorIndex = path.IndexOfAny(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar });
                // The read lock is held only on this level; the recursive call takes the child's
                // own lock.
                using (m_subitemsLock.WaitToRead())
                {
                    if (-1 == firstSeparatorIndex)
                        return this[path];
                    // Only folder items can hold nested paths; a file at an intermediate segment
                    // gives null.
                    var ssf = this[path.Substring(0, firstSeparatorIndex)] as ManagedFolderDM;
                    if (null != ssf)
                        return ssf.FindSubItem(path.Substring(firstSeparatorIndex + 1));
                }
            }
            return null;
        }

        internal List<ManagedFSItem> GetFiles(Boolean recursive)
        {
            // Callers must not already hold this folder's write lock on the same thread.
            using (m_subitemsLock.WaitToRead())
                return m_readOnlySubItems.Aggregate(new List<ManagedFSItem>(), (a, e) =>
                    {
                        if (!e.IsDirectory)
                            a.Add(e);
                        else if (recursive)
                            a.AddRange((e as ManagedFolderDM).GetFiles(true));
                        return a;
                    });
        }

        internal List<String> GetFilePaths(Boolean recursive)
        {
            using (m_subitemsLock.WaitToRead())
                return m_readOnlySubItems.Aggregate(new List<String>(), (a, e) =>
                    {
                        if (!e.IsDirectory)
                            a.Add(e.FullName);
                        else if (recursive)
                            a.AddRange((e as ManagedFolderDM).GetFilePaths(true));
                        return a;
                    });
        }

        [DllImport("shlwapi.dll")]
        public static extern Boolean PathIsDirectoryEmpty(String path);

        #region Events handlers
        protected override void OnDeleted()
        {
            // Deletion is passed down so every descendant raises its own deletion.
            using (m_subitemsLock.WaitToRead())
                m_subItems.ForEach(e => e.RaiseDeleted());
        }

        protected override void OnActivated()
        {
            // Start listening for changes in the containing folder
            if (null != m_emptyFolderCheckTimer)
                m_emptyFolderCheckTimer.Start();
            base.OnActivated();
        }

        protected override void OnDeactivated()
        {
            // Stop listening to changes in the containing folder
            if (null != m_emptyFolderCheckTimer)
                m_emptyFolderCheckTimer.Stop();
            // Tell the sub-items to stop listeting to changes in the folder
            using (m_subitemsLock.WaitToRead())
                foreach (var si in Subitems)
                    si.Deactivate();
            base.OnDeactivated();
        }

        protected override void OnDispose()
        {
            if (null != m_emptyFolderCheckTimer)
                m_emptyFolderCheckTimer.Dispose();
            if (null != m_contentCheckTimer)
                m_contentCheckTimer.Dispose();
            m_subitemsLock.Dispose();
            base.OnDispose();
        }
        #endregion // Event handlers

        #region Construction
        public ManagedFolderDM(String fullName)
            :
            base(fullName)
        {
            PostConstruct();
            ProjectManager.RootFolderDM = this;
        }

        public ManagedFolderDM(String name, ManagedFolderDM parent)
            :
            base(name, parent)
        {
            PostConstruct();
        }

        private void PostConstruct()
        {
            m_isEmpty = CheckEmptyness(FullName);
            m_subItemsMap = new FSItemsDictionary();
            m_subItems = new ObservableList<ManagedFSItem>();
            m_readOnlySubItems = new ReadOnlyObservableCollection<ManagedFSItem>(m_subItems);
            m_unmonitored = new List<string>();
            m_monitors = new List<string>();
            m_subitemsLock = new RscLock();
            // Emptiness is polled every second while the folder is active, and content every two
            // seconds while TimedContentCheckOn is set.
            m_emptyFolderCheckTimer = new SafeTimer(EmptyFolderCheckTimer, null, 1000);
            m_contentCheckTimer = new SafeTimer(ContnetCheckTimer, null, 2000);
        }
        #endregion // Construction

        #region Implementation
        /// <summary>
        /// Splits each path at its first separator: top-level names become items here, and the
        /// remainders are grouped by child folder and passed down recursively. For example "x\y\z"
        /// adds "x", then calls x.AddInternal("y\z").
        /// </summary>
        void AddInternal(String[] newSubItems)
        {
            if (0 == newSubItems.Length)
                return;
            var d = newSubItems.Select(e => new { Name = e, FSIndex = e.IndexOfAny(Separators) })
                .Select(e => new { 
                    Name = -1 == e.FSIndex ? e.Name : e.Name.Substring(0, e.FSIndex),
                    FSIndex = e.FSIndex,
                    SubItem = -1 == e.FSIndex ? null : e.Name.Substring(e.FSIndex + 1) });
            // Uses the unlocked map lookup because the caller already holds the write lock.
            String[] newItems = d.Where(e => !NameExists(e.Name))
                .Select(e => e.Name).ToArray();
            AddSubItems(newItems);
            // The grouping runs after AddSubItems, so a folder created in this call is found by
            // the indexer; parts whose first segment is not a folder are dropped.
            foreach (var eef in d
                .Where(e => -1 != e.FSIndex)
                .GroupBy(e => this[e.Name] as ManagedFolderDM, e => e.SubItem)
                .Where(e => null != e.Key))
                eef.Key.AddInternal(eef.ToArray());
        }

        void AddSubItems(String[] newItems)
        {
            // CreateSubItem returns null for entries that no longer exist or cannot be read, so
            // those entries are skipped.
            var addedItems = newItems.Select(CreateSubItem)
                .Where(e => null != e).ToArray();
            m_subItems.AddRange(addedItems);
            m_subItemsMap.AddRange(addedItems);
            foreach (var i in addedItems)
                m_unmonitored.Remove(i.Name);
        }

        /// <summary>
        /// Only top-level names are removed here; nested names are passed to the child folder,
        /// which stays in place.
        /// </summary>
        void RemoveInternal(String[] removedSubItems)
        {
            if (0 == removedSubItems.Length)
                return;
            var d = removedSubItems.Select(e => new { Name = e, FSIndex = e.IndexOfAny(Separators) })
                .Select(e => new
                {
                    Name = -1 == e.FSIndex ? e.Name : e.Name.Substring(0, e.FSIndex),
                    FSIndex = e.FSIndex,
                    SubItem = -1 == e.FSIndex ? null : e.Name.Substring(e.FSIndex + 1)
                });
            var q = d.Where(e => -1 == e.FSIndex).Select(e => e.Name).ToArray();
            RemoveSubItems(q);
            var q2 = d.Where(e => -1 != e.FSIndex).GroupBy(e => this[e.Name] as ManagedFolderDM, e => e.SubItem).Where(e => null != e.Key);
            foreach (var eef in q2)
            {
                eef.Key.RemoveInternal(eef.ToArray());
            }
        }

        void RemoveSubItems(String[] removedSubItems)
        {
            foreach (var rsi in removedSubItems)
            {
                m_subItems.Remove(m_subItemsMap.GetItem(rsi));
                m_subItemsMap.RemoveRange(new[] { rsi });
                // Once the item is gone, its name no longer needs to be kept out of later scans.
                m_monitors.Remove(rsi);
            }
        }

        Boolean NameExists(String name)
        {
            return m_subItemsMap.ContainsKeyUnlocked(name);
        }

        static Boolean CheckEmptyness(String folder)
        {
            try
            {
                return PathIsDirectoryEmpty(folder);
            }
            catch (Exception)
            {
                // Sometimes, for some reason, shlwapi.dll fails to check emptyness of a directory. In that case revert to the
                // slow method of checking the content of the folder :(
            }

            // Fallback when the native call throws. A folder that does not exist counts as not
            // empty.
            if (Directory.Exists(folder))
                return 0 == Directory.GetFileSystemEntries(folder).Count();

            return false;
        }

        void ContnetCheckTimer(object state)
        {
            // Skips a tick while another operation holds the lock, so timer callbacks do not pile
            // up.
            if (m_subitemsLock.CurrentlyFree())
                EnsurePopulation(false);
        }

        void EmptyFolderCheckTimer(object state)
        {
            CheckEmptyness();
        }

        void CheckEmptyness()
        {
            var newValue = CheckEmptyness(FullName);
            if (IsEmpty != newValue)
            {
                // IsEmpty raises change notifications, so it is set through the dispatcher at Send
                // priority rather than from the timer thread.
                ThreadingUtil.DelayRun(Dispatcher, DispatcherPriority.Send, () => { IsEmpty = newValue; });
            }
        }

        ManagedFSItem CreateSubItem(String name)
        {
            return CreateManagedItem(name, this);
        }
        #endregion // Implementation
    } // class ManagedFolderDM
}
