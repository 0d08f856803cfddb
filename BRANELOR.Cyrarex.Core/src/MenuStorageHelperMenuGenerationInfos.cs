/*
 * Walks one menu's storage rows one at a time for the owning helper. Each loaded row fills a
 * dictionary of RelatedItem entries keyed by slot name, and consuming entries through
 * GetItemByMenuItem marks them in the storage and unsets them. Once every entry is consumed, the
 * next row loads and the helper re-evaluates its map params. A table menu finds its rows by key
 * and name to use, which another menu's row supplies through the helper. An end-level counter,
 * raised and lowered through the helper, stops a menu from advancing while another menu holds it.
 */
namespace BRANELOR.Cyrarex.Core
{
    using BRANELOR.Cyrarex.MathsParser;
    using System.Collections.Generic;

    /// <summary>
    /// Row-walk state for one menu: which row comes next, how many rows remain, and which items of
    /// the current row are still unconsumed.
    /// </summary>
    internal sealed class MenuStorageHelperMenuGenerationInfos
    {
        /// <summary>
        /// Back-reference used to re-evaluate map params after each load and to reach other menus'
        /// states; Clone rebinds it to the new helper.
        /// </summary>
        private MenuStorageHelper m_MenuStorageHelper;
        private MenuStorage m_MenuStorage;
        private byte m_MenuId;
        /// <summary>
        /// Rows loaded so far, counted from m_StorageRowFirstCurrentRowIndex. After a load the
        /// current row is at pointer - 1 + first index: for matching rows starting at 7, the first
        /// load leaves the pointer at 1, and consuming marks row 7.
        /// </summary>
        private int m_CurrentStorageRowPointer;
        private int m_MenuStorageRowCount;
        /// <summary>
        /// All content rows for a plain menu, the matching-row count for a located table, and 0 for
        /// a table whose rows were not found or never requested.
        /// </summary>
        private int m_NumberOfStorageRowToCreate;
        private string m_Key;
        private bool m_IsTable;
        /// <summary>
        /// Supplied by another menu's row; together with m_Key it selects this table's rows.
        /// </summary>
        private string m_NameToUse;
        private byte m_MenuIdUserForSelectedChild;
        /// <summary>
        /// Number of holds on this menu: TableReachesEnd adds one and DeEscalateTableEndState
        /// removes one.
        /// </summary>
        private int m_TableEndLevel;
        /// <summary>
        /// Absolute storage index of the first matching row; stays 0 for plain menus.
        /// </summary>
        private int m_StorageRowFirstCurrentRowIndex;
        /// <summary>
        /// One entry per slot name; an entry with an empty given name is unset or already consumed.
        /// </summary>
        private Dictionary<string, MenuStorageHelper.RelatedItem> m_RelatedItems;
        /// <summary>
        /// Set by the first consumption that leaves items in the row, and cleared when the row
        /// empties or the next row is requested.
        /// </summary>
        private bool m_RowRetrievalInProgress;

        /// <summary>
        /// Plain menu: m_Key stays null, so the table row lookup never succeeds for this state.
        /// </summary>
        public MenuStorageHelperMenuGenerationInfos(MenuStorageHelper menuStorageHelper, byte menuId, MenuStorage menuStorage)
        {
            this.Private_InitializeInstance(menuStorageHelper, menuId, menuStorage, false);
        }

        /// <summary>
        /// Table menu: the key names the column whose values are matched against the name to use.
        /// </summary>
        public MenuStorageHelperMenuGenerationInfos(MenuStorageHelper menuStorageHelper, byte menuId, MenuStorage menuStorage, string key)
        {
            this.Private_InitializeInstance(menuStorageHelper, menuId, menuStorage, true);
            this.m_Key = key;
            this.m_MenuIdUserForSelectedChild = 0;
        }

