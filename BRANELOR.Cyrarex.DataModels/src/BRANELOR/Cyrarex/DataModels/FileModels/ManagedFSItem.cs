namespace BRANELOR.Cyrarex.DataModels.FileModels
{
    using System;
    using System.IO;
    using BRANELOR.Cyrarex.Util;

    /// <summary>
    /// A base class for any item managed by the analyses explorer
    /// </summary>
    public abstract class ManagedFSItem : FSItemBase
    {
        #region Fields
        private ManagedFolderDM m_subscribeFolder;
        #endregion // Fields

        /// <summary>
        /// Gets the name of the folder that contains this item relative to the current solution folder
        /// </summary>
        public String ProjectRelativeFolder
        {
            get
            {
                // Removes every occurrence of the root path, not only a leading one, then trims
                // separators so the result has no leading slash.
                return Folder.Replace(ProjectManager.RootFolder, String.Empty)
                    .TrimStart(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar });
            }
        }

        #region Construction
        public ManagedFSItem(String fullName)
            :
            base(fullName)
        {            
        }

        public ManagedFSItem(String name, ManagedFolderDM parent)
            :
            this(Path.Combine(parent.FullName, name))
        {
            m_subscribeFolder = parent;
        }

        public static ManagedFSItem CreateManagedItem(String name, ManagedFolderDM parent)
        {
            try
            {
                // The name as given is joined to the parent, so the path checked is the same
                // path the item itself is created with.
                var actualName = Path.Combine(parent.FullName, name);
                if (!ProjectManager.ItemExists(actualName))
                    return null;
                if (IsPathDirectory(actualName))
                    return new ManagedFolderDM(name, parent);
                return new ManagedFileDM(name, parent);
            }
            catch (Exception)
            {
            }
            return null;
        }
        #endregion // Construction

        #region Events handlers
        private void Parent_NameChanged(object sender, NameChangedEventArgs e)
        {
            IntegrateWithParent();
        }

        protected override void OnActivated()
        {
            if (null != m_subscribeFolder)
            {
                // Parent paths are re-read on activation so an item picks up a rename that
                // happened while it was inactive.
                IntegrateWithParent();

                // Start listening for changes in the containing folder
                m_subscribeFolder.Activate();
                m_subscribeFolder.NameChanged += Parent_NameChanged;
            }
            base.OnActivated();
        }

        protected override void OnDeactivated()
        {
            if (null != m_subscribeFolder)
            {
                // Stop listening to changes in the containing folder
                m_subscribeFolder.NameChanged -= Parent_NameChanged;
            }
            base.OnDeactivated();
        }
        #endregion // Event handlers

        #region Implementation
        private void IntegrateWithParent()
        {
            // Folder is updated before FullName is recomputed from it, and the events fire only
            // when the path actually changed.
            Folder = m_subscribeFolder.FullName;
            String oldFullName = FullName;
            FullName = Path.Combine(Folder, Name);
            if (oldFullName != FullName)
            {
                SendNameChangedEvent(oldFullName, FullName);
                SendPropertyChanged(PropFullName);
            } // if (oldFullName != FullName)
        }
        #endregion // Implementation
    } // class ManagedFSItem
}
