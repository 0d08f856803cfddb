using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.ServiceModel;
using System.Windows;
using System.Windows.Threading;
using Microsoft.VisualBasic.FileIO;
using BRANELOR.Cyrarex.Util;
using BRANELOR.Cyrarex.Util.IO;

namespace BRANELOR.Cyrarex.DataModels.FileModels
{
    // Contains basic set of common features for all items found in the file system view of the main window. This is stored in the Data Management view database.
    public abstract class FSItemBase : DataModelBase
    {
        #region Private variables

        // Date and time of most recent file update
        private long _lastWriteTime;

        /// <summary>
        /// These monitors stop reentry. A check that starts while the same check is busy is
        /// skipped, not queued.
        /// </summary>
        private AccessMonitor _contentChangedMonitor;
        private AccessMonitor _fileAttributesMonitor;
        private Guid ID = Guid.NewGuid();

        public const string PropName = "Name";
        private string _name;
        private string _folder;

        public const string PropFullName = "FullName";
        private string _fullName;

        public const string PropIsReadOnly = "IsReadOnly";
        private bool _isReadOnly;

        public const string PropIsHidden = "IsHidden";
        private bool _isHidden;

        // "Directory" attribute is set only when it's a folder.
        private bool _isDirectory;

        #endregion

        #region C'tor

        // C'tor.
        protected FSItemBase(string fullName)
        {
            // The path must exist and be absolute. Existence is checked first.
            if (!ItemExists(fullName))
            {
                throw new ArgumentException(Strings.FileNameNotExist1 + fullName + Strings.FileNameNotExist2, "fullName");
            }

            if (!Path.IsPathRooted(fullName))
            {
                throw new ArgumentException(Strings.FileNameNotAbsolute, "fullName");
            }

            // If the full path has no name (meaning it is a root path), set the file name as empty. Set the folder as the full name.            
            if (Path.GetPathRoot(fullName) == fullName)
            {
                _name = string.Empty;
                Folder = fullName;
            }
            else
            {
                // For example, "C:\data\run.dat" gives the name "run.dat" and the folder
                // "C:\data".
                _name = Path.GetFileName(fullName);
                Folder = Path.GetDirectoryName(fullName);
            }

            FullName = fullName;

            // Any failure reading attributes or the write time is rethrown as an ArgumentException
            // naming the path.
            try
            {
                FileAttributes atts = File.GetAttributes(fullName);
                _isReadOnly = 0 != (atts & FileAttributes.ReadOnly);
                _isHidden = 0 != (atts & FileAttributes.Hidden);
                _isDirectory = IsPathDirectory(fullName);

                // Stored as ticks so CheckContentChanged can compare it with the time on disk.
                _lastWriteTime = File.GetLastWriteTime(fullName).Ticks;
            }
            catch
            {
                throw new ArgumentException(Strings.ArguementException1 + fullName + Strings.ArguementException2, "fullName");
            }

            _contentChangedMonitor = new AccessMonitor(true);
            _fileAttributesMonitor = new AccessMonitor(true);

            _state = ModelStates.Valid;
        }

        #endregion

        #region Properties

