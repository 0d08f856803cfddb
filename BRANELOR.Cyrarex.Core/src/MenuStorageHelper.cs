/*
 * Tracks generation progress per menu for one keyword section and generation rule. The constructor
 * builds one MenuStorageHelperMenuGenerationInfos per menu id and then creates the first storage
 * row for each non-table menu. Maps then query it for given and used names, parameter lists and
 * row lookups. They can also append keyword matrices that are handed back one line at a time and
 * dropped after the last line. Clone copies the per-menu infos and the pointer, matrix and
 * parameter caches so a branch can proceed independently, while the menu storages, read-only
 * flags, named tables and variables dictionaries stay shared with the source.
 */
namespace BRANELOR.Cyrarex.Core
{
    using BRANELOR.Cyrarex.MathsParser;
    using BRANELOR.Cyrarex.Util;
    using System;
    using System.Collections.Generic;

    internal sealed class MenuStorageHelper : MenuStorageHelperBase
    {
        private Dictionary<byte, MenuStorage> m_MenusByMenuId;
        /// <summary>
        /// IsInProgress and CloneAndEmptyInactiveTables index this directly, so it needs an entry
        /// for every menu id in the storages, or a KeyNotFoundException is thrown.
        /// </summary>
        private Dictionary<byte, bool> menuIsReadOnly;
        private Dictionary<byte, MenuStorageHelperMenuGenerationInfos> m_GenerationInfosByMenuId;
        private KeywordFileSectionSyntax keywordSection;
        private GenerationRule m_GenerationRule;
        /// <summary>
        /// These three caches are kept in step by keyword. The pointer holds the index of the next
        /// matrix row to return, and all three entries are removed together once the last row has
        /// been read.
        /// </summary>
        private Dictionary<KeywordItem, double[,]> m_Cache_MapKeywords_Matrix;
        private Dictionary<KeywordItem, string[,]> m_Cache_MapKeywords_MatrixString;
        private Dictionary<KeywordItem, int> m_Cache_MapKeywords_MatrixPointer;

        /// <summary>
        /// Infos for every menu are created before any storage row is made, so all menus are
        /// registered by the time the rows for the non-table menus are created.
        /// </summary>
        public MenuStorageHelper(Dictionary<byte, MenuStorage> menuStorages, Dictionary<byte, bool> readOnly, List<MapNamedTable> mapNamedTables, MapParam[] mapParams, KeywordFileSectionSyntax section, GenerationRule generationRule, Dictionary<string, EqValue> mapVars) : base(mapParams, MappingDirection.Generation, mapNamedTables, mapVars)
        {
            this.m_MenusByMenuId = menuStorages;
            this.menuIsReadOnly = readOnly;
            this.SetKeywordSection(section);
            this.m_GenerationRule = generationRule;
            this.m_GenerationInfosByMenuId = new Dictionary<byte, MenuStorageHelperMenuGenerationInfos>();
            foreach (byte menuId in menuStorages.Keys)
            {
                MenuStorageHelperMenuGenerationInfos infos;
                if (this.IsMenuTable(menuId))
                {
                    // A table menu's infos also receive the item name of the first named table
                    // whose table item lies in this menu.
                    string item = this.GetTableItemForMenuId(menuId).Item;
                    infos = new MenuStorageHelperMenuGenerationInfos(this, menuId, menuStorages[menuId], item);
                }
                else
                {
                    infos = new MenuStorageHelperMenuGenerationInfos(this, menuId, menuStorages[menuId]);
                }
                this.m_GenerationInfosByMenuId.Add(menuId, infos);
            }
            foreach (byte menuId in this.m_GenerationInfosByMenuId.Keys)
            {
                if (!this.IsMenuTable(menuId))
                {
                    this.CreateNextMenuStorageRow(menuId);
                }
            }
            this.m_Cache_MapKeywords_Matrix = new Dictionary<KeywordItem, double[,]>();
            this.m_Cache_MapKeywords_MatrixString = new Dictionary<KeywordItem, string[,]>();
            this.m_Cache_MapKeywords_MatrixPointer = new Dictionary<KeywordItem, int>();
        }

