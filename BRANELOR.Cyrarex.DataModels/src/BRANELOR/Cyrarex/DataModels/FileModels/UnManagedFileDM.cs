/*
 * Wraps one existing file, never a directory, in a model that watches it with a FileSystemWatcher
 * aimed at the file's folder and filtered to its name. Watcher callbacks arrive outside the
 * model's thread. Deletes, creates and renames are posted with ThreadingUtil.DelayRun to the
 * dispatcher captured at construction. Content changes are handed to ThreadingUtil.QueueWorkItem,
 * which calls CheckContentChanged and SyncAttributes. The base class activation hooks switch
 * watching on and off, and a rename retargets the filter so the watcher follows the file.
 * CreateFile first makes an empty file on disk, then wraps it.
 */
using System;
using System.IO;
using System.Windows.Threading;

using BRANELOR.Cyrarex.Util;


namespace BRANELOR.Cyrarex.DataModels.FileModels
{
    public sealed class UnManagedFileDM : FSItemBase
    {
        #region Private Fields

        private Dispatcher _Dispatcher;
        private        FileSystemWatcher _FSWatcher;

        #endregion

        #region Constructors

        /// <summary>
        /// Paths the base reports as a directory are rejected. The watcher is fully configured here
        /// but stays off until OnActivating sets EnableRaisingEvents.
        /// </summary>
        public UnManagedFileDM(string fullName)
            : base(fullName)
        {
            if (IsDirectory)
            {
                throw new ArgumentException(@"Ungültiger Dateiname: ", @"Fehler");
            }

            // Each instance keeps the dispatcher of the thread that built it.
            _Dispatcher = Dispatcher.CurrentDispatcher;

            _FSWatcher = new FileSystemWatcher();
            _FSWatcher.IncludeSubdirectories = false;
            _FSWatcher.Created += OnFileCreated;
            _FSWatcher.Changed += OnFileChanged;
            _FSWatcher.Deleted += OnFileDeleted;
            _FSWatcher.Renamed += OnFileRenamed;
            _FSWatcher.Error += OnFileError;
            _FSWatcher.Disposed += OnFileDisposed;
            // FileName reports creates, deletes and renames of the file. LastWrite, Attributes and
            // CreationTime edits come through as Changed.
            _FSWatcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.Attributes
                                          | NotifyFilters.LastWrite | NotifyFilters.CreationTime;
            // With Path set to the containing folder and Filter set to the file's own name, no
            // other file raises events.
            _FSWatcher.Path = Folder;
            _FSWatcher.Filter = Name;
        }

        #endregion

        #region Event Handlers

        private void OnFileDeleted(object sender, FileSystemEventArgs e)
        {
            ThreadingUtil.DelayRun(_Dispatcher, RaiseDeleted);
        }

        private void OnFileCreated(object sender, FileSystemEventArgs e)
        {
            ThreadingUtil.DelayRun(_Dispatcher, RaiseCreated);
        }

        /// <summary>
        /// Changed can fire several times for one write, and each call queues another full content
        /// and attribute check.
        /// </summary>
        private void OnFileChanged(object sender, FileSystemEventArgs e)
        {
            ThreadingUtil.QueueWorkItem(OnFileChanged);
        }

        /// <summary>
        /// e.Name is the new name relative to the watched folder; RenameInternal receives it on the
        /// captured dispatcher.
        /// </summary>
        private void OnFileRenamed(object sender, RenamedEventArgs e)
        {
            ThreadingUtil.DelayRun<string>(_Dispatcher, RenameInternal, e.Name);
        }

        /// <summary>
        /// Once the watcher is disposed it detaches these handlers and stops raising events, so no
        /// callbacks reach a torn-down model.
        /// </summary>
        private void OnFileDisposed(object sender, EventArgs e)
        {
            _FSWatcher.Changed -= OnFileChanged;
            _FSWatcher.Deleted -= OnFileDeleted;
            _FSWatcher.Renamed -= OnFileRenamed;
            _FSWatcher.Error -= OnFileError;
            _FSWatcher.Disposed -= OnFileDisposed;
            _FSWatcher.EnableRaisingEvents = false;
        }

        /// <summary>
        /// A watcher error means notifications may have been lost. If the file still exists, its
        /// content and attributes are re-checked; otherwise it is reported as deleted.
        /// </summary>
        private void OnFileError(object sender, ErrorEventArgs e)
        {
            if (Exists())
            {
                ThreadingUtil.QueueWorkItem(
                    () =>
                        {
                            // try to force an update
                            CheckContentChanged();
                            SyncAttributes();
                        });
            }
            else
            {
                ThreadingUtil.DelayRun(Dispatcher, RaiseDeleted);
            }
        }

        #endregion

        #region Virtual methods

        /// <summary>
        /// Without retargeting the filter to the new Name, the watcher would keep waiting for the
        /// old name and miss later changes.
        /// </summary>
        protected override void OnRenamed()
        {
            _FSWatcher.Filter = Name;
        }

        /// <summary>
        /// An active model keeps watching after a delete, so a later re-creation of the same name
        /// still raises Created.
        /// </summary>
        protected override void OnDeleted()
        {
            if (!IsActive)
            {
                _FSWatcher.EnableRaisingEvents = false;
            }
        }

        /// <summary>
        /// Any exception from enabling, for example when the folder is gone, is ignored, and the
        /// model then activates without receiving events.
        /// </summary>
        protected override void OnActivating()
        {
            try
            {
                _FSWatcher.EnableRaisingEvents = true;
            }
            catch (Exception)
            {
            }
        }

        protected override void OnDeactivated()
        {
            try
            {
                _FSWatcher.EnableRaisingEvents = false;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Watching is stopped through Deactivate before the handlers are removed, so no event runs
        /// during unhooking.
        /// </summary>
        protected override void OnDispose()
        {
            Deactivate();

            _FSWatcher.Created -= OnFileCreated;
            _FSWatcher.Changed -= OnFileChanged;
            _FSWatcher.Deleted -= OnFileDeleted;
            _FSWatcher.Renamed -= OnFileRenamed;
            _FSWatcher.Error -= OnFileError;
            _FSWatcher.Disposed -= OnFileDisposed;
        }

        #endregion

        #region Public helpers

        /// <summary>
        /// The path must pass IsValidPath and be absolute. File.Create creates the file or
        /// truncates an existing one to zero length.
        /// </summary>
        public static UnManagedFileDM CreateFile(string fullName)
        {
            if (!IsValidPath(fullName))
            {
                throw new ArgumentException(@"Ungültiger Dateiname: ", @"Fehler");
            }

            if (!Path.IsPathRooted(fullName))
            {
                throw new ArgumentException(@"Der Dateipfad muss absolut sein!", @"Fehler");
            }

            // Close releases the handle at once, so the watcher and other readers can open the new
            // file.
            File.Create(fullName).Close();

            return new UnManagedFileDM(fullName);
        }

        #endregion

        /// <summary>
        /// Shared by the Changed path; the same pair of calls also runs in the error path when the
        /// file still exists.
        /// </summary>
        private void OnFileChanged()
        {
            CheckContentChanged();
            SyncAttributes();
        }
    }
}
