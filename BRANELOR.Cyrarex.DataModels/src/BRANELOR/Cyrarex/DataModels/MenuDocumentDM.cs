namespace BRANELOR.Cyrarex.DataModels
{
    using System;
    using System.Collections.Specialized;
    using System.Collections.Generic;
    using System.Linq;

    using BRANELOR.Cyrarex.Core;

    /// <summary>
    /// Represents a document of menu currently using the autonomous menu section mode of DynaFlex.exe
    /// </summary>
    public class MenuDocumentDM : HierarchicalDataModel<KeywordFileDM, MenuDocumentSectionDM>
    {
        #region Constructors

        /// <summary>
        /// Creates a new model based on <see cref="GuiFileStorage"/> loaded already.
        /// </summary>
        /// <param name="storage"></param>
        /// <param name="parentFileModel"></param>
        public MenuDocumentDM(GuiFileStorage storage, KeywordFileDM parentFileModel)
            : base(parentFileModel)
        {
            // Enable change detection
            EnableChangeDetection = true;

            // Set storage
            this.Storage = storage;

            // Children are built and the handler attached under one read lock, so no storage
            // change can land between the initial copy and the start of observation.
            using (Storage.WaitToReadLock())
            {
                // Create sections
                this.CreateSections();

                // Observe changes to sections
                ((System.Collections.ObjectModel.ObservableCollection<Core.GuiFileSectionStorage>)Storage.Content).CollectionChanged += this.StorageSectionsChanged;
            }

            // Reset change detection
            ResetChangeDetection();
            State = ModelStates.Valid;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Specialized indexer to use to access a certain section
        /// </summary>
        /// <param name="sectionName"></param>
        /// <returns></returns>
        public MenuDocumentSectionDM this[string sectionName]
        {
            // Returns the first section with this name, or null when there is none.
            get { return Children.Where(e => e.Name == sectionName).FirstOrDefault(); }
        }

        /// <summary>
        /// Backing storage model of GUI file
        /// </summary>
        public GuiFileStorage Storage
        {
            get;
            private set;
        }

        public List<string> AllPossibleSections
        {
            // Lists every section name defined by the loaded templates, whether or not it exists
            // in the document.
            get { return KeywordTemplateInfo.KeywordTemplates.KeywordTemplateSections.Select(e => e.Name).ToList(); }
        }

        public List<string> SectionsValidToAdd
        {
            // Lists template section names that do not yet exist in the document, in template
            // order.
            get { return KeywordTemplateInfo.KeywordTemplates.KeywordTemplateSections.Where(e => HasSection(e.Name) == false).Select(e => e.Name).ToList(); }
        }

        #endregion

        #region Private Methods

        #region Model base overrides
        protected override void OnActivating()
        {
            foreach (MenuDocumentSectionDM child in Children)
            {
                if (null != child)
                {
                    child.Activate();
                }
            }
        }

        protected override void OnDeactivated()
        {
            foreach (MenuDocumentSectionDM child in Children)
            {
                if (null != child)
                {
                    child.Deactivate();
                }
            }
        }

        protected override void OnDispose()
        {
            // Clear Flags
            this.EnableChangeDetection = false;

            // Unobserve section collection changes
            ((System.Collections.ObjectModel.ObservableCollection<Core.GuiFileSectionStorage>)Storage.Content).CollectionChanged -= this.StorageSectionsChanged;

            // Deactivate model
            Deactivate();

            // Get rid of all our child models
            Children.ForEach(e => { e.Dispose(); });

            // Remove all children
            Children.Clear();

            // Set state to invalid
            State = ModelStates.Invalid;
        }
        #endregion

        #region Observers
        /// <summary>
        /// Called when the children's of the document change
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StorageSectionsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    {
                        AddSectionDMs(e.NewItems.OfType<GuiFileSectionStorage>());

                        break;
                    }
                case NotifyCollectionChangedAction.Move:
                    {
                        // Move is handled by offset rather than by the event's own indices;
                        // MoveSectionDMs rebuilds both positions from where each item now sits in
                        // storage.
                        MoveSectionDMs(e.OldItems.OfType<GuiFileSectionStorage>(), e.NewStartingIndex - e.OldStartingIndex);

                        break;
                    }
                case NotifyCollectionChangedAction.Remove:
                    {
                        RemoveSectionDMs(e.OldItems.OfType<GuiFileSectionStorage>());

                        break;
                    }
                case NotifyCollectionChangedAction.Replace:
                    {
                        ReplaceSectionDMs(e.OldItems.OfType<GuiFileSectionStorage>().ToList(), e.NewItems.OfType<GuiFileSectionStorage>().ToList());

                        break;
                    }
                case NotifyCollectionChangedAction.Reset:
                    {
                        // A reset gives no item details, so every child is disposed and the whole
                        // set is rebuilt from storage; new children are activated only when this
                        // document is active, matching the single-add path.
                        using (Storage.WaitToReadLock())
                        {
                            using (Children.BeginBulkOperation(false))
                            {
                                Children.ForEach(section => { section.Dispose(); });

                                Children.Clear();

                                CreateSections();

                                if (IsActive)
                                {
                                    Children.ForEach(section => section.Activate());
                                }
                            }
                        }

                        break;
                    }
            }
        }
        #endregion

        #endregion

        #region Public Methods

        /// <summary>
        /// Adds a new section to the menu document
        /// </summary>
        /// <param name="name"></param>
        public void AddSection(string name)
        {
            // Only storage is changed here; the child model appears later through
            // StorageSectionsChanged, which runs while this write lock is still held.
            using (Storage.WaitToWriteLock())
            {
                // Validate that the section is a valid section
                var sectionObj = KeywordTemplateInfo.KeywordTemplates.FindSectionMenuDefs(name);

                // Only names known to the loaded templates may be added; unknown names throw
                // before storage is touched.
                if (sectionObj == null)
                {
                    throw new ArgumentException("Section " + name + " is not defined in the current template files", "name");
                }

                // Create the new section and add it
                GuiFileSectionStorage storage = new GuiFileSectionStorage(name);
                Storage.Content.Add(storage);

                // Set dirty flag
                IsDirty = true;
            }
        }

        /// <summary>
        /// Adds a new section to the menu document
        /// </summary>
        /// <param name="name"></param>
        public void InsertSection(int index, string name)
        {
            using (Storage.WaitToWriteLock())
            {
                // Validate that the section is a valid section
                var sectionObj = KeywordTemplateInfo.KeywordTemplates.FindSectionMenuDefs(name);

                if (sectionObj == null)
                {
                    throw new ArgumentException("Section " + name + " is not defined in the current template files", "name");
                }

                // Create the new section and add it
                GuiFileSectionStorage storage = new GuiFileSectionStorage(name);
                // The index is passed straight to storage, so values outside 0..Count throw there
                // and nothing is marked dirty.
                Storage.Content.Insert(index, storage);

                // Set dirty flag
                IsDirty = true;
            }
        }

        /// <summary>
        /// Removes a certain section from the menu document
        /// </summary>
        /// <param name="name"></param>
        public void RemoveSection(string name)
        {
            using (Storage.WaitToWriteLock())
            {
                // Only the first section with this name is removed; later duplicates stay.
                GuiFileSectionStorage removeSection = Storage.Content.FirstOrDefault(e => e.Name == name);

                if (removeSection != null)
                {
                    Storage.Content.Remove(removeSection);

                    // Set dirty flag
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Removes a list of sections from the menu document
        /// </summary>
        /// <param name="sections"></param>
        public void RemoveSections(IEnumerable<MenuDocumentSectionDM> sections)
        {
            using (Storage.WaitToWriteLock())
            {
                bool anyRemoved = false;
                foreach (var section in sections)
                {
                    // Sections whose storage is no longer in the document are ignored, and the
                    // document is marked dirty only when at least one was removed.
                    anyRemoved |= Storage.Content.Remove(section.Storage);
                }

                // Set dirty flag
                if (anyRemoved)
                {
                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Moves a certain section in the menu
        /// </summary>
        /// <param name="section"></param>
        /// <param name="newIndex"></param>
        public void MoveSection(MenuDocumentSectionDM section, int newIndex)
        {
            using (Storage.WaitToWriteLock())
            {
                var oldIndex = Storage.Content.IndexOf(section.Storage);

                // A section whose storage is not in this document is ignored, leaving the dirty
                // flag unchanged.
                if (-1 != oldIndex)
                {
                    Storage.Content.Move(oldIndex, newIndex);

                    // Set dirty flag
                    IsDirty = true;
                }
            }
        }

        public bool HasSection(string name)
        {
            // Checks the child models, not storage, so the result depends on the children having
            // been kept in step with storage.
            var found = Children.FirstOrDefault(e => e.Name == name);

            return (found != null);
        }


        #region Children Notification Methods

        /// <summary>
        /// Notifies us that a certain section "storage" has been added to the collection
        /// </summary>
        private void AddSectionDMs(IEnumerable<GuiFileSectionStorage> sectionStorage)
        {
            using (Storage.WaitToReadLock())
            {
                using (Children.BeginBulkOperation(false))
                {
                    foreach (var storage in sectionStorage)
                    {
                        // Calculate index
                        var index = Storage.Content.IndexOf(storage);

                        // Bounds check
                        if (index < 0 || index > Children.Count)
                        {
                            continue;
                        }

                        // Create new model
                        MenuDocumentSectionDM sectionDm = new MenuDocumentSectionDM(storage, this);

                        // Insert into hierarchy
                        if (index == Children.Count)
                        {
                            Children.Add(sectionDm);
                        }
                        else
                        {
                            Children.Insert(index, sectionDm);
                        }

                        // Activate new model if we're active ourselves
                        if (IsActive)
                        {
                            sectionDm.Activate();
                        }
                    }
                }
            }
        }
        private void MoveSectionDMs(IEnumerable<GuiFileSectionStorage> sectionStorage, int direction)
        {
            using (Storage.WaitToReadLock())
            {
                using (Children.BeginBulkOperation(false))
                {
                    foreach (var storage in sectionStorage)
                    {
                        // Calculate new new index
                        var newIndex = Storage.Content.IndexOf(storage);
                        // The event reports NewStartingIndex minus OldStartingIndex as the offset,
                        // so the old slot is recovered from the storage's current position; e.g. a
                        // move from 4 to 1 gives offset -3, current index 1, old index 4.
                        var oldIndex = newIndex - direction;

                        // Bounds check
                        if ((oldIndex < 0) || (oldIndex >= Children.Count))
                        {
                            continue;
                        }

                        // Bounds check
                        if ((newIndex < 0) || (newIndex >= Children.Count))
                        {
                            continue;
                        }

                        // Move node DM in hierarchy
                        Children.Move(newIndex - direction, newIndex);
                    }
                }
            }
        }
        private void RemoveSectionDMs(IEnumerable<GuiFileSectionStorage> sectionStorage)
        {
            using (Storage.WaitToReadLock())
            {
                using (Children.BeginBulkOperation(false))
                {
                    foreach (var storage in sectionStorage)
                    {
                        // Find DM from storage
                        var dm = FindSectionDM(storage);

                        // Make sure we found it
                        // Shouldn't be null but just in case
                        if (dm != null)
                        {
                            // Get rid of the model
                            dm.Deactivate();
                            dm.Dispose();

                            // Remove from hierarchy
                            Children.Remove(dm);
                        }
                    }
                }
            }
        }
        private void ReplaceSectionDMs(IList<GuiFileSectionStorage> oldStorage, IList<GuiFileSectionStorage> newStorage)
        {
            // Old and new items are paired by position, so a count mismatch leaves the children
            // unchanged.
            if (oldStorage.Count != newStorage.Count)
            {
                return;
            }

            using (Storage.WaitToReadLock())
            {
                using (Children.BeginBulkOperation(false))
                {
                    for (int i = 0; i < oldStorage.Count; i++)
                    {
                        // Find DM from storage
                        var dm = FindSectionDM(oldStorage[i]);

                        if (dm != null)
                        {
                            var index = Storage.Content.IndexOf(newStorage[i]);

                            var existingIndex = Children.IndexOf(dm);

                            // The new model is put in only when the replacement sits where the old
                            // child sat; otherwise the old model is left in place and nothing is
                            // created for the new storage.
                            if (index == existingIndex)
                            {
                                // Get rid of the model
                                dm.Deactivate();
                                dm.Dispose();

                                // Remove from hierarchy
                                Children.Remove(dm);

                                // Create new model
                                MenuDocumentSectionDM sectionDm = new MenuDocumentSectionDM(newStorage[i], this);

                                // Insert into hierarchy
                                if (index == Children.Count)
                                {
                                    Children.Add(sectionDm);
                                }
                                else
                                {
                                    Children.Insert(index, sectionDm);
                                }

                                // Activate new model if we're active ourselves
                                if (IsActive)
                                {
                                    sectionDm.Activate();
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates a new set of nodes based on the current contents of the storage model
        /// </summary>
        private void CreateSections()
        {
            // Building assumes an empty child list; running it twice without clearing would
            // duplicate every section.
            if (Children.Count > 0)
            {
                throw new InvalidOperationException("Must have 0 children before calling CreateNewModels");
            }

            // Create child models
            foreach (var section in Storage.Content)
            {
                Children.Add(new MenuDocumentSectionDM(section, this));
            }
        }
        #endregion

        #region Other Private Methods
        private MenuDocumentSectionDM FindSectionDM(GuiFileSectionStorage storage)
        {
            // Matching is by reference, so a storage object equal in content but different in
            // identity is not found.
            return Children.FirstOrDefault(e => Object.ReferenceEquals(storage, e.Storage));
        }
        #endregion
        #endregion
    }
}