        public KeywordFileSectionSyntax GetKeywordSection()
        {
            return this.keywordSection;
        }

        private void SetKeywordSection(KeywordFileSectionSyntax section)
        {
            this.keywordSection = section;
        }

        /// <summary>
        /// Returns one list of generated item names per menu id, built fresh on each call.
        /// </summary>
        public Dictionary<byte, List<string>> Cache_GetGeneratedMenuItemsInMenus()
        {
            Dictionary<byte, List<string>> dictionary = new Dictionary<byte, List<string>>();
            foreach (byte menuId in this.m_GenerationInfosByMenuId.Keys)
            {
                List<string> list = this.m_GenerationInfosByMenuId[menuId].Cache_GetGeneratedMenuItems();
                dictionary.Add(menuId, list);
            }
            return dictionary;
        }

        /// <summary>
        /// Flattens every menu's generated items into one list, in the dictionary's enumeration
        /// order.
        /// </summary>
        public List<MenuItem> Cache_GetGeneratedMenuItems()
        {
            List<MenuItem> list = new List<MenuItem>();
            foreach (byte menuId in this.m_GenerationInfosByMenuId.Keys)
            {
                List<MenuItem> items = this.m_GenerationInfosByMenuId[menuId].Cache_GetGeneratedMenuItemList();
                list.AddRange(items);
            }
            return list;
        }

        internal bool CreateNextMenuStorageRow(byte menuId)
        {
            return this.m_GenerationInfosByMenuId[menuId].CreateNextMenuStorageRow();
        }

