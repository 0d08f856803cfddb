/*
 * Keeps a list of MenuDM child models in step with the section storage's Content collection of
 * MenuStorage items. The constructor builds the children from storage and subscribes to
 * Content.CollectionChanged while holding the storage read lock. The public add, insert, remove
 * and move methods change only the storage, under its write lock, and then mark the model dirty.
 * The collection-changed handler mirrors each Add, Move, Remove, Replace or Reset onto Children,
 * and it activates new children when this section is active. Disposal unsubscribes first, then
 * deactivates, disposes and clears the children.
 */
namespace BRANELOR.Cyrarex.DataModels
{
    #region using

    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;

    using BRANELOR.Cyrarex.Core;

    #endregion

    /// <summary>
    /// A model for a menu gui file document section.
    /// </summary>
    public class MenuDocumentSectionDM : HierarchicalDataModel<MenuDocumentDM, MenuDM>
    {
        /// <summary>
        /// String constant equal to the name of the IsReadOnly property declared below.
        /// </summary>
        public const string PropIsReadOnly = "IsReadOnly";

        #region Constructors and Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="MenuDocumentSectionDM"/> class.
        /// </summary>
        /// <param name="storage">The storage.</param>
        /// <param name="parentDocumentModel">The parent document model.</param>
        public MenuDocumentSectionDM(GuiFileSectionStorage storage, MenuDocumentDM parentDocumentModel) : base(parentDocumentModel)
        {
            // Change detection is switched on before the children are built; the reset after the
            // lock block then takes the loaded state as its starting point.
            this.EnableChangeDetection = true;

            this.Storage = storage;            
            // The read lock covers both the snapshot of Content and the event subscription, so a
            // write taking the write lock cannot land between them and go unmirrored.
            using (this.Storage.WaitToReadLock())
            {
                this.InitialiseChildren();
                this.Storage.Content.CollectionChanged += this.StorageOnCollectionChanged;
            }            

            this.ResetChangeDetection();

            // The state becomes Valid only after the children exist and the handler is attached.
            this.State = ModelStates.Valid;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the name.
        /// </summary>
        public string Name
        {
            get
            {
                // Only leading and trailing '$' characters are removed, so "$$Main$" becomes
                // "Main" and "A$B" stays unchanged.
                return this.Storage.Name.Trim(new[] { '$' });
            }
        }

        /// <summary>
        /// Gets the menus that are not currently in use.
        /// </summary>
        public List<string> MenusValidToAdd
        {
            get
            {
                // Missing definitions give a new empty list instead of an exception.
                if (this.Storage.GuiFileSectDefs.MenuDefinitions == null)
                {
                    return new List<string>();
                }

                // Returns each defined menu name that no child carries, checking every definition
                // against all children. For example, definitions A, B and C with one child named A
                // give B and C.
                return (from e in this.Storage.GuiFileSectDefs.MenuDefinitions
                        where this.Children.Count(s => s.Name == e.Name) == 0
                        select e.Name).ToList();
            }
        }

        /// <summary>
        /// Gets a list of all the features that are defined for this section.
        /// </summary>
        public List<FeatureDM> AllFeatures
        {
            get
            {
                if (this.Storage.GuiFileSectDefs.FeatureDefinitions == null)
                {
                    return new List<FeatureDM>();
                }

                // Each access builds new FeatureDM objects, and the cast throws
                // InvalidCastException for any definition whose Item is not a FeatureBase.
                return this.Storage.GuiFileSectDefs.FeatureDefinitions.Select(e => new FeatureDM((FeatureBase)e.Item)).ToList();
            }
        }

        /// <summary>
        /// Gets a list of all menus defined in this section.
        /// </summary>
        public List<string> AllMenus
        {
            get
            {
                if (this.Storage.GuiFileSectDefs.MenuDefinitions == null)
                {
                    return new List<string>();
                }
                return this.Storage.GuiFileSectDefs.MenuDefinitions.Select(e => e.Name).ToList();
            }
        }

        /// <summary>
        /// Gets the storage for this section.
        /// </summary>
        public GuiFileSectionStorage Storage { get; private set; }

        /// <summary>
        /// Gets a value indicating whether is read only.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                // The read-only state comes straight from the storage's Locked flag and is not
                // cached.
                return this.Storage.Locked;
            }
        }

