using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace BRANELOR.Cyrarex.Core
{
    [Serializable]
    [XmlRoot(Namespace = "http://www.branelor.com/2009/schemas/MenuKeywordMap", IsNullable = false)]
    [XmlType(Namespace = "http://www.branelor.com/2009/schemas/MenuKeywordMap", AnonymousType = true)]
    [GeneratedCode("xsd", "2.0.50727.3038")]
    public class MapGridSumWaveScat : MapItemBase
    {
        private GridMenu gridMenuField;
        private SumWaveScatDataMenu sumWaveScatDataMenuField;
        private KeywordItem[] keywordItemField;

        internal override bool Validate(int GenerationRuleNumber, string GenerationRuleName, Dictionary<byte, MenuDefinition> UsedMenus, Dictionary<byte, KeywordSyntax> UsedKeywords, List<string> Messages)
        {
            if (this.KeywordItem == null || this.GridMenu == null) { return false; }

            bool OK = true;
            
            if (UsedMenus.ContainsKey(this.GridMenu.MenuId) == false) 
            {
                Messages.Add(string.Format("Generation <{0}> \"{1}\" references missing Menu <{2}>", GenerationRuleNumber, GenerationRuleName, this.GridMenu.MenuId));
                return false;
            }

            if ((this.SumWaveScatDataMenu == null) || (UsedMenus.ContainsKey(this.SumWaveScatDataMenu.MenuId) == false))
            {
                Messages.Add(string.Format("Generation <{0}> \"{1}\" references missing Menu <{2}>", GenerationRuleNumber, GenerationRuleName, (this.SumWaveScatDataMenu == null) ? String.Empty : this.SumWaveScatDataMenu.MenuId.ToString()));
                return false;
            }

            int NumKeyword = this.KeywordItem.GetLength(0);
            MenuDefinition Grid = UsedMenus[this.GridMenu.MenuId];
            MenuDefinition Lookup = UsedMenus[this.SumWaveScatDataMenu.MenuId];

            if (NumKeyword != 7)
            {
                Messages.Add(string.Format("Generation <{0}> \"{1}\" does not provide 7 KeywordItems", GenerationRuleNumber, GenerationRuleName));
                OK = false;
            }

            if (Grid.SlotCount != 5)
            {
                Messages.Add(string.Format("Generation <{0}> \"{1}\" does not relate to a Grid Menu as the menu <{2}> does not have 5 slots", GenerationRuleNumber, GenerationRuleName, Grid.Name));
                OK = false;
            }

            if (Lookup.SlotCount != 3)
            {
                Messages.Add(string.Format("Generation <{0}> \"{1}\" does not relate to a LookupTable as the menu <{2}> does not have 3 slots", GenerationRuleNumber, GenerationRuleName, Lookup.Name));
                OK = false;
            }

            byte RealKeywordId = this.KeywordItem[0].KeywordId;
            foreach (KeywordItem Keyword in this.KeywordItem)
            {
                OK &= Keyword.Validate(GenerationRuleNumber, GenerationRuleName, UsedKeywords, Messages);
                if (RealKeywordId != Keyword.KeywordId) 
                {
                    Messages.Add(string.Format("Generation <{0}> \"{1}\" does not refer to all KeywordItems associated with only one Keyword", GenerationRuleNumber, GenerationRuleName));
                    OK = false;
                }
            }

            return OK;
        }

        protected override bool MakesReferenceTo(MenuItem ThisMenuItem)
        {
            return MapsMenu(ThisMenuItem.MenuId);
        }

        protected override bool MakesReferenceTo(KeywordItem ThisKeywordItem)
        {
            if (this.KeywordItem == null) { return false; }
            foreach (KeywordItem Item in this.KeywordItem)
            {
                if (Item.Equals(ThisKeywordItem)) { return true; }
            }
            return false;
        }

        internal override bool MapsMenuItem(MenuItem ThisMenuItem)
        {
            return this.MakesReferenceTo(ThisMenuItem);
        }

        internal override bool MapsKeywordItem(KeywordItem ThisKeywordItem)
        {
            return this.MakesReferenceTo(ThisKeywordItem);
        }

        internal override bool MapsMenu(byte MenuId)
        {
            if (this.GridMenu == null) { return false; }

            return (this.GridMenu.MenuId == MenuId);
        }

        internal override bool MapsKeyword(byte KeywordId)
        {
            if (this.KeywordItem == null) { return false; }
            foreach (KeywordItem Item in this.KeywordItem)
            {
                if (Item.KeywordId == KeywordId) { return true; }
            }
            return false;
        }

        internal override List<MenuItem> ReferencedMenuItems(KeywordItem Entry)
        {
            if (!this.KeywordItem.Contains(Entry)) { return null; }

            List<MenuItem> Result = new List<MenuItem>();
            if ((Entry.Item == this.KeywordItem[0].Item) || (Entry.Item == this.KeywordItem[3].Item)) { Result.Add(new MenuItem(this.GridMenu.MenuId, MenuDefinition.GridSlotNames[0])); }
            if ((Entry.Item == this.KeywordItem[1].Item) || (Entry.Item == this.KeywordItem[4].Item)) { Result.Add(new MenuItem(this.GridMenu.MenuId, MenuDefinition.GridSlotNames[1])); }
            if ((Entry.Item == this.KeywordItem[2].Item) || (Entry.Item == this.KeywordItem[5].Item)) { Result.Add(new MenuItem(this.GridMenu.MenuId, MenuDefinition.GridSlotNames[2])); }
            return Result;
        }

        internal override void RunGenerate(MenuStorageHelper GenContext, KeywordLineStorage LineStorage, KeywordStorage Keyword, byte KeywordId, ref bool AddedSomething)
        {
            if ((this.KeywordItem == null) || (this.KeywordItem[0].KeywordId != KeywordId)) { return; }

            //keywords
            KeywordItem keyGuiRangeColumn = this.KeywordItem[0];
            KeywordItem keyGuiRangeRow = this.KeywordItem[1];
            KeywordItem keyGuiRangeValue = this.KeywordItem[2];
            KeywordItem keyFileRangeColumn = this.KeywordItem[3];
            KeywordItem keyFileRangeRow = this.KeywordItem[4];
            KeywordItem keyFileRangeValue = this.KeywordItem[5];
            KeywordItem keyFileName = this.KeywordItem[6];

            //menu items
            MenuItem GridX = new MenuItem(this.GridMenu.MenuId, MenuDefinition.GridSlotNames[0]);
            MenuItem GridY = new MenuItem(this.GridMenu.MenuId, MenuDefinition.GridSlotNames[1]);
            MenuItem GridValue = new MenuItem(this.GridMenu.MenuId, MenuDefinition.GridSlotNames[2]);
            MenuItem GridCount = new MenuItem(this.GridMenu.MenuId, MenuDefinition.GridSlotNames[3]);
            MenuItem GridLookup = new MenuItem(this.GridMenu.MenuId, MenuDefinition.GridSlotNames[4]);

            //skip empty grid entries and the entries that follow them with a matching lookup state
            if (String.IsNullOrEmpty(GenContext.GetUsedName(GridCount)))
            {
                while (GenContext.IsInProgress() && String.IsNullOrEmpty(GenContext.GetUsedName(GridCount)))
                {
                    GenContext.GetGivenName(GridX);
                    GenContext.GetGivenName(GridY);
                    GenContext.GetGivenName(GridValue);
                    GenContext.GetGivenName(GridCount);
                    GenContext.GetGivenName(GridLookup);
                }
                while (GenContext.IsInProgress() && (GenContext.GetUsedName(GridLookup).Equals(new EnumState().GetItemDescription(GridLookupEnum.Disabled).ToString(), StringComparison.OrdinalIgnoreCase)))
                {
                    GenContext.GetGivenName(GridX);
                    GenContext.GetGivenName(GridY);
                    GenContext.GetGivenName(GridValue);
                    GenContext.GetGivenName(GridCount);
                    GenContext.GetGivenName(GridLookup);
                }
            }

            if (GenContext.IsInProgress() == false) { return; }
            MenuItem LookupX = new MenuItem(this.SumWaveScatDataMenu.MenuId, this.SumWaveScatDataMenu.LookupX);
            MenuItem LookupY = new MenuItem(this.SumWaveScatDataMenu.MenuId, this.SumWaveScatDataMenu.LookupY);
            MenuItem LookupFileName = new MenuItem(this.SumWaveScatDataMenu.MenuId, this.SumWaveScatDataMenu.LookupFileName);

            //determine whether the keyword syntax matches the lookup state of the grid entry
            List<KeywordSyntaxBase> CurrentSyntax = new List<KeywordSyntaxBase>();
            Boolean OriginalLookup = LineStorage.GetSyntax().FindSyntaxEntry(keyGuiRangeColumn.Item, CurrentSyntax);
            Boolean GridLookup2 = GenContext.GetUsedName(GridLookup).Equals(new EnumState().GetItemDescription(GridLookupEnum.Disabled).ToString(), StringComparison.OrdinalIgnoreCase);
            if (!OriginalLookup.Equals(GridLookup2)) { return; }

            //get grid values
            string valGridX = GenContext.GetGivenName(GridX);
            string valGridY = GenContext.GetGivenName(GridY);
            string valGridValue = GenContext.GetGivenName(GridValue);
            string valGridCount = GenContext.GetGivenName(GridCount);
            GenContext.GetGivenName(GridLookup);

            if (String.IsNullOrEmpty(valGridValue)) { return; }

            if(OriginalLookup)
            {
                LineStorage.SetEntryValue(keyGuiRangeColumn.Item, valGridX);
                LineStorage.SetEntryValue(keyGuiRangeRow.Item, valGridY);
                LineStorage.SetEntryValue(keyGuiRangeValue.Item, valGridValue);
            }
            else
            {
                string lookupFileName;
                GetFileName(GenContext, this.SumWaveScatDataMenu.MenuId, valGridX, valGridY, out lookupFileName);
 
                LineStorage.SetEntryValue(keyFileRangeColumn.Item, valGridX);
                LineStorage.SetEntryValue(keyFileRangeRow.Item, valGridY);
                LineStorage.SetEntryValue(keyFileRangeValue.Item, valGridValue);
                
                if (lookupFileName.IndexOf('\"') != -1)
                {
                    LineStorage.SetEntryValue(keyFileName.Item, lookupFileName);
                }
                else //to avoid keyword file name parsing considering comma to break the filename
                {
                    string file = String.Format("\"{0}\"", lookupFileName);
                    LineStorage.SetEntryValue(keyFileName.Item, file);
                }
            }

            //ignore entries with blank values
            while (GenContext.IsInProgress() && String.IsNullOrEmpty(GenContext.GetUsedName(GridValue)))
            {
                GenContext.GetGivenName(GridX);
                GenContext.GetGivenName(GridY);
                GenContext.GetGivenName(GridValue);
                GenContext.GetGivenName(GridCount);
                GenContext.GetGivenName(GridLookup);
            }

            if (valGridCount != GenContext.GetUsedName(GridCount))
            {
                while (GenContext.IsInProgress() && GenContext.GetUsedName(GridLookup).Equals(new EnumState().GetItemDescription(GridLookupEnum.Disabled).ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    GenContext.GetGivenName(GridX);
                    GenContext.GetGivenName(GridY);
                    GenContext.GetGivenName(GridValue);
                    GenContext.GetGivenName(GridCount);
                    GenContext.GetGivenName(GridLookup);
                }
            }

            AddedSomething = true;
        }

        private void GetFileName(MenuStorageHelper gc, byte menuId, string menuX, string menuY, out string lookupFileName)
        {
            lookupFileName = String.Empty;

            List<MenuStorageHelper.ItemAndValueAndType> filterItems = new List<MenuStorageHelper.ItemAndValueAndType>();
            List<string> requestItems = new List<string>();
            filterItems.Add(new MenuStorageHelper.ItemAndValueAndType(this.SumWaveScatDataMenu.LookupX, menuX, true));
            filterItems.Add(new MenuStorageHelper.ItemAndValueAndType(this.SumWaveScatDataMenu.LookupY, menuY, true));
            requestItems.Add(this.SumWaveScatDataMenu.LookupFileName);
            List<string> result = gc.FindFirstRowMatchingValuesAndReturnRequested(menuId, filterItems, requestItems);
            if ((result != null) && (result.Count == 1))
            {
                lookupFileName = result[0];
            }
        }

        internal override void RunImport(ImportMapper ImpContext, GuiFileSectionStorage GuiFileSection)
        {
            if (this.KeywordItem == null) { return; }
            if (this.KeywordItem.Length != 7) { return; }

            string keywordValRangeVal = ImpContext.GetKeywordValue(this.KeywordItem[0]);
            string keywordFileRangeVal = ImpContext.GetKeywordValue(this.KeywordItem[3]);
            if (keywordValRangeVal.Length == 0 && keywordFileRangeVal.Length == 0) { return; }

            KeywordItem keyGuiRangeColumn = this.KeywordItem[0];
            KeywordItem keyGuiRangeRow = this.KeywordItem[1];
            KeywordItem keyGuiRangeValue = this.KeywordItem[2];
            KeywordItem keyFileRangeColumn = this.KeywordItem[3];
            KeywordItem keyFileRangeRow = this.KeywordItem[4];
            KeywordItem keyFileRangeValue = this.KeywordItem[5];
            KeywordItem keyFileName = this.KeywordItem[6];

            MenuStorage dataGridMenu = ImpContext.GetMenuStorage(GuiFileSection, this.GridMenu.MenuId);
            bool nullVal = false;

            MenuItem GridX = new MenuItem(this.GridMenu.MenuId, MenuDefinition.GridSlotNames[0]);
            MenuItem GridY = new MenuItem(this.GridMenu.MenuId, MenuDefinition.GridSlotNames[1]);
            MenuItem GridValue = new MenuItem(this.GridMenu.MenuId, MenuDefinition.GridSlotNames[2]);
            MenuItem GridCount = new MenuItem(this.GridMenu.MenuId, MenuDefinition.GridSlotNames[3]);
            MenuItem GridLookup = new MenuItem(this.GridMenu.MenuId, MenuDefinition.GridSlotNames[4]);
            MenuItem LookupX = new MenuItem(this.SumWaveScatDataMenu.MenuId, this.SumWaveScatDataMenu.LookupX);
            MenuItem LookupY = new MenuItem(this.SumWaveScatDataMenu.MenuId, this.SumWaveScatDataMenu.LookupY);
            MenuItem LookupFileName = new MenuItem(this.SumWaveScatDataMenu.MenuId, this.SumWaveScatDataMenu.LookupFileName);

            //read grid
            var dataGridMenuName = dataGridMenu.MenuDefinition.Name;

            string keyFileRangeIndex = ImpContext.GetKeywordValue(keyFileRangeColumn);
            string keyGuiRangeIndex = ImpContext.GetKeywordValue(keyGuiRangeColumn);

            if (keyFileRangeIndex.Length > 0) //if file based range
            {
                var internalRuleId = ImpContext.GetMenuSelectionByName(dataGridMenuName);

                string valColX = ImpContext.GetKeywordValWithDefault(keyFileRangeColumn, ref nullVal);
                string valColY = ImpContext.GetKeywordValWithDefault(keyFileRangeRow, ref nullVal);
                string valColValue = ImpContext.GetKeywordValWithDefault(keyFileRangeValue, ref nullVal);
                string valColFileName = ImpContext.GetKeywordValWithDefault(keyFileName, ref nullVal);
                string valColCount = internalRuleId.ToString();

                MenuStorageRow rowMenu = dataGridMenu.Content.FirstOrDefault(e => e.Content[0].Value == valColX && e.Content[1].Value == valColY);
                if (rowMenu != null) //update existing grid entry
                {
                    bool hadLookup = rowMenu.Content[4].Value == Strings.ALGLIB_GRID_LOOKUP;
                    rowMenu.Content[2].Value = valColValue;
                    rowMenu.Content[3].Value = valColCount;
                    rowMenu.Content[4].Value = Strings.ALGLIB_GRID_LOOKUP;
                    if (!hadLookup)
                    {
                        ImpContext.AddMenuPropagatedValue(LookupX, valColX, nullVal);
                        ImpContext.AddMenuPropagatedValue(LookupY, valColY, nullVal);
                        ImpContext.AddMenuPropagatedValue(LookupFileName, valColFileName, nullVal);
                        ImpContext.PropagateMigratedItems(GuiFileSection);
                    }
                }
                else //add new grid entry
                {
                    ImpContext.AddMenuPropagatedValue(GridX, valColX, nullVal);
                    ImpContext.AddMenuPropagatedValue(GridY, valColY, nullVal);
                    ImpContext.AddMenuPropagatedValue(GridValue, valColValue, nullVal);
                    ImpContext.AddMenuPropagatedValue(GridCount, valColCount, nullVal);
                    ImpContext.AddMenuPropagatedValue(GridLookup, Strings.ALGLIB_GRID_LOOKUP, nullVal);
                    ImpContext.AddMenuPropagatedValue(LookupX, valColX, nullVal);
                    ImpContext.AddMenuPropagatedValue(LookupY, valColY, nullVal);
                    ImpContext.AddMenuPropagatedValue(LookupFileName, valColFileName, nullVal);
                    ImpContext.PropagateMigratedItems(GuiFileSection);
                }
            }
            else if (keyGuiRangeIndex.Length > 0) //if gui based range
            {
                var internalRuleId = ImpContext.GetMenuSelectionByName(dataGridMenuName);

                string valRangeX = ImpContext.GetKeywordValWithDefault(keyGuiRangeColumn, ref nullVal);
                string valRangeY = ImpContext.GetKeywordValWithDefault(keyGuiRangeRow, ref nullVal);
                string valRangeValue = ImpContext.GetKeywordValWithDefault(keyGuiRangeValue, ref nullVal);
                string valRangeCount = internalRuleId == -1 ? String.Empty : internalRuleId.ToString();

                MenuStorageRow rowMenu = dataGridMenu.Content.FirstOrDefault(e => (e.Content[0].Value == valRangeX) && (e.Content[1].Value == valRangeY));
                if (rowMenu != null) //update existing value
                {
                    rowMenu.Content[2].Value = valRangeValue;
                    rowMenu.Content[3].Value = valRangeCount;
                    rowMenu.Content[4].Value = new EnumState().GetItemDescription(GridLookupEnum.Disabled).ToString();
                }
                else //add new entry
                {
                    ImpContext.AddMenuPropagatedValue(GridX, valRangeX, nullVal);
                    ImpContext.AddMenuPropagatedValue(GridY, valRangeY, nullVal);
                    ImpContext.AddMenuPropagatedValue(GridValue, valRangeValue, nullVal);
                    ImpContext.AddMenuPropagatedValue(GridCount, valRangeCount, nullVal);
                    ImpContext.AddMenuPropagatedValue(GridLookup, new EnumState().GetItemDescription(GridLookupEnum.Disabled).ToString(), nullVal);
                    ImpContext.PropagateMigratedItems(GuiFileSection);
                }
            }

            //fill in missing grid entries
            List<string> xVals = dataGridMenu.Content.Select(e => e.Content[0].Value).Distinct().ToList();
            List<string> yVals = dataGridMenu.Content.Select(e => e.Content[1].Value).Distinct().ToList();
            if (xVals.Count * yVals.Count > dataGridMenu.Content.Count)
            {
                foreach (var xChain in dataGridMenu.Content.ToLookup(e => e.Content[0].Value, e => e.Content[1].Value))
                {
                    foreach (var yVal in yVals)
                    {
                        if (!xChain.Contains(yVal))
                        {
                            GridX = new MenuItem(this.GridMenu.MenuId, MenuDefinition.GridSlotNames[0]);
                            GridY = new MenuItem(this.GridMenu.MenuId, MenuDefinition.GridSlotNames[1]);
                            GridValue = new MenuItem(this.GridMenu.MenuId, MenuDefinition.GridSlotNames[2]);
                            GridCount = new MenuItem(this.GridMenu.MenuId, MenuDefinition.GridSlotNames[3]);
                            GridLookup = new MenuItem(this.GridMenu.MenuId, MenuDefinition.GridSlotNames[4]);

                            ImpContext.AddMenuPropagatedValue(GridX, xChain.Key, nullVal);
                            ImpContext.AddMenuPropagatedValue(GridY, yVal, nullVal);
                            ImpContext.AddMenuPropagatedValue(GridValue, String.Empty, nullVal);
                            ImpContext.AddMenuPropagatedValue(GridCount, String.Empty, nullVal);
                            ImpContext.AddMenuPropagatedValue(GridLookup, new EnumState().GetItemDescription(GridLookupEnum.Disabled).ToString(), nullVal);
                            ImpContext.PropagateMigratedItems(GuiFileSection);
                        }
                    }
                }
            }
        }

        public GridMenu GridMenu
        {
            get { return this.gridMenuField; }
            set { this.gridMenuField = value; }
        }

        public SumWaveScatDataMenu SumWaveScatDataMenu
        {
            get { return this.sumWaveScatDataMenuField; }
            set { this.sumWaveScatDataMenuField = value; }
        }

        [XmlElement("KeywordItem")]
        public KeywordItem[] KeywordItem
        {
            get { return this.keywordItemField; }
            set { this.keywordItemField = value; }
        }
    }
}