        /// <summary>
        /// Returns true as soon as any writable menu can still create a storage row. Read-only
        /// menus are skipped, and an empty helper reports false.
        /// </summary>
        internal override bool IsInProgress()
        {
            if (this.m_GenerationInfosByMenuId.Count < 1)
            {
                return false;
            }
            foreach (byte menuId in this.m_GenerationInfosByMenuId.Keys)
            {
                if (!this.menuIsReadOnly[menuId] && this.m_GenerationInfosByMenuId[menuId].StorageRowCanBeCreated())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns false for an unknown menu id rather than throwing.
        /// </summary>
        internal bool CanMenuNextRowBeCreated(byte menuId)
        {
            return (this.m_GenerationInfosByMenuId.ContainsKey(menuId) && this.m_GenerationInfosByMenuId[menuId].StorageRowCanBeCreated());
        }

        /// <summary>
        /// Returns true when any menu reports that storage row retrieval is in progress, and false
        /// when there are no menus.
        /// </summary>
        internal bool HasTableMenuStorageRowCreationReachedEnd()
        {
            if (this.m_GenerationInfosByMenuId.Count < 1)
            {
                return false;
            }
            foreach (byte menuId in this.m_GenerationInfosByMenuId.Keys)
            {
                if (this.m_GenerationInfosByMenuId[menuId].StorageRowRetrievalIsInProgress())
                {
                    return true;
                }
            }
            return false;
        }

        internal MenuStorageHelper Clone()
        {
            // The constructor builds fresh infos and rows here; those are replaced right after by
            // clones of this helper's infos, each bound to the new helper.
            MenuStorageHelper helper = new MenuStorageHelper(this.m_MenusByMenuId, this.menuIsReadOnly, base.m_MapNamedTables, base.m_MapParams, this.keywordSection, this.m_GenerationRule, base.m_MapVariables);
            foreach (byte menuId in this.m_GenerationInfosByMenuId.Keys)
            {
                helper.m_GenerationInfosByMenuId[menuId] = this.m_GenerationInfosByMenuId[menuId].Clone(helper);
            }
            // The keyword pointers are copied entry by entry, so advancing a pointer in the clone
            // does not move it here.
            helper.m_MapKeywords_ListPointers = new Dictionary<string, int>();
            foreach (string key in this.m_MapKeywords_ListPointers.Keys)
            {
                helper.m_MapKeywords_ListPointers.Add(key, this.m_MapKeywords_ListPointers[key]);
            }
            // The dictionaries are new, but the matrix arrays in them are the same objects as in
            // this helper.
            helper.m_Cache_MapKeywords_Matrix = new Dictionary<KeywordItem, double[,]>(this.m_Cache_MapKeywords_Matrix);
            helper.m_Cache_MapKeywords_MatrixString = new Dictionary<KeywordItem, string[,]>(this.m_Cache_MapKeywords_MatrixString);
            helper.m_Cache_MapKeywords_MatrixPointer = new Dictionary<KeywordItem, int>(this.m_Cache_MapKeywords_MatrixPointer);
            helper.m_Cache_MapParams_AlreadyEvaluated = new Dictionary<string, bool>(this.m_Cache_MapParams_AlreadyEvaluated);
            return helper;
        }

        /// <summary>
        /// Collects the distinct maps, in order of first appearance, whose parameter condition
        /// holds and that either always run or map at least one generated item. It returns null,
        /// never an empty list, both for empty input and when nothing qualifies.
        /// </summary>
        internal List<MapItemBase> GetMapsRelatedToMenuItemList(List<MapItemAndParam> maps)
        {
            List<MapItemBase> relatedMaps = new List<MapItemBase>();
            if (maps.Count == 0)
            {
                return null;
            }
            // The generated items are gathered once, before the loop, and reused for every map.
            List<MenuItem> generatedItems = this.Cache_GetGeneratedMenuItems();
            foreach (MapItemAndParam param in maps)
            {
                if (base.MapParamIsAffected(param))
                {
                    if (param.MapItem.AlwaysRun(this))
                    {
                        if (!relatedMaps.Contains(param.MapItem))
                        {
                            relatedMaps.Add(param.MapItem);
                        }
                    }
                    else
                    {
                        foreach (MenuItem generatedItem in generatedItems)
                        {
                            if (param.MapItem.MapsMenuItem(generatedItem))
                            {
                                if (!relatedMaps.Contains(param.MapItem))
                                {
                                    relatedMaps.Add(param.MapItem);
                                }
                                // One mapped item is enough to include the map, so the inner
                                // search stops there.
                                break;
                            }
                        }
                    }
                }
            }
            if (relatedMaps.Count < 1)
            {
                return null;
            }
            return relatedMaps;
        }

        /// <summary>
        /// Works on a clone so this helper is unchanged. In each writable menu of the clone, every
        /// generated item the rule does not map to syntax is consumed through GetGivenName, whose
        /// return value is discarded.
        /// </summary>
        internal MenuStorageHelper CloneAndEmptyInactiveTables()
        {
            MenuStorageHelper cloneHelper = this.Clone();
            foreach (byte num in cloneHelper.m_GenerationInfosByMenuId.Keys)
            {
                if (!this.menuIsReadOnly[num])
                {
                    foreach (MenuItem item in cloneHelper.m_GenerationInfosByMenuId[num].Cache_GetGeneratedMenuItemList())
                    {
                        if (!this.m_GenerationRule.DoesSlotMapToSyntaxInContext(item, this))
                        {
                            cloneHelper.GetGivenName(item);
                        }
                    }
                }
            }
            return cloneHelper;
        }

        /// <summary>
        /// For each related item name, finds the named table referred to by that item of menuId. It
        /// sets that table menu's current-row used name, marks menuId as the selected child, and
        /// collects the item and the referring item when the rule does not map them. The lookup of
        /// menuId's infos throws for an unknown menu.
        /// </summary>
        internal void SetItemForGenerationAndEmptyRelated(byte menuId, Dictionary<string, RelatedItem> menuItems, string givenName, string usedName)
        {
            MenuStorageHelperMenuGenerationInfos infos = this.m_GenerationInfosByMenuId[menuId];
            List<MenuItem> itemsToConsume = new List<MenuItem>();
            foreach (string itemName in menuItems.Keys)
            {
                MenuItem item = new MenuItem(menuId, itemName);
                MenuItem referingMenuItem = this.GetReferingMenuItem(item);
                if ((referingMenuItem != null) && this.m_GenerationInfosByMenuId.ContainsKey(referingMenuItem.MenuId))
                {
                    MenuStorageHelperMenuGenerationInfos referingInfos = this.m_GenerationInfosByMenuId[referingMenuItem.MenuId];
                    // The entry named usedName takes the caller's givenName; every other entry
                    // keeps its own given name.
                    if (itemName == usedName)
                    {
                        referingInfos.SetUsedNameForCurrentRow(givenName);
                    }
                    else
                    {
                        referingInfos.SetUsedNameForCurrentRow(menuItems[itemName].GetGivenName());
                    }
                    referingInfos.SetSelectedChildMenu(menuId);
                    if (!this.m_GenerationRule.DoesSlotMapToSyntaxInContext(item, this))
                    {
                        itemsToConsume.Add(item);
                    }
                    if (!this.m_GenerationRule.DoesSlotMapToSyntaxInContext(referingMenuItem, this))
                    {
                        itemsToConsume.Add(referingMenuItem);
                    }
                }
            }
            // Consumption is deferred until all entries are processed, so every rule check in the
            // loop runs against the same state.
            foreach (MenuItem itemToConsume in itemsToConsume)
            {
                this.GetGivenName(itemToConsume);
            }
        }

        /// <summary>
        /// Inverse of the base class's referring-item lookup: returns the table item of the first
        /// named table whose referring item equals item, or null.
        /// </summary>
        private MenuItem GetReferingMenuItem(MenuItem item)
        {
            if (this.m_MapNamedTables == null)
            {
                return null;
            }
            foreach (MapNamedTable table in this.m_MapNamedTables)
            {
                if (table.GetReferingMenuItem().Equals(item))
                {
                    return table.GetTableMenuItem();
                }
            }
            return null;
        }

        /// <summary>
        /// Passes true for consumeItem to the menu's infos, so reading the given name also consumes
        /// the item. Returns an empty string for an unknown menu or when no related item exists.
        /// </summary>
        internal string GetGivenName(MenuItem item)
        {
            RelatedItem res = this.Private_GetRelatedItem(item, true);
            if (res != null)
            {
                return res.GetGivenName();
            }
            return string.Empty;
        }

        /// <summary>
        /// Does not consume; it returns the related item's given name.
        /// </summary>
        internal string GetUsedName(MenuItem item)
        {
            RelatedItem res = this.Private_GetRelatedItem(item, false);
            if (res != null)
            {
                return res.GetGivenName();
            }
            return string.Empty;
        }

        /// <summary>
        /// Does not consume; it returns the related item's used name.
        /// </summary>
        internal string GetReferencedName(MenuItem item)
        {
            RelatedItem res = this.Private_GetRelatedItem(item, false);
            if (res != null)
            {
                return res.GetUsedName();
            }
            return string.Empty;
        }

        internal void SetUsedName(MenuItem item, string name)
        {
            // Used names for menus without generation infos are ignored.
            if (this.m_GenerationInfosByMenuId.ContainsKey(item.MenuId))
            {
                this.m_GenerationInfosByMenuId[item.MenuId].SetUsedName(item.Item, name);
            }
        }

        private RelatedItem Private_GetRelatedItem(MenuItem item, bool consumeItem)
        {
            RelatedItem itemByMenuItem = null;
            if (this.m_GenerationInfosByMenuId.ContainsKey(item.MenuId))
            {
                itemByMenuItem = this.m_GenerationInfosByMenuId[item.MenuId].GetItemByMenuItem(item.Item, consumeItem);
            }
            return itemByMenuItem;
        }

        /// <summary>
        /// Returns the current storage row's parameters for the item, each evaluated as an
        /// expression against the map variables. Returns null when the menu is unknown or the row
        /// has no parameter list.
        /// </summary>
        internal List<string> Cache_GetParamListForMenuItem(MenuItem item)
        {
            if (!this.m_GenerationInfosByMenuId.ContainsKey(item.MenuId))
            {
                return null;
            }
            List<string> storageRowMenuItemParams = this.m_GenerationInfosByMenuId[item.MenuId].Cache_GetStorageRowMenuItemParams(item.Item);
            if (storageRowMenuItemParams == null)
            {
                return null;
            }
            List<string> evaluatedParams = new List<string>();
            foreach (string param in storageRowMenuItemParams)
            {
                string result = param;
                try
                {
                    // A parameter whose evaluation throws is kept as its raw text, so the result
                    // always has one entry per stored parameter.
                    result = EquationManager.EvaluateExpression(param, this.m_MapVariables).StringValue;
                }
                catch
                {
                }
                evaluatedParams.Add(result);
            }
            return evaluatedParams;
        }

        /// <summary>
        /// The unevaluated counterpart of the method above, with the same null cases.
        /// </summary>
        internal List<string> GetParamListForMenuItem(MenuItem item)
        {
            if (this.m_GenerationInfosByMenuId.ContainsKey(item.MenuId))
            {
                return this.m_GenerationInfosByMenuId[item.MenuId].Cache_GetStorageRowMenuItemParams(item.Item);
            }
            return null;
        }

        /// <summary>
        /// Both table-end calls forward to the menu's infos and throw for an unknown menu id.
        /// </summary>
        internal void TableReachesEnd(byte menuId)
        {
            this.m_GenerationInfosByMenuId[menuId].TableReachesEnd();
        }

        internal void DeEscalateTableEndState(byte menuId)
        {
            this.m_GenerationInfosByMenuId[menuId].DeEscalateTableEndState();
        }

        /// <summary>
        /// Checks the generated items of every menu, not only menuId's, against the rule in
        /// menuId's context. It returns true on the first match and false when nothing has been
        /// generated.
        /// </summary>
        internal bool DoesEitherMenuSyntaxOrGeneratedMenuItemsMatchesGenerationRule(byte menuId)
        {
            List<MenuItem> list = this.Cache_GetGeneratedMenuItems();
            foreach (MenuItem item in list)
            {
                if (this.m_GenerationRule.DoesSlotMapToSyntaxInContext(item, menuId, this))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Replaces any earlier matrix for the keyword and rewinds its pointer to 0. The string
        /// matrix needs at least the numeric matrix's dimensions, because both are read with the
        /// same indices.
        /// </summary>
        internal void AppendMatrix(KeywordItem keyword, double[,] matrix, string[,] stringMatrix)
        {
            this.m_Cache_MapKeywords_Matrix[keyword] = matrix;
            this.m_Cache_MapKeywords_MatrixString[keyword] = stringMatrix;
            this.m_Cache_MapKeywords_MatrixPointer[keyword] = 0;
        }

        /// <summary>
        /// Requires both the matrix and pointer entries, so a keyword whose last line was read
        /// reports false.
        /// </summary>
        internal bool HasAppendedMatrix(KeywordItem keyword)
        {
            if (!(this.m_Cache_MapKeywords_Matrix.ContainsKey(keyword) && this.m_Cache_MapKeywords_MatrixPointer.ContainsKey(keyword)))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the row at the pointer from both matrices, with the width taken from the numeric
        /// matrix. Example: for a matrix with 3 rows, successive calls return rows 0, 1 and 2. The
        /// third call removes the cache entries, so a fourth returns null until the keyword is
        /// appended again. The matrix must have at least one row.
        /// </summary>
        internal double[] GetNextMatrixLine(KeywordItem keyword, out string[] outValues)
        {
            if (!this.HasAppendedMatrix(keyword))
            {
                outValues = null;
                return null;
            }
            int pointer = this.m_Cache_MapKeywords_MatrixPointer[keyword];
            int numberOfLines = this.m_Cache_MapKeywords_Matrix[keyword].GetLength(0);
            int arraylength = this.m_Cache_MapKeywords_Matrix[keyword].GetLength(1);
            double[] values = new double[arraylength];
            string[] returnedValue = new string[arraylength];
            for (int i = 0; i < arraylength; i++)
            {
                values[i] = this.m_Cache_MapKeywords_Matrix[keyword][pointer, i];
                returnedValue[i] = this.m_Cache_MapKeywords_MatrixString[keyword][pointer, i];
            }
            if (pointer == (numberOfLines - 1))
            {
                this.m_Cache_MapKeywords_Matrix.Remove(keyword);
                this.m_Cache_MapKeywords_MatrixString.Remove(keyword);
                this.m_Cache_MapKeywords_MatrixPointer.Remove(keyword);
            }
            else
            {
                this.m_Cache_MapKeywords_MatrixPointer[keyword]++;
            }
            outValues = returnedValue;
            return values;
        }

        /// <summary>
        /// Resolves every criterion and requested column to a slot index before scanning. It
        /// returns null when the menu is unknown, either list is empty, or any name matches no
        /// slot. Rows are scanned in order, and the first row that meets all criteria has its
        /// requested columns returned.
        /// </summary>
        internal List<string> FindFirstRowMatchingValuesAndReturnRequested(byte menu, List<ItemAndValueAndType> columnsAndValuesToMatch, List<string> columnNamesToReturn)
        {
            if (!this.m_MenusByMenuId.ContainsKey(menu))
            {
                return null;
            }
            MenuStorage storage = this.m_MenusByMenuId[menu];
            MenuDefinition menuDefinition = storage.MenuDefinition;
            int matchCount = columnsAndValuesToMatch.Count;
            int returnCount = columnNamesToReturn.Count;
            if ((matchCount < 1) || (returnCount < 1))
            {
                return null;
            }
            int[] matchColumnIndices = new int[matchCount];
            int[] returnColumnIndices = new int[returnCount];
            for (int i = 0; i < matchCount; i++)
            {
                ItemAndValueAndType criterion = columnsAndValuesToMatch[i];
                matchColumnIndices[i] = -1;
                for (int j = 0; j < menuDefinition.SlotDefinition.GetLength(0); j++)
                {
                    SlotDefinition slot = menuDefinition.SlotDefinition[j];
                    if (criterion.ItemName == slot.Name)
                    {
                        // When several slots share a name, the first one is used.
                        matchColumnIndices[i] = j;
                        break;
                    }
                }
                if (matchColumnIndices[i] == -1)
                {
                    return null;
                }
            }
            for (int k = 0; k < returnCount; k++)
            {
                string columnName = columnNamesToReturn[k];
                returnColumnIndices[k] = -1;
                for (int m = 0; m < menuDefinition.SlotDefinition.GetLength(0); m++)
                {
                    SlotDefinition slot = menuDefinition.SlotDefinition[m];
                    if (columnName == slot.Name)
                    {
                        returnColumnIndices[k] = m;
                        break;
                    }
                }
                if (returnColumnIndices[k] == -1)
                {
                    return null;
                }
            }
            for (int n = 0; n < storage.Content.Count; n++)
            {
                MenuStorageRow row = storage.Content[n];
                bool rowMatches = true;
                for (int criterionIndex = 0; criterionIndex < matchCount; criterionIndex++)
                {
                    int index = matchColumnIndices[criterionIndex];
                    // Criteria are tested against the row's evaluated value, while the returned
                    // columns use the raw value.
                    string evaluatedValue = row.Content[index].EvaluatedValue;
                    ItemAndValueAndType criterion = columnsAndValuesToMatch[criterionIndex];
                    if (criterion.ValueIsNumber)
                    {
                        string valueToMatch = criterion.ValueToMatch;
                        double rowNumber;
                        double numberToMatch;
                        // Numeric criteria need both sides to parse, and a failed parse means no
                        // match. Parsed numbers are compared with the AlmostEquals tolerance
                        // rather than exact equality.
                        if (!(BRANELORDoubleParser.TryParse(evaluatedValue, out rowNumber) && BRANELORDoubleParser.TryParse(valueToMatch, out numberToMatch)))
                        {
                            rowMatches = false;
                        }
                        else
                        {
                            rowMatches &= DoubleComparer.AlmostEquals(rowNumber, numberToMatch);
                        }
                    }
                    else
                    {
                        string valueToMatch = criterion.ValueToMatch;
                        // Text criteria compare ordinally and ignore case, so "abc" matches a row
                        // evaluated as "ABC".
                        rowMatches &= valueToMatch.Equals(evaluatedValue, StringComparison.OrdinalIgnoreCase);
                    }
                }
                if (rowMatches)
                {
                    List<string> requestedValues = new List<string>();
                    for (int returnIndex = 0; returnIndex < returnCount; returnIndex++)
                    {
                        int columnIndex = returnColumnIndices[returnIndex];
                        string unevaluatedValue = row.Content[columnIndex].Value;
                        requestedValues.Add(unevaluatedValue);
                    }
                    return requestedValues;
                }
            }
            return null;
        }

        #region Operations the maps call

        /// <summary>True when the rule has no menu to generate from.</summary>
        internal bool Errors
        {
            get { return this.m_MenusByMenuId.Count < 1; }
        }

        /// <summary>
        /// Both wrappers turn a null parameter list into an empty one. GetMenu gives raw parameters
        /// and GetQualifiedValues gives evaluated ones.
        /// </summary>
        internal List<string> GetMenu(MenuItem item) { return GetParamListForMenuItem(item) ?? new List<string>(); }
        internal List<string> GetQualifiedValues(MenuItem item) { return Cache_GetParamListForMenuItem(item) ?? new List<string>(); }

        /// <summary>The next line of the keyword's matrix, or no values.</summary>
        internal void GenerateRowForKeyword(KeywordItem keyword, out string[] row)
        {
            // GetNextMatrixLine sets row to null when no matrix is cached, so row is replaced with
            // an empty array to spare callers a null check.
            if (GetNextMatrixLine(keyword, out row) == null)
            {
                row = new string[0];
            }
        }

        #endregion

        /// <summary>
        /// One criterion for FindFirstRowMatchingValuesAndReturnRequested. ValueIsNumber switches
        /// the comparison from case-insensitive text to tolerant numeric equality.
        /// </summary>
        internal sealed class ItemAndValueAndType
        {
            public string ItemName;
            public string ValueToMatch;
            public bool ValueIsNumber;

            public ItemAndValueAndType(string itemName, string valueToMatch, bool valueIsNumber)
            {
                this.ItemName = itemName;
                this.ValueToMatch = valueToMatch;
                this.ValueIsNumber = valueIsNumber;
            }
        }

        /// <summary>
        /// A pair of given and used names for one menu item, where empty strings mean unset.
        /// </summary>
        internal sealed class RelatedItem
        {
            private string _givenName;
            private string _usedName;

            public RelatedItem()
            {
                this.SetGivenName(string.Empty);
                this.SetUsedName(string.Empty);
            }

            public RelatedItem(string givenName, string usedName)
            {
                this.SetGivenName(givenName);
                this.SetUsedName(usedName);
            }

            public string GetGivenName()
            {
                return this._givenName;
            }

            public void SetGivenName(string givenName)
            {
                this._givenName = givenName;
            }

            public string GetUsedName()
            {
                return this._usedName;
            }

            public void SetUsedName(string usedName)
            {
                this._usedName = usedName;
            }

            /// <summary>
            /// Only the given name counts, so an item with just a used name is not set.
            /// </summary>
            public bool IsSet() =>
                !string.IsNullOrEmpty(this.GetGivenName());

            /// <summary>
            /// Strings are immutable, so the copy is fully independent of this instance.
            /// </summary>
            public MenuStorageHelper.RelatedItem Clone() =>
                new MenuStorageHelper.RelatedItem(this.GetGivenName(), this.GetUsedName());

            public void Unset()
            {
                this.SetGivenName(string.Empty);
                this.SetUsedName(string.Empty);
            }

            /// <summary>
            /// Formats as "(given,used)", for example "(a,b)".
            /// </summary>
            public override string ToString() =>
                $"({this.GetGivenName()},{this.GetUsedName()})";
        }
    }
}