        /// <summary>
        /// Gets the <see cref="MenuDM"/> with the specified menu name.
        /// </summary>
        public MenuDM this[string menuName]
        {
            get
            {
                // Returns the first child whose name matches with an exact, case-sensitive ==
                // comparison, or null when none matches.
                return this.Children.Where(e => e.Name == menuName).FirstOrDefault();
            }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Called when this item should activate.
        /// </summary>
        protected override void OnActivating()
        {
            // Activation passes down to each non-null child menu.
            foreach (MenuDM menuModel in this.Children)
            {
                if (menuModel != null)
                {
                    menuModel.Activate();
                }
            }
        }

        /// <summary>
        /// Called when [deactivated].
        /// </summary>
        protected override void OnDeactivated()
        {
            foreach (var menuModel in this.Children)
            {
                if (menuModel != null)
                {
                    menuModel.Deactivate();
                }
            }
        }

        /// <summary>
        /// Called when [cleanup].
        /// </summary>
        protected override void OnDispose()
        {
            // Change detection is switched off before teardown begins.
            this.EnableChangeDetection = false;

            // Unsubscribing comes first so that later storage changes cannot rebuild or reorder
            // the children of a disposed model.
            this.Storage.Content.CollectionChanged -= this.StorageOnCollectionChanged;

            this.Deactivate();

            // Children are disposed before the list is cleared, and the state becomes Invalid only
            // at the end.
            this.Children.ForEach(e => e.Dispose());
            this.Children.Clear();
            
            this.State = ModelStates.Invalid;
        }

        /// <summary>
        /// Adds the menu.
        /// </summary>
        /// <param name="name">The name.</param>
        public void AddMenu(string name)
        {
            using (this.Storage.WaitToWriteLock())
            {
                var def = this.Storage.GuiFileSectDefs.FindMenu(name);
                // An unknown menu name is ignored without marking the section dirty.
                if (def == null)
                {
                    return;
                }

                MenuStorage menu = new MenuStorage(def);
                // A Grid menu with 3 or 5 slots starts with one pre-filled row; menus of any other
                // type or slot count start empty.
                if (menu.MenuDefinition.Type == MenuDefinitionType.Grid)
                {
                    if (menu.MenuDefinition.SlotCount == 3)
                    {
                        menu.AddNewRow("<ANY>", "<ANY>", string.Empty);
                    }
                    else if (menu.MenuDefinition.SlotCount == 5)
                    {
                        menu.AddNewRow("<ANY>", "<ANY>", string.Empty, "<ANY>", "-1");
                    }
                }

                // Adding to Content raises CollectionChanged, and Storage_OnAdd then creates the
                // matching MenuDM, so no child is created here directly.
                this.Storage.Content.Add(menu);

                // The dirty flag is set only after a menu has been added.
                this.IsDirty = true;
            }
        }

        /// <summary>
        /// Inserts the menu.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="name">The name.</param>
        public void InsertMenu(int index, string name)
        {
            // Follows the same steps as AddMenu, except that the new storage goes to the given
            // position.
            using (this.Storage.WaitToWriteLock())
            {
                var def = this.Storage.GuiFileSectDefs.FindMenu(name);
                if (def == null)
                {
                    return;
                }

                MenuStorage menu = new MenuStorage(def);
                if (menu.MenuDefinition.Type == MenuDefinitionType.Grid)
                {
                    if (menu.MenuDefinition.SlotCount == 3)
                    {
                        menu.AddNewRow("<ANY>", "<ANY>", string.Empty);
                    }
                    else if (menu.MenuDefinition.SlotCount == 5)
                    {
                        menu.AddNewRow("<ANY>", "<ANY>", string.Empty, "<ANY>", "-1");
                    }
                }

                // The Insert event reaches Storage_OnAdd, which places the new child at the same
                // index the storage item now holds.
                this.Storage.Content.Insert(index, menu);

                this.IsDirty = true;
            }
        }

        /// <summary>
        /// Removes the menu.
        /// </summary>
        /// <param name="menu">The menu.</param>
        public void RemoveMenu(MenuDM menu)
        {
            using (this.Storage.WaitToWriteLock())
            {
                // The menu is deactivated before its storage is removed; the resulting Remove
                // event then drops the matching child from Children.
                menu.Deactivate();

                // If menu.Storage is not in Content, nothing is removed, but the section is still
                // marked dirty.
                this.Storage.Content.Remove(menu.Storage);

                this.IsDirty = true;
            }
        }

        /// <summary>
        /// Removes the menus.
        /// </summary>
        /// <param name="menus">The menus.</param>
        public void RemoveMenus(IEnumerable<MenuDM> menus)
        {
            // A single write lock covers every removal. Each Remove raises its own event, and
            // IsDirty is set once, even for an empty sequence.
            using (this.Storage.WaitToWriteLock())
            {
                foreach (var menu in menus)
                {
                    menu.Deactivate();

                    this.Storage.Content.Remove(menu.Storage);
                }

                this.IsDirty = true;
            }
        }

        /// <summary>
        /// Moves the menu.
        /// </summary>
        /// <param name="menu">The menu.</param>
        /// <param name="newIndex">The position.</param>
        public void MoveMenu(MenuDM menu, int newIndex)
        {
            using (this.Storage.WaitToWriteLock())
            {
                // The position is looked up by storage item; a menu that does not belong to this
                // section gives -1 and is ignored.
                var currentIndex = this.Storage.Content.IndexOf(menu.Storage);
                if (-1 == currentIndex)
                {
                    return;
                }

                // The Move event carries both the old and the new index, and the handler turns
                // them into an offset for Storage_OnMove.
                this.Storage.Content.Move(currentIndex, newIndex);

                this.IsDirty = true;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Called when storages the content on collection changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="notifyCollectionChangedEventArgs">The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        private void StorageOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            // Only MenuStorage entries in the event arguments are passed on, because OfType
            // filters out any other item type.
            switch (notifyCollectionChangedEventArgs.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    this.Storage_OnAdd(notifyCollectionChangedEventArgs.NewItems.OfType<MenuStorage>());
                    break;

                case NotifyCollectionChangedAction.Move:
                    // The offset is new index minus old index; moving an item from 4 to 1 gives
                    // -3.
                    this.Storage_OnMove(
                        notifyCollectionChangedEventArgs.OldItems.OfType<MenuStorage>(),
                        notifyCollectionChangedEventArgs.NewStartingIndex - notifyCollectionChangedEventArgs.OldStartingIndex);
                    break;

                case NotifyCollectionChangedAction.Remove:
                    this.Storage_OnRemove(notifyCollectionChangedEventArgs.OldItems.OfType<MenuStorage>());
                    break;

                case NotifyCollectionChangedAction.Replace:
                    // Both lists are materialised because Storage_OnReplace pairs old and new
                    // items by position and compares their counts.
                    this.Storage_OnReplace(
                        notifyCollectionChangedEventArgs.OldItems.OfType<MenuStorage>().ToList(), 
                        notifyCollectionChangedEventArgs.NewItems.OfType<MenuStorage>().ToList());
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // A Reset carries no item details, so every child is disposed and the whole
                    // list is rebuilt from Content. Clear must run first because
                    // InitialiseChildren throws when Children is not empty.
                    using (this.Storage.WaitToReadLock())
                    {
                        using (this.Children.BeginBulkOperation())
                        {
                            this.Children.ForEach(@as => @as.Dispose());
                            this.Children.Clear();
                            this.InitialiseChildren();

                            if (this.IsActive)
                            {
                                // Rebuilt children are activated only if the section itself is
                                // active.
                                this.Children.ForEach(e => e.Activate());
                            }
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Storages the on add.
        /// </summary>
        /// <param name="items">The items.</param>
        private void Storage_OnAdd(IEnumerable<MenuStorage> items)
        {
            using (this.Storage.WaitToReadLock())
            {
                using (this.Children.BeginBulkOperation())
                {
                    foreach (var item in items)
                    {
                        // The position comes from Content when the event is handled, not from the
                        // event's starting index, so both lists keep the same order. For example,
                        // with two children, an item at index 2 is appended and an item at index 0
                        // is inserted at the front. An item whose index is beyond Children.Count
                        // is skipped.
                        var index = this.Storage.Content.IndexOf(item);
                        if (index >= 0 && index <= this.Children.Count)
                        {
                            MenuDM menuDM = new MenuDM(item, this);
                            if (index == this.Children.Count)
                            {
                                this.Children.Add(menuDM);
                            }
                            else
                            {
                                this.Children.Insert(index, menuDM);
                            }

                            // A new child is activated only when the section is active, so it
                            // matches the state of its siblings.
                            if (this.IsActive)
                            {
                                menuDM.Activate();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Storages the on move.
        /// </summary>
        /// <param name="items">The items.</param>
        /// <param name="dropOffset">The drop offset.</param>
        private void Storage_OnMove(IEnumerable<MenuStorage> items, int dropOffset)
        {
            using (this.Storage.WaitToReadLock())
            {
                using (this.Children.BeginBulkOperation())
                {
                    foreach (var item in items)
                    {
                        // This is the item's index after the move; subtracting the offset recovers
                        // where it was. For example, an item moved from 1 to 3 is now at 3, and
                        // with an offset of 2 it was at 1, so the call is Children.Move(1, 3).
                        var oldNewIndex = this.Storage.Content.IndexOf(item);
                        var oldIndex = oldNewIndex - dropOffset;

                        // Both indices must fall inside Children; a pair outside that range is
                        // skipped.
                        if (oldIndex >= 0 && oldIndex < this.Children.Count &&
                            oldNewIndex >= 0 && oldNewIndex < this.Children.Count)
                        {
                            this.Children.Move(oldNewIndex - dropOffset, oldNewIndex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called when [storage on remove].
        /// </summary>
        /// <param name="items">The items.</param>
        private void Storage_OnRemove(IEnumerable<MenuStorage> items)
        {
            using (this.Storage.WaitToReadLock())
            {
                using (this.Children.BeginBulkOperation())
                {
                    foreach (var item in items)
                    {
                        // Children are matched by storage item, using == on MenuStorage, not by
                        // name.
                        var menuDM = this.FirstOrDefault(item);
                        if (menuDM != null)
                        {
                            this.Children.Remove(menuDM);
                        }
                    }
                }                
            }
        }

        /// <summary>
        /// Storages the on replace.
        /// </summary>
        /// <param name="oldItems">The old items.</param>
        /// <param name="newItems">The new items.</param>
        private void Storage_OnReplace(IList<MenuStorage> oldItems, IList<MenuStorage> newItems)
        {
            // When the old and new item counts differ, the whole replace event is ignored.
            if (oldItems.Count != newItems.Count)
            {
                return;
            }

            using (this.Storage.WaitToReadLock())
            {
                using (this.Children.BeginBulkOperation())
                {
                    for (int i = 0; i < oldItems.Count; i++)
                    {
                        var menuDM = this.FirstOrDefault(oldItems[i]);
                        if (menuDM == null)
                        {
                            continue;
                        }

                        // A pair is replaced only when the new item's position in Content equals
                        // the old child's position in Children.
                        var index = this.Storage.Content.IndexOf(newItems[i]);
                        if (index != this.Children.IndexOf(menuDM))
                        {
                            continue;
                        }

                        // The old child is deactivated and disposed before it leaves the list, so
                        // it stops taking part in activation.
                        menuDM.Deactivate();
                        menuDM.Dispose();

                        this.Children.Remove(menuDM);

                        MenuDM newMenuDM = new MenuDM(newItems[i], this);
                        // After the removal, an index equal to Children.Count means the replaced
                        // child was last, so the new one is appended instead of inserted.
                        if (index == this.Children.Count)
                        {
                            this.Children.Add(newMenuDM);
                        }
                        else
                        {
                            this.Children.Insert(index, newMenuDM);
                        }

                        if (this.IsActive)
                        {
                            newMenuDM.Activate();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Initialises the child menu models from the storage.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">Already initialised</exception>
        private void InitialiseChildren()
        {
            // This guard requires Children to be empty, which holds in the constructor and after
            // the Reset branch clears the list.
            if (this.Children.Count > 0)
            {
                throw new InvalidOperationException("Already initialised");
            }

            // Creates one MenuDM per storage item, in storage order, with this section as its
            // parent.
            foreach (var menu in this.Storage.Content)
            {
                this.Children.Add(new MenuDM(menu, this));
            }
        }

        /// <summary>
        /// Firsts the or default.
        /// </summary>
        /// <param name="storage">The storage.</param>
        /// <returns>The found <see cref="MenuDM"/> or <value>null</value> if none found.</returns>
        private MenuDM FirstOrDefault(MenuStorage storage)
        {
            // Returns the first child whose Storage equals the given item, or null when there is
            // none.
            return this.Children.FirstOrDefault(e => e.Storage == storage);
        }

        #endregion
    }
}