        private void Private_InitializeInstance(MenuStorageHelper menuStorageHelper, byte menuId, MenuStorage menuStorage, bool isTable)
        {
            this.m_MenuStorageHelper = menuStorageHelper;
            this.m_MenuStorage = menuStorage;
            this.m_MenuId = menuId;
            this.m_IsTable = isTable;
            this.m_StorageRowFirstCurrentRowIndex = 0;
            this.m_TableEndLevel = 0;
            this.m_MenuStorageRowCount = this.m_MenuStorage.MenuDefinition.SlotCount;
            string[] slotOrder = null;
            // Every slot starts with an empty RelatedItem, so nothing reads as generated until a
            // row is loaded.
            this.m_MenuStorage.GetRowSlotNames(out slotOrder);
            this.m_RelatedItems = new Dictionary<string, MenuStorageHelper.RelatedItem>();
            foreach (string slotName in slotOrder)
            {
                this.m_RelatedItems[slotName] = new MenuStorageHelper.RelatedItem();
            }
            this.m_CurrentStorageRowPointer = 0;
            // A table gets no rows until a parent sets the name to use and its matching rows are
            // located.
            if (this.m_IsTable)
            {
                this.m_NumberOfStorageRowToCreate = 0;
            }
            else
            {
                this.m_NumberOfStorageRowToCreate = this.m_MenuStorage.Content.Count;
            }
            this.m_RowRetrievalInProgress = false;
        }

        /// <summary>
        /// Slot names still unconsumed in the current row, in dictionary enumeration order.
        /// </summary>
        public List<string> Cache_GetGeneratedMenuItems()
        {
            List<string> list = new List<string>();
            foreach (KeyValuePair<string, MenuStorageHelper.RelatedItem> pair in this.m_RelatedItems)
            {
                if (pair.Value.IsSet())
                {
                    list.Add(pair.Key);
                }
            }
            return list;
        }

        /// <summary>
        /// Same selection as Cache_GetGeneratedMenuItems, wrapped as MenuItem values carrying this
        /// menu's id.
        /// </summary>
        public List<MenuItem> Cache_GetGeneratedMenuItemList()
        {
            List<MenuItem> list = new List<MenuItem>();
            foreach (KeyValuePair<string, MenuStorageHelper.RelatedItem> pair in this.m_RelatedItems)
            {
                if (pair.Value.IsSet())
                {
                    MenuItem item = new MenuItem(this.m_MenuId, pair.Key);
                    list.Add(item);
                }
            }
            return list;
        }

        /// <summary>
        /// While the end level is above zero, a parent row owns this table, so the call only
        /// reports whether rows remain and does not advance.
        /// </summary>
        internal bool CreateNextMenuStorageRow()
        {
            if (this.m_TableEndLevel > 0)
            {
                return !this.NoMoreStorageRowToCreate();
            }
            // Cleared before loading, so the new row's first consumption hands names on again.
            this.m_RowRetrievalInProgress = false;
            if (this.m_IsTable)
            {
                return this.CreateNextTableStorageRow(false);
            }
            return this.CreateStorageRow();
        }

        /// <summary>
        /// With reloadTableRows false, it keeps walking rows that were already located; true
        /// relocates them from the current name to use.
        /// </summary>
        private bool CreateNextTableStorageRow(bool reloadTableRows)
        {
            // Without both a key and a name to use, the table's rows cannot be located.
            if (string.IsNullOrEmpty(this.m_Key) || string.IsNullOrEmpty(this.m_NameToUse))
            {
                return false;
            }
            if (reloadTableRows)
            {
                // Row positions are counted from the first matching row. A result of -1 means
                // there are no matching rows, and the table yields nothing.
                this.m_StorageRowFirstCurrentRowIndex = this.m_MenuStorage.GetRowNoN(this.m_Key, this.m_NameToUse);
                if (this.m_StorageRowFirstCurrentRowIndex == -1)
                {
                    this.m_NumberOfStorageRowToCreate = 0;
                }
                else
                {
                    this.m_CurrentStorageRowPointer = 0;
                    // Counts the matching rows from the first match. The pointer is reset only
                    // when a match exists.
                    this.m_NumberOfStorageRowToCreate = this.m_MenuStorage.GetRowMatchN(this.m_StorageRowFirstCurrentRowIndex, this.m_Key, this.m_NameToUse);
                }
            }
            return this.CreateStorageRow();
        }

