#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using BRANELOR.Cyrarex.Core;
using BRANELOR.Cyrarex.Util;
using BRANELOR.Cyrarex.Util.Diagnostics;
using BRANELOR.Cyrarex.Resources;
using BRANELOR.Cyrarex.Core.DataConversion;
using BRANELOR.Cyrarex.Controls.Wizard;
using BRANELOR.Cyrarex.Controls;
using BRANELOR.Cyrarex.Units;

#endregion

namespace BRANELOR.Cyrarex.DataModels
    {
    /// <summary>
    /// Provides a data model class for a <see cref="MenuStorage"/> object.
    /// </summary>
    public class MenuDM : HierarchicalDataModel<MenuDocumentSectionDM, MenuRowDM>
        {
        #region Constructor

        public MenuDM(MenuStorage storage, MenuDocumentSectionDM parentSection)
            : base(parentSection)
            {
            Storage = storage;

            // The read lock keeps storage rows from changing while the child models are built and
            // the handler is attached. This way no row change is missed or duplicated.
            using (Storage.WaitToReadLock())
                {
                Init_Children();

                Storage.Content.CollectionChanged +=
                    Collection_CollectionChanged;
                }

            // One column model is made for each slot definition, and its position becomes the
            // column's value index.
            Columns = new ReadOnlyCollection<MenuColumnDM>(
                Storage.MenuDefinition.SlotDefinition
                .Select(Convert_SlotDefinitionToMenuColumnDM).ToList());

            State = ModelStates.Valid;
            }

        #endregion

        #region Protected methods

        protected override void OnActivating()
            {
            foreach (MenuRowDM row in Children)
                {
                if (row != null)
                    {
                    // Rows added through AddRow or InsertRow get their parent set there. It is set
                    // again here before activation so every row refers to this menu.
                    row.Parent = this;
                    row.Activate();
                    }
                }
            }
        protected override void OnDeactivated()
            {
            foreach (MenuRowDM row in Children)
                {
                if (row != null)
                    {
                    row.Deactivate();
                    }
                }
            }

        protected override void OnClearDirtyFlag()
            {
            // is a combination of DataModel and table, which already 
            // handle their own
            //
            }

        protected override void OnDispose()
            {
            // Change detection is switched off first so that tearing down rows and columns does
            // not mark the model dirty.
            EnableChangeDetection = false;

            // The storage handler is detached before the children are disposed, so storage changes
            // cannot rebuild rows while they are being torn down.
            Storage.Content.CollectionChanged -=
                Collection_CollectionChanged;

            Deactivate();

            Children.ForEach(inst => inst.Dispose());
            Children.Clear();

            foreach (MenuColumnDM column in Columns)
                {
                column.Dispose();
                }

            State = ModelStates.Invalid;
            }

        #endregion


        public MenuStorage Storage
            {
            get; 
            private set;
            }

        public ReadOnlyCollection<MenuColumnDM> Columns
            {
            get;
            private set;
            }

        public string Title
            {
            get
                {
                return Storage.MenuDefinition.Title;
                }
            }

        public string Name
            {
            get
                {
                return Storage.MenuDefinition.Name;
                }
            }

        public MenuTypes MenuType
            {
            get
                {
                switch (Storage.MenuDefinition.Type)
                    {
                    case MenuDefinitionType.Grid:
                        {
                        // A matrix-type definition counts as a matrix only with exactly three
                        // slots; any other slot count is shown as a grid.
                        return (Storage.MenuDefinition.SlotCount == SLOT_COUNT_FOR_MATRIX ?
                            MenuTypes.Matrix :
                            MenuTypes.Grid);
                        }

                    case MenuDefinitionType.Item1D:
                        {
                        return MenuTypes.List;
                        }

                    case MenuDefinitionType.Item2D:
                    default:
                        {
                        return MenuTypes.Default;
                        }
                    }
                }
            }

        public const string PropIsReadOnly = "IsReadOnly";

        /// <summary>
        /// Gets a value indicating whether or not the data model is 
        /// intended for a read-only view.
        /// </summary>
        public Boolean IsReadOnly
            {
            get
                {
                // A locked storage is what makes the view read-only.
                return Storage.Locked;
                }
            }

        /// <summary>
        /// Occurs when a row is created, removed, or moved.
        /// </summary>
        public event EventHandler RowsChanged;

        /// <summary>
        /// Creates a new row at a given index with the provided values and 
        /// schedules the displayed values to be refreshed based on the new 
        /// row.  The row will be inserted at index, pushing the existing row 
        /// at that location down one spot and the row at index-1 up by one spot.
        /// </summary>
        /// <param name="index">Index at which to insert the new row.</param>
        /// <param name="values">Array of the values to add to the new menu row.</param>
        public void CreateRowAt(int index, string[] values)
            {
            using (Storage.WaitToWriteLock())
                {
                // Smart characters are replaced in every value before it is stored. A null element
                // in values would throw here.
                values = (from value in values
                          select value.ReplaceSmartCharacters()).ToArray();

                // The model does not add the row model itself. The storage's collection-changed
                // event adds it through Init_NewRows.
                Storage.InsertNewRow(index, values);
                IsDirty = true;
                }
            }

        /// <summary>
        /// Adds a menu row with the provided values to the end of the menu 
        /// data model.
        /// </summary>
        /// <param name="values">Array of the values to add to the new menu row.</param>
        public void AddRow(string[] values)
            {
            using (Storage.WaitToWriteLock())
                {
                values = values.Select(e => e.ReplaceSmartCharacters()).ToArray();
                Storage.AddNewRow(values);
                IsDirty = true;
                }
            }

        /// <summary>
        /// Adds the specified <see cref="MenuRowDM"/> to the end of the menu 
        /// data model.
        /// </summary>
        /// <param name="row">
        /// <see cref="MenuRowDM"/> to insert to the end of the menu data model.
        /// </param>
        public void AddRow(MenuRowDM row)
            {
            // The access monitor marks this change as made by the model, so
            // Collection_CollectionChanged ignores the storage event and the row model is not
            // added twice. Storage and children are updated in the same order, which keeps them
            // aligned by index.
            using (Storage.WaitToWriteLock())
                using (m_SortHelper.StartAccess())
                    {
                    Storage.Content.Add(row.GetStorage());
                    Children.Add(row);
                    row.Parent = this;
                    IsDirty = true;
                    }
            }

        /// <summary>
        /// Inserts an existing <see cref="MenuRowDM"/> into the specified 
        /// <paramref name="index"/>.
        /// </summary>
        /// <param name="index">Index at which to insert the row.</param>
        /// <param name="row">The <see cref="MenuRowDM"/> to insert.</param>
        public void InsertRow(int index, MenuRowDM row)
            {
            // Any index from 0 to Children.Count is accepted, the last meaning append. Anything
            // outside that range is ignored without notice.
            if (index < 0 || 
                index > Children.Count)
                {
                return;
                }

            using (Storage.WaitToWriteLock())
                using (m_SortHelper.StartAccess())
                    {
                    Storage.Content.Insert(index, row.GetStorage());
                    Children.Insert(index, row);
                    row.Parent = this;
                    IsDirty = true;
                    }
            }

        /// <summary>
        /// Removes a row from the menu.
        /// </summary>
        /// <param name="row">Row to remove</param>
        public void RemoveRow(MenuRowDM row)
            {
            using (Storage.WaitToWriteLock())
                {
                // The row is deactivated at once, and its disposal and removal from Children
                // happen through the storage remove event in Dispose_HistoricRows.
                row.Deactivate();
                Storage.Content.Remove(row.GetStorage());
                IsDirty = true;
                }
            }

        public void RemoveRows(IEnumerable<MenuRowDM> rows)
            {
            using (Storage.WaitToWriteLock())
                {
                // The sequence is copied first so that removing rows from storage cannot change
                // what is being enumerated.
                foreach (MenuRowDM row in rows.ToList())
                    {
                    row.Deactivate();
                    Storage.Content.Remove(row.GetStorage());
                    }
                IsDirty = true;
                }
            }

        /// <summary>
        /// Moves a row from its current location to a new index.  Has no effect 
        /// if the row does not exist in the model's row storage.
        /// </summary>
        /// <param name="row">Row to move.</param>
        /// <param name="newIndex">New index to place the row in.</param>
        /// <exception cref="UnauthorizedAccessException">
        /// <para>
        /// Object is not reserved to the calling thread.
        /// </para>
        /// <para>-or-</para>
        /// <para>
        /// Caller was not granted access.
        /// </para>
        /// </exception>
        public void MoveRow(MenuRowDM row, int newIndex)
            {
            using (Storage.WaitToWriteLock())
                {
                // A row not in storage gives -1 and nothing moves. The new index itself is not
                // range-checked here.
                int originalIndex = Storage.Content.IndexOf(row.GetStorage());

                if (originalIndex != -1)
                    {
                    Storage.Content.Move(originalIndex, newIndex);
                    IsDirty = true;
                    }
                }
            }

        /// <summary>
        /// Converts from a <see cref="SlotDefinition"/> to a <see cref="MenuColumnDM"/>.
        /// </summary>
        /// <param name="slot"><see cref="SlotDefinition"/> to use.</param>
        /// <param name="index">Index of the column in the parent row.</param>
        /// <returns>The <see cref="MenuColumnDM"/> created.</returns>
        private MenuColumnDM Convert_SlotDefinitionToMenuColumnDM(
            SlotDefinition slot, int index)
            {
            return new MenuColumnDM(Storage, index);
            }

        #region Private Methods

        /// <summary>
        /// Method to handle the CollectionChanged event.
        /// </summary>
        /// <param name="sender">Object that sent the event.</param>
        /// <param name="e">Event details.</param>
        private void Collection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
            // Changes made while the monitor is held were already applied to Children by the
            // caller.
            if(m_SortHelper.IsBusy)
                {
                return;
                }

            switch (e.Action)
                {
                case NotifyCollectionChangedAction.Add:
                    {
                    Init_NewRows(e.NewItems.OfType<MenuStorageRow>());
                    }
                    break;

                case NotifyCollectionChangedAction.Move:
                    {
                    // The move is passed on as a distance, meaning new start minus old start, and
                    // each moved row is shifted back by that amount in OrderRows.
                    OrderRows(e.OldItems.OfType<MenuStorageRow>(),
                              e.NewStartingIndex  - e.OldStartingIndex);
                    }
                    break;

                case NotifyCollectionChangedAction.Remove:
                    {
                    Dispose_HistoricRows(e.OldItems.OfType<MenuStorageRow>());
                    }
                    break;

                case NotifyCollectionChangedAction.Replace:
                    {
                    Replace_Rows(e.OldItems.OfType<MenuStorageRow>().ToList(), 
                                 e.NewItems.OfType<MenuStorageRow>().ToList());
                    }
                    break;

                case NotifyCollectionChangedAction.Reset:
                    {
                    // A reset rebuilds all row models from storage. Init_Children requires
                    // Children to be empty, so the clear must come first.
                    using (Storage.WaitToReadLock())
                        using (Children.BeginBulkOperation(false))
                            {
                            Children.ForEach(inst => { inst.Deactivate(); inst.Dispose(); });
                            Children.Clear();

                            Init_Children();

                            if (IsActive)
                                {
                                Children.ForEach(inst => inst.Activate());
                                }
                            }
                    }
                    break;
                }

            // The event is raised for every storage change that is not ignored above, including
            // replacements and resets.
            SendEvent(RowsChanged);
            }

        /// <summary>
        /// Initializes the children for the menu data model.
        /// </summary>
        private void Init_Children()
            {
            // Building on top of existing rows would duplicate them, so a non-empty list is
            // treated as a misuse.
            if (0 < Children.Count)
                {
                throw new InvalidOperationException(DataModels_Resources.InitChildDataModel_NonEmptyTable);
                }

            foreach (MenuStorageRow row in Storage.Content)
                {
                Children.Add(new MenuRowDM(row, this));
                }
            }

        /// <summary>
        /// Initializes new <see cref="MenuRowDM"/>s for some new 
        /// <see cref="MenuStorageRow"/>s.
        /// </summary>
        /// <param name="rows">New <see cref="MenuStorageRow"/>s that need 
        /// <see cref="MenuRowDM"/>s created.</param>
        private void Init_NewRows(IEnumerable<MenuStorageRow> rows)
            {
            using (Storage.WaitToReadLock())
                using (Children.BeginBulkOperation(false))
                    {
                    foreach (MenuStorageRow row in rows)
                        {
                        // Each new row takes its position from storage rather than from the event,
                        // because storage has already changed. Rows whose position would leave a
                        // gap in Children are skipped.
                        int index = Storage.Content.IndexOf(row);

                        if (index >= 0 && index <= Children.Count)
                            {
                            MenuRowDM newRowDM = new MenuRowDM(row, this);

                            if (index == Children.Count)
                                {
                                Children.Add(newRowDM);
                                }
                            else
                                {
                                Children.Insert(index, newRowDM);
                                }

                            if (IsActive)
                                {
                                newRowDM.Activate();
                                }
                            }
                        }
                    }
            }

        /// <summary>
        /// Moves existing rows to new positions.
        /// </summary>
        /// <param name="rows">Rows to move.</param>
        /// <param name="delta">Num of spots for which to move the rows.</param>
        private void OrderRows(IEnumerable<MenuStorageRow> rows, int delta)
            {
            using (Storage.WaitToReadLock())
                using (Children.BeginBulkOperation(false))
                    {
                    foreach (MenuStorageRow row in rows)
                        {
                        int index = Storage.Content.IndexOf(row);
                        // For example, a row now at storage index 5 with a distance of 2 came from
                        // index 3, so the child at 3 is moved to 5. The move is skipped unless
                        // both indices fall inside Children.
                        int oldIndex = index - delta;

                        if (oldIndex >= 0 && oldIndex < Children.Count &&
                            index >= 0 && index < Children.Count)
                            {
                            Children.Move(index - delta, index);
                            }
                        }
                    }
            }

        /// <summary>
        /// Disposes of rows that are no longer used.
        /// </summary>
        /// <param name="rows">Rows to dispose</param>
        private void Dispose_HistoricRows(IEnumerable<MenuStorageRow> rows)
            {
            using (Storage.WaitToReadLock())
                using (Children.BeginBulkOperation(false))
                    {
                    foreach (MenuStorageRow row in rows)
                        {
                        // Storage rows without a row model, such as ones never built, are ignored.
                        MenuRowDM existingRow = GetChild(row);

                        if (existingRow != null)
                            {
                            existingRow.Deactivate();
                            existingRow.Dispose();
                            Children.Remove(existingRow);
                            }
                        }
                    }
            }

        /// <summary>
        /// Replaces a row that is being modified directly through the 
        /// storage object.  
        /// </summary>
        /// <param name="oldRows">
        /// <see cref="MenuStorageRow"/>s that have to be replaced.
        /// </param>
        /// <param name="newRows">
        /// <see cref="MenuStorageRow"/>s with which to replace the rows in 
        /// <paramref name="oldRows"/>.
        /// </param>
        private void Replace_Rows(IList<MenuStorageRow> oldRows, IList<MenuStorageRow> newRows)
            {
            // Lists of unequal length cannot be paired by position, so the whole replacement is
            // ignored.
            if (oldRows.Count != newRows.Count)
                {
                return;
                }

            using (Storage.WaitToReadLock())
                using (Children.BeginBulkOperation(false))
                    {
                    for (int i = 0; i < oldRows.Count; i++)
                        {
                        MenuRowDM existingDM = GetChild(oldRows[i]);

                        if (existingDM != null)
                            {
                            int index = Storage.Content.IndexOf(newRows[i]);

                            // The storage index of the new row was read before the old model is
                            // removed. Matching it against the old model's position means the
                            // inserted model takes the same slot.
                            if (index == Children.IndexOf(existingDM)) //only if they are still in the same place
                                {
                                existingDM.Deactivate();
                                existingDM.Dispose();
                                Children.Remove(existingDM);

                                MenuRowDM dmToAdd = new MenuRowDM(newRows[i], this);
                                // we've already done range checking
                                //
                                if (index == Children.Count)
                                    {
                                    Children.Add(dmToAdd);
                                    }
                                else
                                    {
                                    Children.Insert(index, dmToAdd);
                                    }

                                if (IsActive)
                                    {
                                    dmToAdd.Activate();
                                    }
                                }
                            }
                        }
                    }
            }

        /// <summary>
        /// Searches through <see cref="MenuRowDM"/>s to find one that exposes 
        /// the indicated <see cref="MenuStorageRow"/> data object.
        /// </summary>
        /// <param name="storage">
        /// <see cref="MenuStorageRow"/> object to find.
        /// </param>
        /// <returns>
        /// <para>
        /// The existing <see cref="MenuRowDM"/> that exposes the indicated 
        /// <see cref="MenuStorageRow"/>, if it exists.
        /// </para>
        /// <para>-or-</para>
        /// <para>
        /// <see langword="null"/> if no such <see cref="MenuRowDM"/> exists.
        /// </para>
        /// </returns>
        private MenuRowDM GetChild(MenuStorageRow storage)
            {
            var storageToFind = storage;
            // Rows are matched by reference to their storage object, not by their values.
            return Children.FirstOrDefault(inst => storageToFind == inst.GetStorage());
            }

        #endregion

        public string GetHelpFilePath()
            {
            return Storage.MenuDefinition.GetHelpFilePath();
            }

        private const int SLOT_COUNT_FOR_MATRIX = 3;
        /// <summary>
        /// Passed true, the access monitor tracks changes that this model makes to storage itself.
        /// Collection_CollectionChanged checks it to skip them.
        /// </summary>
        private AccessMonitor m_SortHelper = new AccessMonitor(true);

        }
    }
