using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Threading;






namespace BRANELOR.Cyrarex.Core
{
    #region MenuItem
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.branelor.com/2009/schemas/MenuKeywordMap")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.branelor.com/2009/schemas/MenuKeywordMap", IsNullable=false)]
    public class MenuItem
    {
        private byte menuIdField;

        private string itemField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public byte MenuId
        {
            get
            {
                return this.menuIdField;
            }
            set
            {
                this.menuIdField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Item
        {
            get
            {
                return this.itemField;
            }
            set
            {
                this.itemField = value;
            }
        }

        public MenuItem()
        {
        }

        public override bool Equals(object obj)
        {
            MenuItem cast = obj as MenuItem;
            if (cast == null) return false;

            if (cast.MenuId != this.MenuId) return false;
            if (cast.Item != this.Item) return false;
            
            return true;
        }

        public override int GetHashCode()
        {
            return this.MenuId ^ this.Item.GetHashCode();
        }

        public MenuItem(byte Id, string ItemName)
        {
            this.Item = ItemName;
            this.MenuId = Id;
        }






        internal bool Validate(int GenerationRuleNumber, string GenerationRuleName, Dictionary<byte, MenuDefinition> UsedMenus, List<string> Messages)
        {
            if (!UsedMenus.ContainsKey(MenuId))
            {
                Messages.Add(String.Format(Strings.ValidationMessage_GenerationRule_NonExistingMenuRef, GenerationRuleNumber, GenerationRuleName, MenuId));
                return false;
            }

            MenuDefinition menu = UsedMenus[this.MenuId];
            if (menu == null) return false;

            SlotDefinition item = menu.FindSlotByName(Item);
            if (item == null)
            {
                Messages.Add(String.Format(Strings.ValidationMessage_GenerationRule_NonExistingMenuItem, GenerationRuleNumber, GenerationRuleName, menu.Name, MenuId, Item));
                return false;
            }

            return true;
        }

        internal bool ValidateOptionValue(string OptionValue, int GenerationRuleNumber, string GenerationRuleName, Dictionary<byte, MenuDefinition> usedMenus, List<string> Messages)
        {
            if (!usedMenus.ContainsKey(MenuId)) return false;

            MenuDefinition menu = usedMenus[this.MenuId];
            if (menu == null) return false;

            SlotDefinition item = menu.FindSlotByName(Item);
            if (item == null) return false;

            bool bFound = false;
            if (item.OptionList != null)
            {
                foreach (OptionItem option in item.OptionList)
                {
                    if (option.Keyword == OptionValue)
                    {
                        bFound = true;
                        break;
                    }
                }
            }
            else
            {
                bFound = true;
            }

            if (!bFound)
            {
                Messages.Add(String.Format(Strings.ValidationMessage_GenerationRule_NonExistingMenuOptionValue, GenerationRuleNumber, GenerationRuleName, Item, menu.Name, MenuId, OptionValue));
                return false;
            }

            return true;
        }
    }
    #endregion MenuItem

    #region MenuStorage
    /// <summary>Defines contents of a single Menu and it's definition.</summary>
    [Serializable]
    [XmlRoot("Menu", Namespace = "", IsNullable = false)]
    [XmlType(AnonymousType = true)]
    public class MenuStorage : StorageContentBase<GuiFileStorage>, 
                               IStorageContainer<MenuStorageRow>
    {
        private ObservableStorageCollection<MenuStorageRow> _content = null;
        private ObservableStorageCollection<MenuStorageRow> _overflowContent = null;

        public MenuStorage()
        {
            // setup hierarchy        
            this._content = new ObservableStorageCollection<MenuStorageRow>(this);

            Locked = false;
        }

        public MenuStorage(MenuDefinition Definition) : this() 
        {
            this.MenuDefinition = Definition;

            // overflow
            if (this.MenuDefinition.Type == MenuDefinitionType.Item2D)
            {
                _overflowContent = new ObservableStorageCollection<MenuStorageRow>(this);
            }
        }

        [XmlElement("MenuDefinition")]
        public MenuDefinition MenuDefinition { get; set; }

        [XmlElement("Locked")]
        public bool Locked { get; set; }

        public ObservableStorageCollection<MenuStorageRow> OverflowContent
        {
            get { return _overflowContent; }
            set { _overflowContent = value; }
        }

        #region Topcontainer Changed

        protected override void OnTopContainerChanging(GuiFileStorage value)
        {
            if (this.TopContainer != null)
            {
                _content.CollectionChanged -= new System.Collections.Specialized.NotifyCollectionChangedEventHandler(OnContentCollectionChanged);
                TopContainer.ParametersChanged -= OnParametersChanged;
                TopContainer.DefinedItemsChanged -= OnDefinedItemsChanged;
                TopContainer.IsTemporaryChanged -= OnIsTemporaryChanged;
            }
        }

        protected override void OnTopContainerChanged()
        {
            Content.ForEach(p => p.UpdateTopContainer());

            if (this.TopContainer != null)
            {
                _content.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(OnContentCollectionChanged);
                TopContainer.ParametersChanged += OnParametersChanged;
                TopContainer.DefinedItemsChanged += OnDefinedItemsChanged;
                TopContainer.IsTemporaryChanged += OnIsTemporaryChanged;

                UpdateTooltip();
                UpdateHighlights();
            }
        }

        internal override void UpdateTopContainer()
        {
            if (this.Parent == null)
            {
                this.TopContainer = null;
                return;
            }

            GuiFileSectionStorage section = this.GetParent<GuiFileSectionStorage>();
            this.TopContainer = section.TopContainer;
        }

        void OnDefinedItemsChanged(object sender, EventArgs e)
        {
            this.UpdateHighlights();
        }

        void OnParametersChanged(object sender, EventArgs e)
        {
            this.UpdateTooltip();
        }

        void OnIsTemporaryChanged(object sender, EventArgs e)
        {
            this.UpdateTooltip();
            this.UpdateHighlights();
        }

        void OnContentCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this.UpdateHighlights();
        }
        #endregion Topcontainer Changed

        #region Row works
        public void InsertNewRow(int Index, params string[] Values)
        {
            using (WaitToWriteLock())
            {
                if (Index >= this.Content.Count)
                {
                    AddNewRow(Values);
                    return;
                }

                this.Content.Insert(Index, new MenuStorageRow());
                SetRow(Index, Values);
            }
        }

        public int AddNewRow(params string[] Values)
        {
            using (WaitToWriteLock())
            {
                int rowIndex = AddNewEmptyRow();
                SetRow(rowIndex, Values);
                return rowIndex;
            }
        }

        internal int AddNewEmptyRow()
        {
            this.Content.Add(new MenuStorageRow());
            return (this.Content.Count - 1);
        }

        private bool SetRow(int RowIndex, string[] Values)
        {
            if (RowIndex < 0 || RowIndex >= this.Content.Count) return false;
            this.Content[RowIndex].SetRow(Values);
            return true;
        }

        internal bool SetRowN(int RowIndex, Dictionary<string, EvaluatedValuePair> Values)
        {
            if (RowIndex >= this.Content.Count) return false;

            if (Values.Count != this.MenuDefinition.SlotCount)
            {
                return false;
            }

            for (int i = 0; i < this.MenuDefinition.SlotCount; i++)
            {
                string key = this.MenuDefinition.SlotDefinition[i].Name;
                if (Values.ContainsKey(key))
                {
                    Values[key].SetValue(this.Content[RowIndex].GetValueN(i));
                    Values[key].SetEvaluatedValue(this.Content[RowIndex].GetEvaluatedValueN(i));
                }
                else
                {
                    Values[key] = new EvaluatedValuePair(this.Content[RowIndex].GetValueN(i), this.Content[RowIndex].GetEvaluatedValueN(i));
                }
            }

            return true;
        }

        internal int GetRowNoN(string Key, string Value)
        {
            if (Key.Length < 1 || Value.Length < 1) return -1;

            for (int i = 0; i < this.Content.Count; i++)
            {
                string item;
                this.GetItemValue(i, Key, out item);
                if (Value.Equals(item, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }

            return -1;
        }

        internal int GetRowMatchN(int StartRow, string Key, string Value)
        {
            if (Key.Length < 1 || Value.Length < 1) return 0;

            for (int i = StartRow; i < this.Content.Count; i++)
            {
                string item;
                this.GetItemValue(i, Key, out item);
                if (item.Length > 0 && !Value.Equals(item, StringComparison.OrdinalIgnoreCase))
                {
                    return (i - StartRow);
                }
            }

            return (this.Content.Count - StartRow);
        }

        internal bool SetItemValue(string Item, string newValue, out bool RowAdded)
        {
            RowAdded = false;
            int itemNumber = this.MenuDefinition.FindSlotNumber(Item);
            if (itemNumber == -1)
            {
                return false;
            }

            int rowIndex = this.Content.Count - 1;
            bool isModified = rowIndex < 0;

            string tempValue;
            if (!isModified && GetItemValue(rowIndex, itemNumber, out tempValue)
                && tempValue != null && tempValue.Length > 0)
            {
                isModified = true;
            }

            if (isModified)
            {
                RowAdded = true;
                rowIndex = this.AddNewEmptyRow();
            }

            return SetItemValue(rowIndex, itemNumber, newValue);
        }

        private bool SetItemValue(int rowIndex, int itemNo, string value)
        {
            if (rowIndex >= this.Content.Count) return false;
            if (itemNo < 0) return false;

            this.Content[rowIndex].Content[itemNo].Value = value;
            return true;
        }

        internal bool GetItemValue(int rowIndex, string item, out string Value)
        {
            int itemNumber = this.MenuDefinition.FindSlotNumber(item);
            return GetItemValue(rowIndex, itemNumber, out Value);
        }

        private bool GetItemValue(int rowIndex, int itemNo, out string value)
        {
            value = string.Empty;
            if (itemNo < 0 || itemNo >= this.MenuDefinition.SlotCount) return false;
            if (rowIndex < 0 || rowIndex >= this.Content.Count) return false;
            value = this.Content[rowIndex].Content[itemNo].Value; 
            return true;
        }

        internal bool GetRowSlotNames(out string[] Names)
        {
            int slotCount = this.MenuDefinition.SlotCount;
            Names = new string[slotCount];
            for (int i = 0; i < slotCount; i++)
            {
                Names[i] = this.MenuDefinition.SlotDefinition[i].Name;
            }
            return true;
        }

        internal List<string> GetColumnData(string item)
        {
            int slotNumber = this.MenuDefinition.FindSlotNumber(item);
            if (slotNumber < 0 || slotNumber >= this.MenuDefinition.SlotCount) return null;

            List<string> result = new List<string>();
            foreach (MenuStorageRow row in this.Content)
            {
                result.Add(row.Content[slotNumber].EvaluatedValue);
            }
            
            if (result.Count <= 0)
                return null;
            
            return result;
        }

        internal List<string> GetColumnEvaluatedData(string item)
        {
            int slotNumber = this.MenuDefinition.FindSlotNumber(item);
            if (slotNumber < 0 || slotNumber >= this.MenuDefinition.SlotCount) return null;
            
            List<string> result = new List<string>();
            foreach (MenuStorageRow row in this.Content)
            {
                result.Add(row.Content[slotNumber].Value);
            }

            if (result.Count <= 0)
                return null;

            return result;
        }

        internal void SetItemMapped(int rowIndex, string item)
        {
            if (item.Length < 1) return;
            int itemNumber = this.MenuDefinition.FindSlotNumber(item);
            
            SetItemMapped(rowIndex, itemNumber);
        }

        private void SetItemMapped(int rowIndex, int itemNumber)
        {
            if (itemNumber < 0 || itemNumber >= this.MenuDefinition.SlotCount) return;
            if (rowIndex < 0 || rowIndex >= this.Content.Count) return;

            this.Content[rowIndex].Content[itemNumber].SetState(MenuItemStates.Mapped);
        }

        internal void ClearAllErrorStateToUnmapped()
        { 
            int slotCount = this.MenuDefinition.SlotCount;
            for (int rowIndex=0;rowIndex < this.Content.Count; rowIndex++)
            {
                for (int itemIndex = 0; itemIndex < slotCount; itemIndex++)
                {
                    if (this.Content[rowIndex].Content[itemIndex].EvaluatedValue != null && this.Content[rowIndex].Content[itemIndex].EvaluatedValue.Length > 0)
                    {
                        this.Content[rowIndex].Content[itemIndex].SetState(MenuItemStates.Unmapped);
                    }
                    else
                    {
                        this.Content[rowIndex].Content[itemIndex].SetState(MenuItemStates.Indeterminate);
                    }
                }
            }
        }

        #endregion Row works

        #region Serialization and data replacement

        public void Serialize(StreamWriter XMLStorageStream)
        {
            if (XMLStorageStream != null)
            {
                XmlSerializer xs = new XmlSerializer(typeof(Core.MenuStorage));
                using (base.WaitToReadLock())
                {
                    xs.Serialize(XMLStorageStream, this);
                }
            }
        }

        internal void ReplaceDataWith(MenuStorage source)
        {
            if (this.MenuDefinition.Type == MenuDefinitionType.Item1D)
            {
                // update in-place or replace all?
                if (this.Content.Count == 0)
                {
                    if (source.Content.Count != 0) this.Content.Add(source.Content[0]);
                    return;
                }
                else if (source.Content.Count == 0)
                {
                    this.Content[0].Content.ForEach(p => p.SetState(MenuItemStates.Unmapped));
                    return;
                }
                else    // all in place
                {
                    MenuStorageRow destRow = this.Content[0];
                    MenuStorageRow srcRow = source.Content[0];
                    for (int i = 0; i < MenuDefinition.SlotCount; i++)
                    {
                        if (srcRow.Content[i].Value != null && srcRow.Content[i].Value.Length > 0)
                        {
                            destRow.Content[i].Map(srcRow.Content[i]);
                        }
                        else if (destRow.Content[i].GetState() != MenuItemStates.Unmapped)
                        {
                            destRow.Content[i].SetState(MenuItemStates.Unmapped);
                        }
                    }
                    return;
                }
            }
            else if (this.MenuDefinition.Type == MenuDefinitionType.Item2D)
            {
                DifferenceEngine.DiffEngine de = new DifferenceEngine.DiffEngine();
                de.ProcessDiff(this.Content, source.Content, DifferenceEngine.DiffEngineLevel.SlowPerfect);
                System.Collections.ArrayList diffReport = de.DiffReport();

                int diffOffset = 0;
                foreach (DifferenceEngine.DiffResultSpan diffResultSpan in diffReport)
                {
                    switch (diffResultSpan.Status)
                    {
                        case DifferenceEngine.DiffResultSpanStatus.DeleteSource:
                            int index = diffResultSpan.SourceIndex + diffOffset;
                            for (int counter = 0; counter < diffResultSpan.Length; counter++)
                            {
                                if (index >= 0 && index < this.Content.Count) 
                                {
                                    diffOffset--;
                                    this.Content.RemoveAt(index);
                                }
                            }
                            break;
                        case DifferenceEngine.DiffResultSpanStatus.AddDestination:
                            for (int counter = diffResultSpan.DestIndex; counter < (diffResultSpan.DestIndex + diffResultSpan.Length); counter++)
                            {
                                if (counter >= 0 && counter <= this.Content.Count && counter < source.Content.Count) 
                                {
                                    diffOffset++;
                                    this.Content.Insert(counter, source.Content[counter]);
                                }
                            }
                            break;
                        case DifferenceEngine.DiffResultSpanStatus.Replace:
                            for (int counter = diffResultSpan.DestIndex; counter < (diffResultSpan.DestIndex+diffResultSpan.Length); counter++)
                            {
                                if (counter >= 0 && counter < this.Content.Count && counter < source.Content.Count)
                                {
                                    this.Content.RemoveAt(counter);
                                    this.Content.Insert(counter, source.Content[counter]);
                                }
                            }
                            break;
                        default: 
                            // Do nothing (Rows In Both Lists).
                            break;

                    }
                }
            }
            else
            {
            // send data only on Erase or Init
            SetContent(source.Content);
        }
        }

        internal bool HasUnmappedCells()
        {
            foreach (MenuStorageRow row in this.Content)
            {
                if (row.RowHasUnmappedCells()) return true;
            }

            return false;
        }

        internal void ClearUnmappedCellsInRowsAndMoveToOverflow()
        {
            List<MenuStorageRow> moveRows = new List<MenuStorageRow>();

            foreach (MenuStorageRow row in this.Content)
            {
                if (row.RowHasUnmappedCells())
                {
                    row.ClearUnmappedRowCells();
                    moveRows.Add(row);
                }
            }

            this.OverflowContent.InsertRange(0, moveRows);
            this.Content.Clear();
        }

        #endregion

        #region Content Property

        [XmlElement("Row")]
        public ObservableStorageCollection<MenuStorageRow> Content
        {
            get { return this._content; }
            set { this.SetContent(value); }
        }

        [XmlIgnore]
        public bool IsEmpty
        {
            get { return this.Content == null || this.Content.Count == 0; }
        }

        public void SetContent(IEnumerable<MenuStorageRow> newContent)
        {
            using (base.WaitToWriteLock())
            {
                this._content.RemoveRange(0);
                if (newContent != null) this._content.AddRange(newContent);
            }
        }

        protected override bool IsValidParent(IStorageContainer value)
        {
            return value is GuiFileSectionStorage;
        }

        #endregion

        #region Map support

        /// <summary>
        /// Loads the related items of a generation step from the row: each slot's value becomes the
        /// given name of its item (an empty value leaves the item unset). False past the last row.
        /// </summary>
        internal bool FillRelatedItemsFromRow(int rowIndex, Dictionary<string, MenuStorageHelper.RelatedItem> relatedItems)
        {
            if (rowIndex < 0 || rowIndex >= this.Content.Count)
            {
                return false;
            }
            for (int i = 0; i < this.MenuDefinition.SlotCount; i++)
            {
                string value = this.Content[rowIndex].GetValueN(i);
                relatedItems[this.MenuDefinition.SlotDefinition[i].Name] = string.IsNullOrEmpty(value)
                    ? new MenuStorageHelper.RelatedItem()
                    : new MenuStorageHelper.RelatedItem(value, string.Empty);
            }
            return true;
        }

        /// <summary>
        /// True when every row has an empty first (name) cell.
        /// </summary>
        internal bool HasEmptyNameCellsOnly()
        {
            return this.Content.All(row => string.IsNullOrEmpty(row.GetValueN(0)));
        }

        /// <summary>
        /// Removes the rows whose first (name) cell is empty.
        /// </summary>
        internal void RemoveEmptyNameCells()
        {
            foreach (MenuStorageRow row in this.Content.Where(r => string.IsNullOrEmpty(r.GetValueN(0))).ToList())
            {
                this.Content.Remove(row);
            }
        }

        /// <summary>
        /// Fills the empty cells of slots that have an option list with the slot's default.
        /// </summary>
        internal void MendMissingAggregators()
        {
            for (int i = 0; i < this.MenuDefinition.SlotCount; i++)
            {
                SlotDefinition slot = this.MenuDefinition.SlotDefinition[i];
                if (slot.OptionList == null || slot.Default == null)
                {
                    continue;
                }
                foreach (MenuStorageRow row in this.Content)
                {
                    if (string.IsNullOrEmpty(row.Content[i].Value))
                    {
                        row.Content[i].Value = slot.Default;
                    }
                }
            }
        }

        #endregion

        #region Tooltip and Highlighting

        private void UpdateTooltip()
        {
            using (WaitToReadLock())
            {
                // this implementaion only covers inDirectives and simular top containers
                if (!this.TopContainer.IsTemporary)
                {
                    foreach (MenuStorageRow row in this.Content)
                    {
                        foreach (MenuStorageRowItem cell in row.Content)
                        {
                            cell.UpdateTooltip();
                        }
                    }
                }
            }
        }

        private void UpdateHighlights()
        {
            using (WaitToReadLock())
            {
                // this implementaion only covers inDirectives and simular top containers
                if (!this.TopContainer.IsTemporary)
                {
                    foreach (MenuStorageRow row in this.Content)
                    {
                        foreach (MenuStorageRowItem cell in row.Content)
                        {
                            cell.UpdateHighLight();
                        }
                    }
                }
            }
        }
        #endregion Tooltip
    }

    #endregion MenuStorage

    #region OptionsMenu - Row (ItemRow, RowBase)
    [Serializable]
    [XmlRoot("Row", Namespace = "", IsNullable = false)]
    [XmlType(AnonymousType = true)]
    public class MenuStorageRow : StorageContentBase<GuiFileStorage>, 
                            IStorageContainer<MenuStorageRowItem>,
                            IComparable
    {
        private int _slotCount = 0;
        private MenuStorage _lastKnownParent = null;
        private ObservableStorageCollection<MenuStorageRowItem> _сontent = null;

        public MenuStorageRow()
        {
            // setup hierrachy
            // the cells come with the row's menu (SetupRow), or with the row read from a saved file
            this._сontent = new ObservableStorageCollection<MenuStorageRowItem>(this);
        }

        private void SetupRow(MenuDefinition md)
        {
            _сontent.UnLock();
            if (this.Content.Count == _slotCount)
            {
                // read from a saved file: the cells take their slots
                for (int i = 0; i < _slotCount; i++)
                {
                    this.Content[i].SetSlotDefinition(md.SlotDefinition[i]);
                }
            }
            else
            {
                for (int i = 0; i < _slotCount; i++)
                {
                    this.Content.Add(new MenuStorageRowItem(md.SlotDefinition[i]));
                }
            }
            _сontent.Lock();
        }

        [XmlElement("Item")]
        public ObservableStorageCollection<MenuStorageRowItem> Content
        {
            get { return this._сontent; }
            set { this.SetContent(value); }
        }

        [XmlIgnore]
        public bool IsEmpty
        {
            get { return this.Content == null || this.Content.Count == 0; }
        }

        public void SetContent(IEnumerable<MenuStorageRowItem> newContent)
        {
            using (WaitToWriteLock())
            {
                this._сontent.Clear();
                if (newContent != null) this._сontent.AddRange(newContent);
            }
        }

        protected override bool IsValidParent(IStorageContainer value)
        {
            return value is MenuStorage;
        }

        protected override void OnParentChanging(IStorageContainer value)
        {
            MenuStorage p = value as MenuStorage;

            // adding cells on first time
            if (_lastKnownParent == null)
            {
                _slotCount = p.MenuDefinition.SlotCount;
                using (WaitToWriteLock())
                {
                    SetupRow(p.MenuDefinition);
                }
            }
        
        }

        protected override void OnParentChanged()
        {
            _lastKnownParent = this.GetParent<MenuStorage>();
        }


        protected override void OnTopContainerChanged()
        {
            Content.ForEach(p => p.UpdateTopContainer());
        }

        internal override void UpdateTopContainer()
        {
            if (this.Parent == null)
            {
                this.TopContainer = null;
                return;
            }

            MenuStorage ms = this.GetParent<MenuStorage>();
            if (this.TopContainer != ms.TopContainer)
            {
                this.TopContainer = ms.TopContainer;
            }
        }
        internal int GetRowIndex()
        {
            MenuStorage ms = this.GetParent<MenuStorage>();
            if (ms != null)
            {
                return ms.Content.IndexOf(this);
            }

            return -1;
        }

        #region IComparable Members

        public int CompareTo(object obj)
        {
            MenuStorageRow mr = obj as MenuStorageRow;
            if (mr == null) return -1;

            MenuStorage ms = mr.GetParent<MenuStorage>();
            if (ms == null) return -1;

            MenuStorage ms2 = this.GetParent<MenuStorage>();
            if (ms2 == null) return -1;

            if (ms.MenuDefinition != ms2.MenuDefinition) return -1;

            for (int i = 0; i < this.Content.Count; i++)
            {
                if (this.Content[i].Value != mr.Content[i].Value) return -1;
            }

            return 0;
        }

        #endregion
        internal string GetValueN(int index)
        {
            if (index >= this._slotCount)
            {
                return null;
            }

            if (string.IsNullOrEmpty(Content[index].Value) && Content[index].DefaultValue != null)
            {
                return Content[index].DefaultValue;
            }

            return Content[index].Value;
        }

        internal string GetEvaluatedValueN(int index)
        {
            if (index >= this._slotCount)
            {
                return null;
            }

            if (string.IsNullOrEmpty(Content[index].Value) && Content[index].DefaultValue != null)
            {
                return Content[index].DefaultValue;
            }

            return Content[index].EvaluatedValue;
        }

        internal void SetRow(string[] values)
        {
            for (int i = 0; i < this._slotCount && i < values.Length; i++)
            {
                Content[i].Value = values[i];
            }
        }

        internal bool RowHasUnmappedCells()
        {
            foreach (MenuStorageRowItem cell in this.Content)
            {
                if (cell.GetState() == MenuItemStates.Unmapped) return true;
            }

            return false;
        }

        internal void ClearUnmappedRowCells()
        {
            foreach (MenuStorageRowItem cell in this.Content)
            {
                if (cell.GetState() != MenuItemStates.Unmapped) cell.Value = string.Empty;
            }
        
        }
    }
    #endregion OptionsMenu - Row (ItemRow, RowBase)
}