        // Name of this item as it appears in the file system.
        public string Name
        {
            get
            {
                return _name;
            }

            // Invalid names and identical names are ignored. The comparison is case-sensitive, so
            // a change of case alone still goes ahead.
            set
            {
                // Don't change when the same name
                if (!IsValidName(value)
                    || value.Equals(this.Name, StringComparison.Ordinal)) // case-sensitive!
                {
                    return;
                }

                string newPath = Path.Combine(Folder, value);
                try
                {
                    // destination path exists
                    if (ItemExists(newPath)
                        && !FullName.Equals(newPath, StringComparison.OrdinalIgnoreCase))
                    {
                        MessageBox.Show(Application.Current.MainWindow, string.Format(Strings.CannotRenameItemDueToInUsePath, newPath)
                            + Strings.DealWithinExplorer, Strings.DialogTitleError, MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }

                    // The item is moved on disk first. The model is renamed only after the move
                    // succeeds. Any error is shown and leaves the name unchanged.
                    if (this.IsDirectory)
                    {
                        Directory.Move(this.FullName, newPath);
                    }
                    else
                    {
                        File.Move(this.FullName, newPath);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(Application.Current.MainWindow, Strings.CannotRenameItemDueToException + ex.Message,
                        Strings.DialogTitleError, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                ChangeName(value);
            }
        }

        // The parent folder of this item within the file system.
        public string Folder
        {
            get
            {
                return _folder;
            }

            protected set
            {
                _folder = value;
            }
        }

        // The full path to this item within the file system.
        public string FullName
        {
            get
            {
                return _fullName;
            }

            protected set
            {
                _fullName = value;
            }
        }

        // Boolean to indicate whether this item is read only. This property contains a backing member to allow notification to the UI.
        public bool IsReadOnly
        {
            get
            {
                return _isReadOnly;
            }

            set
            {
                // The attribute is written to disk before the field. If that write throws, the
                // field and the UI stay as they were.
                if (value != _isReadOnly)
                {
                    CommonOperations.SetReadOnlyAttribute(FullName, value);
                    _isReadOnly = value;
                    SendPropertyChanged(PropIsReadOnly);
                }
            }
        }

        // Has the item been hidden
        public bool IsHidden
        {
            get
            {
                return _isHidden;
            }

            set
            {
                // Same order as IsReadOnly: disk first, then the field, then the notification.
                if (value != _isHidden)
                {
                    CommonOperations.SetHiddenAttribute(FullName, value);
                    _isHidden = value;
                    SendPropertyChanged(PropIsHidden);
                }
            }
        }

        public bool IsDirectory
        {
            get { return _isDirectory; }
        }

        #endregion

        #region Events

        public event EventHandler<NameChangedEventArgs> NameChanged;

        // Event triggered when the items content is changed. Will not be triggered for directories
        public event EventHandler ContentChanged;

        // Event fired when item is deleted
        public event EventHandler Deleted;

        // Event fired when item is created from an external sender
        public event EventHandler Created;

        #endregion

        #region Event sender

        // C'tor event handler
        protected virtual void OnCreated()
        {
        }

        // Event sender for ContentChanged
        protected virtual void OnContentChanged()
        {
        }

        // Event sender for rename
        protected virtual void OnRenamed()
        {
        }

        // Event sender for delete
        protected virtual void OnDeleted()
        {
        }

        #endregion        

        #region Methods

        // Delete this item from the file system.
        public bool Delete(bool recycle, bool showUserDialogs = true)
        {
            // Only error dialogs are shown by the file system calls.
            UIOption option = UIOption.OnlyErrorDialogs;
            RecycleOption recycleOption = recycle ? RecycleOption.SendToRecycleBin : RecycleOption.DeletePermanently;

            // Read-only items are refused before any confirmation is asked.
            if (IsReadOnly)
            {
                if (showUserDialogs)
                {
                    MessageBox.Show(string.Format(Strings.ImpossibleToDeleteReadOnlyItem, Name), Strings.DialogTitleError, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                return false;
            }

            if (showUserDialogs)
            {
                if (MessageBoxResult.OK != MessageBox.Show(Strings.YouAreGoingToDelete + Name + (IsDirectory ? Strings.ItsContent : string.Empty) + Strings.InAdditionTo + (recycle ? Strings.SendItToRecyclingBin : Strings.DeleteItPermanently),
                        Strings.DialogTitleError, MessageBoxButton.OKCancel, MessageBoxImage.Warning))
                {
                    return false;
                }
            }

            try
            {
                // The item is deactivated before deletion and stays deactivated even if the
                // deletion then fails.
                Deactivate();

                if (IsDirectory)
                {
                    FileSystem.DeleteDirectory(FullName, option, recycleOption);
                }
                else
                {
                    FileSystem.DeleteFile(FullName, option, recycleOption);
                }
            }
            catch (FileNotFoundException)
            {
                // if file is not found, do nothing.
            }
            catch (DirectoryNotFoundException)
            {
                // if file is not found, do nothing.
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns whether this item exists on disk.
        /// </summary>
        public bool Exists()
        {
            try
            {
                // Uses the directory flag captured at construction, not the current disk state.
                if (IsDirectory)
                {
                    return Directory.Exists(FullName);
                }
                else
                {
                    return File.Exists(FullName);
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Get the file size (all files for folder) in bytes or -1 if exception occurs
        /// </summary>
        public long GetSizeOnDisk()
        {
            // Returns -1 on any failure. A directory sums all files in all subfolders, so an empty
            // directory gives 0.
            long size = -1L;

            try
            {
                if (IsDirectory)
                {
                    size = 0L;

                    //Determine total size of all files within the directory.
                    foreach (string file in Directory.GetFiles(FullName, "*.*", System.IO.SearchOption.AllDirectories))
                    {
                        //Get the size of each file.
                        FileInfo fileInfo = new FileInfo(file);

                        size += fileInfo.Length;
                    }
                }
                else
                {
                    FileInfo fileInfo = new FileInfo(FullName);
                    size = fileInfo.Length;
                }
            }
            catch
            {
                size = -1;
            }

            return size;
        }

        /// <summary>
        /// FSItem doesn't support updating. It should be replaced.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            // Equality is by full path, ignoring case. Two items for the same path are equal even
            // when they are distinct objects.
            return obj is FSItemBase && ((obj as FSItemBase).FullName.Equals(this.FullName, StringComparison.OrdinalIgnoreCase));
        }

        public static bool operator ==(FSItemBase item1, FSItemBase item2)
        {
            // Two nulls are equal. Null and non-null are not.
            return ReferenceEquals(item1, item2) || (!ReferenceEquals(item1, null) && !ReferenceEquals(item2, null) && item1.Equals(item2));
        }

        public sealed override int GetHashCode()
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(this.FullName);
        }

        public static bool operator !=(FSItemBase item1, FSItemBase item2)
        {
            return !(item1 == item2);
        }

        // FSItemRepository send event in case of outside creation
        internal void RaiseCreated()
        {
            // only do this only when it's a file. Sender for folder should be done in DataManager
            if (!IsDirectory)
            {
                OnCreated();
                SendEvent(Created);
            }
        }

        /// <summary>
        /// Raises ContentChanged when the write time on disk differs from the stored one.
        /// Directories and missing files are never reported.
        /// </summary>
        internal void CheckContentChanged()
        {
            if (this._contentChangedMonitor.IsBusy)
                return;

            using (this._contentChangedMonitor.StartAccess())
            {
                try
                {
                    if (!IsDirectory && Exists())
                    {
                        long currLastWriteTime = File.GetLastWriteTime(FullName).Ticks;
                        // Any difference counts, earlier or later. The stored time is updated
                        // before ContentChanged is sent, and OnContentChanged runs after it.
                        if (currLastWriteTime != this._lastWriteTime)
                        {
                            _lastWriteTime = currLastWriteTime;
                            // ContentChanged event send.
                            SendEvent(ContentChanged);
                            OnContentChanged();
                        }
                    }
                }
                catch (Exception)
                {
                    // ignore exception being thrown
                }
            }
        }

        /// <summary>
        /// Check if the given file attributes match the enabled actual file attributes and, if not, update the ReadyOnly and Hidden properties
        /// </summary>
        internal void SyncAttributes()
        {
            if (this._fileAttributesMonitor.IsBusy)
                return;

            using (this._fileAttributesMonitor.StartAccess())
            {
                try
                {
                    if (!Exists())
                        return;

                    // Attributes are read on the calling thread. The change is applied later on
                    // the dispatcher through the setters.
                    FileAttributes fileAttributes = File.GetAttributes(FullName);

                    if (this.IsReadOnly != (0 != (fileAttributes & FileAttributes.ReadOnly))
                        || this.IsHidden != (0 != (fileAttributes & FileAttributes.Hidden)))
                    {
                        ThreadingUtil.DelayRun(Dispatcher,
                            () => 
                                {
                                    this.IsReadOnly = 0 != (fileAttributes & FileAttributes.ReadOnly);
                                    this.IsHidden = 0 != (fileAttributes & FileAttributes.Hidden);
                                });
                    }
                }
                catch (Exception)
                {
                    // ignore exception being thrown
                }
            }
        }

        /// <summary>
        /// Used for renames that already happened outside. Only the model is updated, and nothing
        /// is moved on disk.
        /// </summary>
        internal void RenameInternal(string value)
        {
            if (!IsValidName(value))
                return;

            // Don't change when the same name
            if (this.Name != value)
            {
                ChangeName(value);
            }
        }

        // FSItemRepository send event in case of outside deletion
        internal void RaiseDeleted()
        {
            OnDeleted();
            // OnDeleted runs at once. The Deleted event and deactivation are deferred to the
            // dispatcher.
            ThreadingUtil.DelayRun(Dispatcher, () =>
            {
                SendEvent(Deleted);
                Deactivate();
            });
        }

        #endregion

        #region Internal methods

        internal static bool IsValidName(string value)
        {
            if (CommonOperations.IsValidFileOrFolderName(value)) // file name?
            {
                return true;
            }
            return false;
        }

        internal static bool IsValidPath(string value)
        {
            if (CommonOperations.IsValidPath(value, false))
            {
                return true;
            }
            return false;
        }

        public static bool IsPathDirectory(string fullName)
        {
            return 0 != (File.GetAttributes(fullName) & FileAttributes.Directory);
        }

        #endregion

        #region Protected methods

        protected static bool ItemExists(string path)
        {
            // True if the path is either a file or a directory.
            return File.Exists(path) | Directory.Exists(path);
        }

        #endregion

        #region Private methods

        protected void SendNameChangedEvent(string oldFullName, string newFullName)
        {
            if (NameChanged != null)
            {
                NameChanged(this, new NameChangedEventArgs(oldFullName, newFullName));
            }
        }

        /// <summary>
        /// Order matters. PropertyChanging is sent before the change, FullName is rebuilt from
        /// Folder and the new name, then OnRenamed runs, NameChanged carries the old and new full
        /// paths, and PropertyChanged follows.
        /// </summary>
        private void ChangeName(string value)
        {
            string oldValue = FullName;
            SendPropertyChanging(PropFullName);
            _name = value;
            this.FullName = Path.Combine(this.Folder, this.Name);
            OnRenamed();
            SendNameChangedEvent(oldValue, this.FullName);
            SendPropertyChanged(PropFullName);
            SendPropertyChanged(PropName);
        }

        #endregion
    }
}