        private bool CreateStorageRow()
        {
            if (!this.StorageRowCanBeCreated())
            {
                return false;
            }
            // Fills the entries from the absolute row pointer + first index before the pointer
            // moves; its return value is not used.
            this.SetSlotDefinitionForCurrentStorageRow();
            // The pointer is moved past the loaded row, so the current row sits at pointer minus
            // 1, which is the index that consuming relies on.
            this.m_CurrentStorageRowPointer++;
            // Runs after the load so map params see the new row's items.
            this.m_MenuStorageHelper.EvaluateAllMapParams();
            // Returns false when the row just loaded is the last one. With 3 rows, calls leave the
            // pointer at 1, 2, 3 and return true, true, false.
            return !this.NoMoreStorageRowToCreate();
        }

        /// <summary>
        /// Example with 2 rows: pointer 1 gives true; pointer 2 gives true while items remain and
        /// false once all are consumed.
        /// </summary>
        internal bool StorageRowCanBeCreated()
        {
            if (this.m_NumberOfStorageRowToCreate == 0)
            {
                return false;
            }
            if (this.m_CurrentStorageRowPointer < this.m_NumberOfStorageRowToCreate)
            {
                return true;
            }
            // When the pointer equals the count, the last row is loaded but may still hold
            // unconsumed items.
            return ((this.m_CurrentStorageRowPointer == this.m_NumberOfStorageRowToCreate) && !this.HasNoGeneratedMenuItem());
        }

        private bool SetSlotDefinitionForCurrentStorageRow()
        {
            return this.m_MenuStorage.FillRelatedItemsFromRow(this.m_CurrentStorageRowPointer + this.m_StorageRowFirstCurrentRowIndex, this.m_RelatedItems);
        }

        private bool NoMoreStorageRowToCreate() =>
            ((this.m_NumberOfStorageRowToCreate - this.m_CurrentStorageRowPointer) <= 0);

