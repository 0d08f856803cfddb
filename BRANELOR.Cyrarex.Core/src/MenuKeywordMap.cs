using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.Linq;

namespace BRANELOR.Cyrarex.Core
{
    #region Detail Class

    [GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [SerializableAttribute()]
    [XmlType(Namespace = "http://www.branelor.com/2009/schemas/MenuKeywordMap", AnonymousType = true)]
    [XmlRoot(Namespace = "http://www.branelor.com/2009/schemas/MenuKeywordMap", IsNullable = false)]
    public class MapGrid : MapItemBase
    {
        private GridMenu gridMenuField;

        private KeywordItem[] keywordItemField;

        public MapGrid()
        {
        }

        internal override bool Validate(int GenerationRuleNumber, String GenerationRuleName, Dictionary<byte, MenuDefinition> UsedMenus, Dictionary<byte, KeywordSyntax> UsedKeywords, List<String> Messages)
        {
            if (KeywordItem == null || GridMenu == null)
                return false;

            Boolean Result = true;

            if (!UsedMenus.ContainsKey(GridMenu.MenuId))
            {
                Messages.Add(String.Format(_Resources.MapValidate_UsedMenusMissing, GenerationRuleNumber, GenerationRuleName, GridMenu.MenuId));
                return false;
            }

            Int32 Count = KeywordItem.GetLength(0);
            Int32 SlotCount = UsedMenus[GridMenu.MenuId].SlotCount;

            switch (Count)
            {
                case 3:
                case 6:
                    break;
                default:
                    Messages.Add(String.Format(_Resources.MapValidate_UnsupportedCountGrid, GenerationRuleNumber, GenerationRuleName));
                    Result = false;
                    break;
            }

            if ((Count == 3) && SlotCount != 3 || (Count == 6) && SlotCount != 5)
            {
                Messages.Add(String.Format(_Resources.MapValidate_IncompatibleGridInput, GenerationRuleNumber, GenerationRuleName));
                Result = false;
            }

            byte KeywordId = KeywordItem[0].KeywordId;

            foreach (KeywordItem Item in KeywordItem)
            {
                Result &= Item.Validate(GenerationRuleNumber, GenerationRuleName, UsedKeywords, Messages);

                if (KeywordId != Item.KeywordId)
                {
                    Messages.Add(String.Format(_Resources.MapValidate_UnallowedMultDefGrid, GenerationRuleNumber, GenerationRuleName));
                    Result = false;
                }
            }

            return Result;
        }

        protected override Boolean MakesReferenceTo(MenuItem ThisMenuItem)
        {
            return MapsMenu(ThisMenuItem.MenuId);
        }

        protected override Boolean MakesReferenceTo(KeywordItem ThisKeywordItem)
        {
            if (KeywordItem == null)
                return false;

            foreach (KeywordItem i in KeywordItem)
            {
                if (i.Equals(ThisKeywordItem))
                    return true;
            }

            return false;
        }

        internal override Boolean MapsMenuItem(MenuItem ThisMenuItem)
        {
            return MakesReferenceTo(ThisMenuItem);
        }

        internal override Boolean MapsKeywordItem(KeywordItem ThisKeywordItem)
        {
            return MakesReferenceTo(ThisKeywordItem);
        }
        
        internal override Boolean MapsMenu(byte MenuId)
        {
            if (GridMenu == null)
                return false;

            return GridMenu.MenuId == MenuId;
        }

        internal override Boolean MapsKeyword(byte KeywordId)
        {
            if (KeywordItem == null)
                return false;

            foreach (var i in KeywordItem)
            {
                if (i.KeywordId == KeywordId)
                    return true;
            }

            return false;
        }

        internal override void RunGenerate(MenuStorageHelper GenContext, KeywordLineStorage LineStorage, KeywordStorage Keyword, byte KeywordId, ref Boolean AddedSomething)
        {
            if (KeywordItem == null || KeywordItem[0].KeywordId != KeywordId)
                return;

            Int32 Count = KeywordItem.GetLength(0);
            Boolean IsComplex = (Count == 3);

            switch (Count)
            {
                case 3:
                case 6:
                    {
                        KeywordItem KeywordItem1 = KeywordItem[0];
                        KeywordItem KeywordItem2 = KeywordItem[1];
                        KeywordItem KeywordItem3 = KeywordItem[2];
                        KeywordItem KeywordItem4 = IsComplex ? null : KeywordItem[3];
                        KeywordItem KeywordItem5 = IsComplex ? null : KeywordItem[4];
                        KeywordItem KeywordItem6 = IsComplex ? null : KeywordItem[5];

                        MenuItem MenuItem1 = new MenuItem(GridMenu.MenuId, MenuDefinition.GridSlotNames[0]);
                        MenuItem MenuItem2 = new MenuItem(GridMenu.MenuId, MenuDefinition.GridSlotNames[1]);
                        MenuItem MenuItem3 = new MenuItem(GridMenu.MenuId, MenuDefinition.GridSlotNames[2]);
                        MenuItem MenuItem4 = new MenuItem(GridMenu.MenuId, MenuDefinition.GridSlotNames[3]);
                        MenuItem MenuItem5 = new MenuItem(GridMenu.MenuId, MenuDefinition.GridSlotNames[4]);

                        Boolean SimpleCondition = IsComplex || GenContext.GetUsedName(MenuItem5).Equals(_Resources.MenuName_List_COORD_CALC_COORD);
                        List<KeywordSyntaxBase> Syntax = new List<KeywordSyntaxBase>();
                        Boolean SimpleOut = LineStorage.GetSyntax().FindSyntaxEntry(KeywordItem1.Item, Syntax);

                        if (SimpleOut != SimpleCondition)
                            return;

                        String Value1 = GenContext.GetGivenName(MenuItem1);
                        String Value2 = GenContext.GetGivenName(MenuItem2);
                        String Value3 = GenContext.GetGivenName(MenuItem3);

                        if (!IsComplex)
                            GenContext.GetGivenName(MenuItem4);

                        if (!IsComplex)
                            GenContext.GetGivenName(MenuItem5);

                        if (SimpleOut && SimpleCondition)
                        {
                            LineStorage.SetEntryValue(KeywordItem1.Item, Value1);
                            LineStorage.SetEntryValue(KeywordItem2.Item, Value2);
                            LineStorage.SetEntryValue(KeywordItem3.Item, Value3);
                        }
                        else
                        {
                            LineStorage.SetEntryValue(KeywordItem4.Item, Value1);
                            LineStorage.SetEntryValue(KeywordItem5.Item, Value2);
                            LineStorage.SetEntryValue(KeywordItem6.Item, Value3);
                        }

                        AddedSomething = true;
                    }
                    break;
            }
        }

        internal override void RunImport(ImportMapper ImpContext, GuiFileSectionStorage GuiFileSection)
        {
            if (KeywordItem == null)
                return;

            Int32 Count = KeywordItem.GetLength(0);
            Boolean IsComplex = (Count == 3);

            Boolean ValueAdded = false;

            switch (Count)
            {
                case 3:
                case 6:
                    {
                        KeywordItem KeywordItem1 = KeywordItem[0];
                        KeywordItem KeywordItem2 = KeywordItem[1];
                        KeywordItem KeywordItem3 = KeywordItem[2];
                        KeywordItem KeywordItem4 = IsComplex ? null : KeywordItem[3];
                        KeywordItem KeywordItem5 = IsComplex ? null : KeywordItem[4];
                        KeywordItem KeywordItem6 = IsComplex ? null : KeywordItem[5];

                        MenuStorage MenuStorage = ImpContext.GetMenuStorage(GuiFileSection, GridMenu.MenuId);

                        MenuItem MenuItem1 = new MenuItem(GridMenu.MenuId, MenuDefinition.GridSlotNames[0]);
                        MenuItem MenuItem2 = new MenuItem(GridMenu.MenuId, MenuDefinition.GridSlotNames[1]);
                        MenuItem MenuItem3 = new MenuItem(GridMenu.MenuId, MenuDefinition.GridSlotNames[2]);
                        MenuItem MenuItem4 = new MenuItem(GridMenu.MenuId, MenuDefinition.GridSlotNames[3]);
                        MenuItem MenuItem5 = new MenuItem(GridMenu.MenuId, MenuDefinition.GridSlotNames[4]);

                        string ListMenuName = MenuStorage.MenuDefinition.Name;

                        if (!IsComplex && ImpContext.GetKeywordValue(KeywordItem4).Length > 0)
                        {
                            Int32 Index = ImpContext.GetMenuSelectionByName(ListMenuName);

                            String Value1 = ImpContext.GetImportValue(KeywordItem4, ref ValueAdded);
                            String Value2 = ImpContext.GetImportValue(KeywordItem5, ref ValueAdded);
                            String Value3 = ImpContext.GetImportValue(KeywordItem6, ref ValueAdded);

                            ImpContext.AddMenuPropagatedValue(MenuItem1, Value1, ValueAdded);
                            ImpContext.AddMenuPropagatedValue(MenuItem2, Value2, ValueAdded);
                            ImpContext.AddMenuPropagatedValue(MenuItem3, Value3, ValueAdded);
                            ImpContext.AddMenuPropagatedValue(MenuItem4, Index.ToString(), ValueAdded);
                            ImpContext.AddMenuPropagatedValue(MenuItem5, _Resources.MenuName_List_MULTFREQ_LIFEFREQ, ValueAdded);

                            ImpContext.PropagateMigratedItems(GuiFileSection);
                        }
                        else if (ImpContext.GetKeywordValue(KeywordItem1).Length > 0)
                        {
                            Int32 Index = ImpContext.GetMenuSelectionByName(ListMenuName);

                            String Value1 = ImpContext.GetImportValue(KeywordItem1, ref ValueAdded);
                            String Value2 = ImpContext.GetImportValue(KeywordItem2, ref ValueAdded);
                            String Value3 = ImpContext.GetImportValue(KeywordItem3, ref ValueAdded);

                            ImpContext.AddMenuPropagatedValue(MenuItem1, Value1, ValueAdded);
                            ImpContext.AddMenuPropagatedValue(MenuItem2, Value2, ValueAdded);
                            ImpContext.AddMenuPropagatedValue(MenuItem3, Value3, ValueAdded);
                            ImpContext.AddMenuPropagatedValue(MenuItem4, Index == -1 ? String.Empty : Index.ToString(), ValueAdded);
                            ImpContext.AddMenuPropagatedValue(MenuItem5, _Resources.MenuName_List_FXY_CALC_COORD, ValueAdded);

                            ImpContext.PropagateMigratedItems(GuiFileSection);
                        }
                    }
                    break;
            }
        }

        public GridMenu GridMenu
        {
            get
            {
                return gridMenuField;
            }
            set
            {
                gridMenuField = value;
            }
        }

        [XmlElement("KeywordItem")]
        public KeywordItem[] KeywordItem
        {
            get
            {
                return keywordItemField;
            }
            set
            {
                keywordItemField = value;
            }
        }
    }

    [GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [SerializableAttribute()]
    [XmlType(Namespace = "http://www.branelor.com/2009/schemas/MenuKeywordMap", AnonymousType = true)]
    [XmlRoot(Namespace = "http://www.branelor.com/2009/schemas/MenuKeywordMap", IsNullable = false)]
    public class MapGridLifeFreqRAOS : MapItemBase
    {
        private GridMenu gridMenuField;

        private LifeFreqRAOsDataMenu lifeFreqRAOsDataMenuField;

        private KeywordItem[] keywordItemField;

        public MapGridLifeFreqRAOS()
        {
        }

        internal override bool Validate(int GenerationRuleNumber, String GenerationRuleName, Dictionary<byte, MenuDefinition> UsedMenus, Dictionary<byte, KeywordSyntax> UsedKeywords, List<String> Messages)
        {
            if (KeywordItem == null || GridMenu == null)
                return false;

            Boolean Result = true;

            if (!UsedMenus.ContainsKey(GridMenu.MenuId))
            {
                Messages.Add(String.Format(_Resources.MapValidate_UsedMenusMissing, GenerationRuleNumber, GenerationRuleName, GridMenu.MenuId));
                return false;
            }

            Int32 Count = KeywordItem.GetLength(0);
            MenuDefinition GridMenuDefinition = UsedMenus[GridMenu.MenuId];
            MenuDefinition LifeFreqMenuDefinition = UsedMenus[LifeFreqRAOsDataMenu.MenuId];

            if (Count != 8)
            {
                Messages.Add(String.Format(_Resources.MapValidate_UnsupportedCountGridLifeFreqRAOS, GenerationRuleNumber, GenerationRuleName));
                Result = false;
            }

            if (GridMenuDefinition.SlotCount != 5)
            {
                Messages.Add(String.Format(_Resources.MapValidate_IncompatibleGridSlotCount, GenerationRuleNumber, GenerationRuleName, GridMenuDefinition.Name));
                Result = false;
            }

            if (LifeFreqMenuDefinition.SlotCount != 4)
            {
                Messages.Add(String.Format(_Resources.MapValidate_IncompatibleLifeFreqSlotCount, GenerationRuleNumber, GenerationRuleName, LifeFreqMenuDefinition.Name));
                Result = false;
            }

            byte KeywordId = KeywordItem[0].KeywordId;

            foreach (KeywordItem Item in KeywordItem)
            {
                Result &= Item.Validate(GenerationRuleNumber, GenerationRuleName, UsedKeywords, Messages);

                if (KeywordId != Item.KeywordId)
                {
                    Messages.Add(String.Format(_Resources.MapValidate_UnallowedMultDefGrid, GenerationRuleNumber, GenerationRuleName));
                    Result = false;
                }
            }

            return Result;
        }

        protected override Boolean MakesReferenceTo(MenuItem ThisMenuItem)
        {
            return MapsMenu(ThisMenuItem.MenuId);
        }

        protected override Boolean MakesReferenceTo(KeywordItem ThisKeywordItem)
        {
            if (KeywordItem == null)
                return false;

            foreach (KeywordItem i in KeywordItem)
            {
                if (i.Equals(ThisKeywordItem))
                    return true;
            }

            return false;
        }

        internal override Boolean MapsMenuItem(MenuItem ThisMenuItem)
        {
            return MakesReferenceTo(ThisMenuItem);
        }

        internal override Boolean MapsKeywordItem(KeywordItem ThisKeywordItem)
        {
            return MakesReferenceTo(ThisKeywordItem);
        }
        
        internal override Boolean MapsMenu(byte MenuId)
        {
            if (GridMenu == null)
                return false;

            return GridMenu.MenuId == MenuId;
        }

        internal override Boolean MapsKeyword(byte KeywordId)
        {
            if (KeywordItem == null)
                return false;

            foreach (var i in KeywordItem)
            {
                if (i.KeywordId == KeywordId)
                    return true;
            }

            return false;
        }
        
        internal override List<MenuItem> ReferencedMenuItems(KeywordItem Entry)
        {
            if (!KeywordItem.Contains(Entry))
                return null;

            var Result = new List<MenuItem>();

            if (Entry.Item == KeywordItem[0].Item || Entry.Item == KeywordItem[3].Item)
                Result.Add(new MenuItem(GridMenu.MenuId, MenuDefinition.GridSlotNames[0]));

            if (Entry.Item == KeywordItem[1].Item || Entry.Item == KeywordItem[4].Item)
                Result.Add(new MenuItem(GridMenu.MenuId, MenuDefinition.GridSlotNames[1]));

            if (Entry.Item == KeywordItem[2].Item || Entry.Item == KeywordItem[5].Item)
                Result.Add(new MenuItem(GridMenu.MenuId, MenuDefinition.GridSlotNames[2]));

            return Result;
        }

        internal override void RunGenerate(MenuStorageHelper GenContext, KeywordLineStorage LineStorage, KeywordStorage Keyword, byte KeywordId, ref Boolean AddedSomething)
        {
            if (KeywordItem == null || KeywordItem[0].KeywordId != KeywordId)
                return;

            KeywordItem KeywordItem1 = KeywordItem[0];
            KeywordItem KeywordItem2 = KeywordItem[1];
            KeywordItem KeywordItem3 = KeywordItem[2];
            KeywordItem KeywordItem4 = KeywordItem[3];
            KeywordItem KeywordItem5 = KeywordItem[4];
            KeywordItem KeywordItem6 = KeywordItem[5];
            KeywordItem KeywordItem7 = KeywordItem[6];
            KeywordItem KeywordItem8 = KeywordItem[7];

            MenuItem MenuItem1 = new MenuItem(GridMenu.MenuId, MenuDefinition.GridSlotNames[0]);
            MenuItem MenuItem2 = new MenuItem(GridMenu.MenuId, MenuDefinition.GridSlotNames[1]);
            MenuItem MenuItem3 = new MenuItem(GridMenu.MenuId, MenuDefinition.GridSlotNames[2]);
            MenuItem MenuItem4 = new MenuItem(GridMenu.MenuId, MenuDefinition.GridSlotNames[3]); //Distinguisher
            MenuItem MenuItem5 = new MenuItem(GridMenu.MenuId, MenuDefinition.GridSlotNames[4]); //Selector

            if (String.IsNullOrEmpty(GenContext.GetUsedName(MenuItem4)))
            {
                while (GenContext.IsInProgress() && 
                    String.IsNullOrEmpty(GenContext.GetUsedName(MenuItem4)))
                {
                    GenContext.GetGivenName(MenuItem1);
                    GenContext.GetGivenName(MenuItem2);
                    GenContext.GetGivenName(MenuItem3);
                    GenContext.GetGivenName(MenuItem4);
                    GenContext.GetGivenName(MenuItem5);
                }

                while (GenContext.IsInProgress() && GenContext.GetUsedName(MenuItem5).Equals(_Resources.MenuName_List_COORD_CALC_COORD, StringComparison.OrdinalIgnoreCase))
                {
                    GenContext.GetGivenName(MenuItem1);
                    GenContext.GetGivenName(MenuItem2);
                    GenContext.GetGivenName(MenuItem3);
                    GenContext.GetGivenName(MenuItem4);
                    GenContext.GetGivenName(MenuItem5);
                }
            }

            if (!GenContext.IsInProgress())
                return;

            var LifeFreqX = new MenuItem(LifeFreqRAOsDataMenu.MenuId, LifeFreqRAOsDataMenu.LookupX);
            var LifeFreqY = new MenuItem(LifeFreqRAOsDataMenu.MenuId, LifeFreqRAOsDataMenu.LookupY);
            var LifeFreqDrn = new MenuItem(LifeFreqRAOsDataMenu.MenuId, LifeFreqRAOsDataMenu.LookupDirection);
            var LifeFreqFileName = new MenuItem(LifeFreqRAOsDataMenu.MenuId, LifeFreqRAOsDataMenu.LookupFileName);

            List<KeywordSyntaxBase> Syntax = new List<KeywordSyntaxBase>();

            Boolean SimpleOut = LineStorage.GetSyntax().FindSyntaxEntry(KeywordItem1.Item, Syntax);
            Boolean SimpleCondition = GenContext.GetUsedName(MenuItem5).Equals(_Resources.MenuName_List_COORD_CALC_COORD, StringComparison.OrdinalIgnoreCase);

            if (SimpleOut != SimpleCondition)
                return;

            String Value1 = GenContext.GetGivenName(MenuItem1);
            String Value2 = GenContext.GetGivenName(MenuItem2);
            String Value3 = GenContext.GetGivenName(MenuItem3);
            String Value4 = GenContext.GetGivenName(MenuItem4);
            GenContext.GetGivenName(MenuItem5);

            if (String.IsNullOrEmpty(Value3))
                return;

            if (SimpleOut)
            {
                LineStorage.SetEntryValue(KeywordItem1.Item, Value1);
                LineStorage.SetEntryValue(KeywordItem2.Item, Value2);
                LineStorage.SetEntryValue(KeywordItem3.Item, Value3);
            }
            else
            {
                String lookupDrn, lookupFileName;
                GetDirectionAndFileName(GenContext, LifeFreqRAOsDataMenu.MenuId, Value1, Value2, out lookupDrn, out lookupFileName);

                LineStorage.SetEntryValue(KeywordItem4.Item, Value1);
                LineStorage.SetEntryValue(KeywordItem5.Item, Value2);
                LineStorage.SetEntryValue(KeywordItem6.Item, Value3);
                LineStorage.SetEntryValue(KeywordItem7.Item, lookupDrn);

                if (lookupFileName.IndexOf('"') != -1)
                    LineStorage.SetEntryValue(KeywordItem8.Item, lookupFileName);
                else
                {
                    String value = String.Format(_Resources.MapRun_LifeFreqRAOsFileName, lookupFileName);
                    LineStorage.SetEntryValue(KeywordItem8.Item, value);
                }
            }

            while (GenContext.IsInProgress() &&
                String.IsNullOrEmpty(GenContext.GetUsedName(MenuItem3)))
            {
                GenContext.GetGivenName(MenuItem1);
                GenContext.GetGivenName(MenuItem2);
                GenContext.GetGivenName(MenuItem3);
                GenContext.GetGivenName(MenuItem4);
                GenContext.GetGivenName(MenuItem5);
            }

            if (Value4 != GenContext.GetUsedName(MenuItem4))
            {
                while (GenContext.IsInProgress() &&
                    GenContext.GetUsedName(MenuItem5).Equals(_Resources.MenuName_List_COORD_CALC_COORD, StringComparison.OrdinalIgnoreCase))
                {
                    GenContext.GetGivenName(MenuItem1);
                    GenContext.GetGivenName(MenuItem2);
                    GenContext.GetGivenName(MenuItem3);
                    GenContext.GetGivenName(MenuItem4);
                    GenContext.GetGivenName(MenuItem5);
                }
            }

            AddedSomething = true;
        }

        private void GetDirectionAndFileName(MenuStorageHelper gc, byte menuId, String menuX, String menuY, out string lookupDrn, out string lookupFileName)
        {
            lookupDrn = string.Empty;
            lookupFileName = string.Empty;

            List<MenuStorageHelper.ItemAndValueAndType> Values = new List<MenuStorageHelper.ItemAndValueAndType>();
            List<String> OutputNames = new List<string>();

            Values.Add(new MenuStorageHelper.ItemAndValueAndType(LifeFreqRAOsDataMenu.LookupX, menuX, true));
            Values.Add(new MenuStorageHelper.ItemAndValueAndType(LifeFreqRAOsDataMenu.LookupY, menuY, true));
            OutputNames.Add(LifeFreqRAOsDataMenu.LookupDirection);
            OutputNames.Add(LifeFreqRAOsDataMenu.LookupFileName);

            List<String> Ret = gc.FindFirstRowMatchingValuesAndReturnRequested(menuId, Values, OutputNames);

            if (Ret != null && Ret.Count == 2) //Data Record Found
            {
                lookupDrn = Ret[0];
                lookupFileName = Ret[1];
            }
        }

        internal override void RunImport(ImportMapper ImpContext, GuiFileSectionStorage GuiFileSection)
        {
            if (KeywordItem == null)
                return;

            if (KeywordItem.Length != 8)
                return;

            if (ImpContext.GetKeywordValue(KeywordItem[0]).Length == 0 && 
                ImpContext.GetKeywordValue(KeywordItem[3]).Length == 0)
            {
                return;
            }

            KeywordItem KeywordItem1 = KeywordItem[0];
            KeywordItem KeywordItem2 = KeywordItem[1];
            KeywordItem KeywordItem3 = KeywordItem[2];
            KeywordItem KeywordItem4 = KeywordItem[3];
            KeywordItem KeywordItem5 = KeywordItem[4];
            KeywordItem KeywordItem6 = KeywordItem[5];
            KeywordItem KeywordItem7 = KeywordItem[6];
            KeywordItem KeywordItem8 = KeywordItem[7];

            MenuStorage MenuStorage = ImpContext.GetMenuStorage(GuiFileSection, GridMenu.MenuId);

            Boolean ValueAdded = false;

            MenuItem MenuItem1 = new MenuItem(GridMenu.MenuId, MenuDefinition.GridSlotNames[0]);
            MenuItem MenuItem2 = new MenuItem(GridMenu.MenuId, MenuDefinition.GridSlotNames[1]);
            MenuItem MenuItem3 = new MenuItem(GridMenu.MenuId, MenuDefinition.GridSlotNames[2]);
            MenuItem MenuItem4 = new MenuItem(GridMenu.MenuId, MenuDefinition.GridSlotNames[3]);
            MenuItem MenuItem5 = new MenuItem(GridMenu.MenuId, MenuDefinition.GridSlotNames[4]);

            var LifeFreqX = new MenuItem(LifeFreqRAOsDataMenu.MenuId, LifeFreqRAOsDataMenu.LookupX);
            var LifeFreqY = new MenuItem(LifeFreqRAOsDataMenu.MenuId, LifeFreqRAOsDataMenu.LookupY);
            var LifeFreqDrn = new MenuItem(LifeFreqRAOsDataMenu.MenuId, LifeFreqRAOsDataMenu.LookupDirection);
            var LifeFreqFileName = new MenuItem(LifeFreqRAOsDataMenu.MenuId, LifeFreqRAOsDataMenu.LookupFileName);

            string ListMenuName = MenuStorage.MenuDefinition.Name;

            if (ImpContext.GetKeywordValue(KeywordItem4).Length > 0)
            {
                Int32 Index = ImpContext.GetMenuSelectionByName(ListMenuName);

                String Value1 = ImpContext.GetImportValue(KeywordItem4, ref ValueAdded);
                String Value2 = ImpContext.GetImportValue(KeywordItem5, ref ValueAdded);
                String Value3 = ImpContext.GetImportValue(KeywordItem6, ref ValueAdded);
                String Value4 = ImpContext.GetImportValue(KeywordItem7, ref ValueAdded);
                String Value5 = ImpContext.GetImportValue(KeywordItem8, ref ValueAdded);

                MenuStorageRow mergedRow = MenuStorage.Content.FirstOrDefault(e => e.Content[0].Value == Value1 && e.Content[1].Value == Value2);

                if (mergedRow != null)
                {
                    mergedRow.Content[2].Value = Value3;
                    mergedRow.Content[3].Value = Index.ToString();
                    mergedRow.Content[4].Value = _Resources.MenuName_List_MULTFREQ_LIFEFREQ;
                }
                else
                {
                    ImpContext.AddMenuPropagatedValue(MenuItem1, Value1, ValueAdded);
                    ImpContext.AddMenuPropagatedValue(MenuItem2, Value2, ValueAdded);
                    ImpContext.AddMenuPropagatedValue(MenuItem3, Value3, ValueAdded);
                    ImpContext.AddMenuPropagatedValue(MenuItem4, Index.ToString(), ValueAdded);
                    ImpContext.AddMenuPropagatedValue(MenuItem5, _Resources.MenuName_List_MULTFREQ_LIFEFREQ, ValueAdded);

                    ImpContext.AddMenuPropagatedValue(LifeFreqX, Value1, ValueAdded);
                    ImpContext.AddMenuPropagatedValue(LifeFreqY, Value2, ValueAdded);
                    ImpContext.AddMenuPropagatedValue(LifeFreqDrn, Value4, ValueAdded);
                    ImpContext.AddMenuPropagatedValue(LifeFreqFileName, Value5, ValueAdded);

                    //Add All
                    ImpContext.PropagateMigratedItems(GuiFileSection);
                }
            }
            else if (ImpContext.GetKeywordValue(KeywordItem1).Length > 0)
            {
                Int32 Index = ImpContext.GetMenuSelectionByName(ListMenuName);

                String Value1 = ImpContext.GetImportValue(KeywordItem1, ref ValueAdded);
                String Value2 = ImpContext.GetImportValue(KeywordItem2, ref ValueAdded);
                String Value3 = ImpContext.GetImportValue(KeywordItem3, ref ValueAdded);

                MenuStorageRow mergedRow = MenuStorage.Content.FirstOrDefault(e => e.Content[0].Value == Value1 && e.Content[1].Value == Value2);

                if (mergedRow != null)
                {
                    mergedRow.Content[2].Value = Value3;
                    mergedRow.Content[3].Value = Index == -1 ? String.Empty : Index.ToString();
                    mergedRow.Content[4].Value = _Resources.MenuName_List_FXY_CALC_COORD;
                }
                else
                {
                    ImpContext.AddMenuPropagatedValue(MenuItem1, Value1, ValueAdded);
                    ImpContext.AddMenuPropagatedValue(MenuItem2, Value2, ValueAdded);
                    ImpContext.AddMenuPropagatedValue(MenuItem3, Value3, ValueAdded);
                    ImpContext.AddMenuPropagatedValue(MenuItem4, Index == -1 ? String.Empty : Index.ToString(), ValueAdded);
                    ImpContext.AddMenuPropagatedValue(MenuItem5, _Resources.MenuName_List_FXY_CALC_COORD, ValueAdded);

                    //Add All
                    ImpContext.PropagateMigratedItems(GuiFileSection);
                }
            }

            List<String> Coords1 = MenuStorage.Content.Select(e => e.Content[0].Value).Distinct().ToList();
            List<String> Coords2 = MenuStorage.Content.Select(e => e.Content[1].Value).Distinct().ToList();

            if (Coords1.Count*Coords2.Count > MenuStorage.Content.Count)
            {
                var ValidCoord2s = MenuStorage.Content.ToLookup(e => e.Content[0].Value, e => e.Content[1].Value);

                foreach (var item in ValidCoord2s)
                {
                    foreach (var coord2 in Coords2)
                    {
                        if (!item.Contains(coord2))
                        {
                            MenuItem1 = new MenuItem(GridMenu.MenuId, MenuDefinition.GridSlotNames[0]);
                            MenuItem2 = new MenuItem(GridMenu.MenuId, MenuDefinition.GridSlotNames[1]);
                            MenuItem3 = new MenuItem(GridMenu.MenuId, MenuDefinition.GridSlotNames[2]);
                            MenuItem4 = new MenuItem(GridMenu.MenuId, MenuDefinition.GridSlotNames[3]);
                            MenuItem5 = new MenuItem(GridMenu.MenuId, MenuDefinition.GridSlotNames[4]);

                            ImpContext.AddMenuPropagatedValue(MenuItem1, item.Key, ValueAdded);
                            ImpContext.AddMenuPropagatedValue(MenuItem2, coord2, ValueAdded);
                            ImpContext.AddMenuPropagatedValue(MenuItem3, String.Empty, ValueAdded);
                            ImpContext.AddMenuPropagatedValue(MenuItem4, String.Empty, ValueAdded);
                            ImpContext.AddMenuPropagatedValue(MenuItem5, _Resources.MenuName_List_FXY_CALC_COORD, ValueAdded);
                            
                            //Add All
                            ImpContext.PropagateMigratedItems(GuiFileSection);
                        }
                    }
                }
            }
        }

        public GridMenu GridMenu
        {
            get
            {
                return gridMenuField;
            }
            set
            {
                gridMenuField = value;
            }
        }

        public LifeFreqRAOsDataMenu LifeFreqRAOsDataMenu
        {
            get
            {
                return lifeFreqRAOsDataMenuField;
            }
            set
            {
                lifeFreqRAOsDataMenuField = value;
            }
        }

        [XmlElement("KeywordItem")]
        public KeywordItem[] KeywordItem
        {
            get
            {
                return keywordItemField;
            }
            set
            {
                keywordItemField = value;
            }
        }
    }

    #endregion
}