        private bool HasNoGeneratedMenuItem()
        {
            foreach (KeyValuePair<string, MenuStorageHelper.RelatedItem> pair in this.m_RelatedItems)
            {
                if (pair.Value.IsSet())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Stores menuId and raises that menu's end level, not this one's, through the helper.
        /// While the level is above zero, that menu's CreateNextMenuStorageRow does not advance. It
        /// is lowered when this table consumes its last row.
        /// </summary>
        internal void SetSelectedChildMenu(byte menuId)
        {
            this.m_MenuIdUserForSelectedChild = menuId;
            this.m_MenuStorageHelper.TableReachesEnd(menuId);
        }

        internal MenuStorageHelperMenuGenerationInfos Clone(MenuStorageHelper parentMenuStorageHelper)
        {
            // The plain constructor is used, but m_IsTable, m_Key and the name to use are copied
            // below, so a table clone keeps its table behaviour.
            MenuStorageHelperMenuGenerationInfos infos = new MenuStorageHelperMenuGenerationInfos(parentMenuStorageHelper, this.m_MenuId, this.m_MenuStorage);
            infos.m_CurrentStorageRowPointer = this.m_CurrentStorageRowPointer;
            infos.m_StorageRowFirstCurrentRowIndex = this.m_StorageRowFirstCurrentRowIndex;
            infos.m_NumberOfStorageRowToCreate = this.m_NumberOfStorageRowToCreate;
            infos.m_TableEndLevel = this.m_TableEndLevel;
            // Entries are copied one by one so consuming on the clone leaves this state intact.
            // m_MenuStorage is shared, so SetItemMapped marks made by either state affect both.
            infos.m_RelatedItems = new Dictionary<string, MenuStorageHelper.RelatedItem>();
            foreach (KeyValuePair<string, MenuStorageHelper.RelatedItem> pair in this.m_RelatedItems)
            {
                infos.m_RelatedItems[pair.Key] = pair.Value.Clone();
            }
            infos.m_IsTable = this.m_IsTable;
            infos.m_Key = this.m_Key;
            infos.m_NameToUse = this.m_NameToUse;
            infos.m_MenuIdUserForSelectedChild = this.m_MenuIdUserForSelectedChild;
            infos.m_RowRetrievalInProgress = this.m_RowRetrievalInProgress;
            return infos;
        }

        /// <summary>
        /// Either way the slot reads as unset afterwards; an unknown slot is added as an empty
        /// entry.
        /// </summary>
        private void RemoveItemNoLongerAvailable(string key)
        {
            if (this.m_RelatedItems.ContainsKey(key))
            {
                this.m_RelatedItems[key].Unset();
            }
            else
            {
                this.m_RelatedItems[key] = new MenuStorageHelper.RelatedItem();
            }
        }

        internal bool IsTable()
        {
            return this.m_IsTable;
        }

        /// <summary>
        /// Relocates the rows and loads the first match at once; this path does not check
        /// m_TableEndLevel.
        /// </summary>
        internal void SetUsedNameForCurrentRow(string usedName)
        {
            this.m_NameToUse = usedName;
            this.CreateNextTableStorageRow(true);
        }

        /// <summary>
        /// Returns a copy taken before consumption, so the caller still sees the given name after
        /// the entry is unset. Returns null for an unknown slot.
        /// </summary>
        internal MenuStorageHelper.RelatedItem GetItemByMenuItem(string menuItem, bool consumeItem)
        {
            MenuStorageHelper.RelatedItem item = null;
            if (this.m_RelatedItems.ContainsKey(menuItem))
            {
                item = this.m_RelatedItems[menuItem].Clone();
                if (consumeItem)
                {
                    // Marks the current row in the storage, using the pointer - 1 + first index
                    // rule.
                    this.m_MenuStorage.SetItemMapped(this.m_CurrentStorageRowPointer - 1 + this.m_StorageRowFirstCurrentRowIndex, menuItem);
                    this.RemoveItemNoLongerAvailable(menuItem);
                    // Once the last item of the row is consumed, the next row loads. If this was
                    // the last row, the child table it fed is released.
                    if (this.HasNoGeneratedMenuItem())
                    {
                        this.m_RowRetrievalInProgress = false;
                        if (this.NoMoreStorageRowToCreate())
                        {
                            if (this.m_IsTable && (this.m_MenuIdUserForSelectedChild > 0))
                            {
                                // Releases the hold this table placed through
                                // SetSelectedChildMenu.
                                this.m_MenuStorageHelper.DeEscalateTableEndState(this.m_MenuIdUserForSelectedChild);
                            }
                        }
                        else
                        {
                            this.CreateNextMenuStorageRow();
                        }
                    }
                    else
                    {
                        // Only the first consumption from a row hands names on to the child
                        // tables, which avoids reloading them for every item.
                        bool firstConsumptionFromRow = !this.m_RowRetrievalInProgress;
                        this.m_RowRetrievalInProgress = true;
                        if (firstConsumptionFromRow)
                        {
                            // The given name comes from the copy, because the entry in
                            // m_RelatedItems is already unset.
                            this.m_MenuStorageHelper.SetItemForGenerationAndEmptyRelated(this.m_MenuId, this.m_RelatedItems, item.GetGivenName(), menuItem);
                        }
                    }
                }
            }
            return item;
        }

        /// <summary>
        /// Writes the same value as both given and used name, so a consumed slot becomes set again;
        /// an unknown slot is added.
        /// </summary>
        internal void SetUsedName(string menuItem, string usedName)
        {
            if (this.m_RelatedItems.ContainsKey(menuItem))
            {
                this.m_RelatedItems[menuItem].SetGivenName(usedName);
                this.m_RelatedItems[menuItem].SetUsedName(usedName);
            }
            else
            {
                this.m_RelatedItems[menuItem] = new MenuStorageHelper.RelatedItem(usedName, usedName);
            }
        }

        /// <summary>
        /// Does not use the row pointer; the column data comes straight from the storage.
        /// </summary>
        internal List<string> Cache_GetStorageRowMenuItemParams(string menuItem)
        {
            return this.m_MenuStorage.GetColumnData(menuItem);
        }

        internal bool StorageRowRetrievalIsInProgress()
        {
            return this.m_RowRetrievalInProgress;
        }

        internal void TableReachesEnd()
        {
            this.m_TableEndLevel++;
        }

        /// <summary>
        /// The child moves to its next row only when no parent holds it and all of its current
        /// items are consumed.
        /// </summary>
        internal void DeEscalateTableEndState()
        {
            // After the level drops, an emptied current row moves on at once instead of waiting
            // for another consumption.
            this.m_TableEndLevel--;
            if ((this.m_TableEndLevel < 1) && this.HasNoGeneratedMenuItem())
            {
                this.CreateNextMenuStorageRow();
            }
        }
    }
}
