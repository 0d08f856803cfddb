namespace BRANELOR.Cyrarex.Core
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using BRANELOR.Cyrarex.MathsParser;
    using BRANELOR.Cyrarex.Util;
    using BRANELOR.Cyrarex.Units;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.branelor.com/2009/schemas/MenuKeywordMap")]
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "GenerationRules", Namespace = "http://www.branelor.com/2009/schemas/MenuKeywordMap", IsNullable = false)]
    public class GenerationRules
    {
        private GuiFileSectionDefinition _menuDefinitions = null;
        private KeywordFileSectionSyntax _keywordSyntaxRules = null;
        private static GenerationRules _generationRules = null;
        private static GuiFileSectionDefinition _associatedMenus = null;
        private static KeywordFileSectionSyntax _associatedSyntaxRules = null;
        private GenerationRule[] generationRuleField;

        public GenerationRules() 
        {
        }

        /// <summary>
        /// Licence module - one of LicenceModule1 (Platform), LicenceModule2 (Riser), LicenceModule3 (Hull)
        /// </summary>
        public int LicenceModule { get; set; }

        /// <summary>
        /// Returns a singleton instance of the GenerationRules - loads it from RulesLocation if required.
        /// </summary>
        public static GenerationRules GetGenerationRules(
            string                    RulesLocation, 
            GuiFileSectionDefinition  Menus, 
            KeywordFileSectionSyntax  SyntaxRules, 
            string                    Section)
        {
            if (_generationRules != null)
                if ((Menus == null && SyntaxRules == null) ||
                    (Menus == _associatedMenus && SyntaxRules == _associatedSyntaxRules))
                    return _generationRules;

            if (Menus == null || SyntaxRules == null)
                return null;

            _associatedMenus      = Menus;
            _associatedSyntaxRules = SyntaxRules;
            _generationRules       = KeywordTemplateInfo.DeserializeFromXmlResource<GenerationRules>(RulesLocation, "GenWhatToWhereGenerationRules.xml");
            if (_generationRules != null)
            {
                _generationRules._menuDefinitions   = Menus;
                _generationRules._keywordSyntaxRules = SyntaxRules;
                _generationRules.DiscoverLookupTables();
                _generationRules.ApplyConstraintsAndUnitsToMenu();
                _generationRules.EstablishMenuKeywordsForHelp();
            }
 
            return _generationRules;
        }

        /// <summary>
        /// Discover all the tables in the master GenerationRules and turn them in to equivalent, flat
        /// GenerationRule objects
        /// </summary>
        private void DiscoverLookupTables()
        {
            foreach (GenerationRule gr in this.GenerationRule)
                gr.DiscoverLookupTables();
        }

        /// <summary>
        /// Validate the generation rules against the IGUI and KSYN elements to which they refer.
        /// </summary>
        internal bool Validate(List<string> Messages)
        {
        	var retVal = true; 
        	var ruleNo = 0;

            foreach (GenerationRule usesRule in GenerationRule)
            {
                Dictionary<byte, MenuDefinition> usedMenus = new Dictionary<byte, MenuDefinition>();
                Dictionary<byte, KeywordSyntax>  usedKeywords = new Dictionary<byte, KeywordSyntax>();

                ruleNo++;
                string sourceKW = string.Format(
                    CultureInfo.CurrentCulture,
                    "source KW {0}", 
                    usesRule.UsesKeyword[0].Name);

                foreach (UsesMenu use in usesRule.UsesMenu)
                {
                    MenuDefinition usedMenu = _menuDefinitions.FindMenu(use.Name);
                    if (usedMenu == null)
                    {
                        Messages.Add(string.Format(
                            CultureInfo.CurrentCulture,
                            "Generation Rule# {0}, {1} - Unable to find Menu definition: {2}", 
                            ruleNo, sourceKW, use.Name));
                        retVal = false;
                    }
                    if (usedMenus.ContainsKey(use.MenuId))
                    {
                        Messages.Add(string.Format(
                            CultureInfo.CurrentCulture,
                            "Generation Rule# {0}, {1} - MenuId {2} is assigned to two different menus, one being '{3}'", 
                            ruleNo, sourceKW, use.MenuId, usedMenus[use.MenuId].Name));
                        retVal = false; 
                    }
                    else
                        usedMenus.Add(use.MenuId, usedMenu);
                }

                foreach (UsesKeyword use in usesRule.UsesKeyword)
                {
                    KeywordSyntax usedSyntax = _keywordSyntaxRules.FindKeywordSyntax(use.Name);
                    if (usedSyntax == null)
                    {
                        Messages.Add(string.Format(
                            CultureInfo.CurrentCulture,
                            "Generation Rule# {0}, {1} - Unable to find KSYN definition of Keyword {2}", 
                            ruleNo, sourceKW, use.Name));
                        retVal = false;
                    }
                    if (usedKeywords.ContainsKey(use.KeywordId))
                    {
                        Messages.Add(string.Format(
                            CultureInfo.CurrentCulture,
                            "Generation Rule# {0}, {1} - KeywordId {2} is assigned to two different keywords, one being '{3}'", 
                            ruleNo, sourceKW, use.KeywordId, usedKeywords[use.KeywordId].Name));
                        retVal = false;
                    }
                    else
                        usedKeywords.Add(use.KeywordId, usedSyntax);
                }

                if (usesRule.MapParam != null)
                {
                    foreach (MapParam usesMap in usesRule.MapParam)
                        retVal &= usesMap.Validate(ruleNo, sourceKW, usedMenus, usedKeywords, Messages); 
                }
                if (usesRule.Map != null)
                {
                    foreach (Map usesMap in usesRule.Map)
                        retVal &= usesMap.Validate(ruleNo, sourceKW, usedMenus, usedKeywords, Messages); 
                }
            }

            return retVal;
        }

        /// <summary>
        /// Go through all the menus and keywords named in the generation rules and set up the 
        /// downlinks that LSGUI requires to display tables, and the uplinks that the runtime
        /// also needs
        /// </summary>
        private void ApplyConstraintsAndUnitsToMenu()
        {
            foreach (GenerationRule gr in GenerationRule)
            {
                Dictionary<byte, MenuDefinition> usedMenus    = new Dictionary<byte, MenuDefinition>();
                Dictionary<byte, KeywordSyntax>  usedKeywords = new Dictionary<byte, KeywordSyntax>();

                foreach (UsesMenu use in gr.UsesMenu)
                {
                    MenuDefinition usedMenu = _menuDefinitions.FindMenu(use.Name);
                    if (usedMenu != null)
                        usedMenus.Add(use.MenuId, usedMenu);
                }

                foreach (UsesKeyword use in gr.UsesKeyword)
                {
                    KeywordSyntax usedSyntax = _keywordSyntaxRules.FindKeywordSyntax(use.Name);
                    if (usedSyntax != null)
                        usedKeywords.Add(use.KeywordId, usedSyntax);
                }

                if (gr.Map != null)
                {
                    foreach (Map map in gr.Map)
                        ApplyConstraintsAndUnitsToMenu(usedMenus, usedKeywords, map);
                }
            }
        }

        /// <summary>
        /// Any Menu or keyword with it's entries pulled in via <Map> declarations is missing one important piece of 
        /// information. It does not have a concept of it's own Array in the input file (<MapArray>). Add the link between
        /// an array in the file and the list of entries from the data dictionary that will be fed with that particular data.
        /// </summary>
        private static void ApplyConstraintsAndUnitsToMenu(
            Dictionary<byte, MenuDefinition> usedMenus, 
            Dictionary<byte, KeywordSyntax>  usedKeywords, 
            Map                              thisMap)
        {
            if (thisMap.Item is MapNamedTable)
            {
                MapNamedTable namedTable = thisMap.Item as MapNamedTable;

                // For this map, add the array constraints' members to the appropriate elements in the menu
                ConstraintList tableConstraint = KeywordTemplateInfo.Constraints["VertArraySize"];
                foreach (MenuItem menuItem in namedTable.MenuItem)
                {
                    MenuDefinition usedMenu = new MenuDefinition();
                    if (usedMenus.TryGetValue(menuItem.MenuId, out usedMenu))
                    {
                        SlotDefinition menuSlot = usedMenu.FindSlotByName(menuItem.Item);
                        if (menuSlot == null) 
                            continue;
                        if (menuSlot.Constraint == null)
                            menuSlot.Constraint = tableConstraint;
                        else
                        if (!menuSlot.Constraint.IsSameOrBuiltFrom(tableConstraint))
                        {
                            menuSlot.Constraint = menuSlot.Constraint.Clone();
                            menuSlot.Constraint.Merge(tableConstraint);
                        }
                    }
                }
            }

            if (thisMap.Item is MapDirect)
            {
                MapDirect directMap        = thisMap.Item as MapDirect;
                MenuItem  menuItem         = directMap.MenuItem;
                KeywordItem keywordItem    = directMap.KeywordItem;

                ApplyConstraintsAndUnitsToMenu(usedMenus, usedKeywords, menuItem, keywordItem);
                return;
            }

            if (thisMap.Item is MapDirectGen)
            {
                MapDirectGen direct        = thisMap.Item as MapDirectGen;
                MenuItem     menuItem      = direct.MenuItem;
                KeywordItem  keywordItem   = direct.DirectGen[0];

                ApplyConstraintsAndUnitsToMenu(usedMenus, usedKeywords, menuItem, keywordItem);           
                return;
            }

            if (thisMap.Item is MapGeomSets)
            {
                MapGeomSets Geom         = thisMap.Item as MapGeomSets;
                MenuItem    menuItem;
                KeywordItem kwItem;

                //Geometry
                menuItem = Geom.MenuFlexSetName;
                kwItem   = Geom.KeywordFlexSetName;
                ApplyConstraintsAndUnitsToMenu(usedMenus, usedKeywords, menuItem, kwItem);

                menuItem = Geom.MenuFlexEIyy;
                kwItem   = Geom.KeywordFlexEIyy;
                ApplyConstraintsAndUnitsToMenu(usedMenus, usedKeywords, menuItem, kwItem);

                menuItem = Geom.MenuFlexEIyy;
                kwItem   = Geom.KeywordFlexEIyyCurve;
                ApplyConstraintsAndUnitsToMenu(usedMenus, usedKeywords, menuItem, kwItem);

                menuItem = Geom.MenuFlexEIyy;
                kwItem   = Geom.KeywordFlexEICurve;
                ApplyConstraintsAndUnitsToMenu(usedMenus, usedKeywords, menuItem, kwItem);

                menuItem = Geom.MenuFlexEIyy;
                kwItem   = Geom.KeywordFlexEIHystCurve;
                ApplyConstraintsAndUnitsToMenu(usedMenus, usedKeywords, menuItem, kwItem);

                menuItem = Geom.MenuFlexEIzz;
                kwItem   = Geom.KeywordFlexEIzz;
                ApplyConstraintsAndUnitsToMenu(usedMenus, usedKeywords, menuItem, kwItem);

                menuItem = Geom.MenuFlexEIzz;
                kwItem   = Geom.KeywordFlexEIzzCurve;
                ApplyConstraintsAndUnitsToMenu(usedMenus, usedKeywords, menuItem, kwItem);

                menuItem = Geom.MenuFlexGJ;
                kwItem   = Geom.KeywordFlexGJ;
                ApplyConstraintsAndUnitsToMenu(usedMenus, usedKeywords, menuItem, kwItem);

                menuItem = Geom.MenuFlexGJ;
                kwItem   = Geom.KeywordFlexGJCurve;
                ApplyConstraintsAndUnitsToMenu(usedMenus, usedKeywords, menuItem, kwItem);

                menuItem = Geom.MenuFlexEA;
                kwItem   = Geom.KeywordFlexEA;
                ApplyConstraintsAndUnitsToMenu(usedMenus, usedKeywords, menuItem, kwItem);

                menuItem = Geom.MenuFlexEA;
                kwItem   = Geom.KeywordFlexEACurve;
                ApplyConstraintsAndUnitsToMenu(usedMenus, usedKeywords, menuItem, kwItem);

                menuItem = Geom.MenuFlexm;
                kwItem   = Geom.KeywordFlexm;
                ApplyConstraintsAndUnitsToMenu(usedMenus, usedKeywords, menuItem, kwItem);

                menuItem = Geom.MenuFlexp;
                kwItem   = Geom.KeywordFlexp;
                ApplyConstraintsAndUnitsToMenu(usedMenus, usedKeywords, menuItem, kwItem);

                menuItem = Geom.MenuFlexDi;
                kwItem   = Geom.KeywordFlexDi;
                ApplyConstraintsAndUnitsToMenu(usedMenus, usedKeywords, menuItem, kwItem);

                menuItem = Geom.MenuFlexDd;
                kwItem   = Geom.KeywordFlexDd;
                ApplyConstraintsAndUnitsToMenu(usedMenus, usedKeywords, menuItem, kwItem);

                menuItem = Geom.MenuFlexDb;
                kwItem   = Geom.KeywordFlexDb;
                ApplyConstraintsAndUnitsToMenu(usedMenus, usedKeywords, menuItem, kwItem);

                menuItem = Geom.MenuFlexDo;
                kwItem   = Geom.KeywordFlexDo;
                ApplyConstraintsAndUnitsToMenu(usedMenus, usedKeywords, menuItem, kwItem);

                menuItem = Geom.MenuFlexDc;
                kwItem   = Geom.KeywordFlexDc;
                ApplyConstraintsAndUnitsToMenu(usedMenus, usedKeywords, menuItem, kwItem);
                

                menuItem = Geom.MenuRigidElasticSetName;
                kwItem   = Geom.KeywordRigidElasticSetName;
                ApplyConstraintsAndUnitsToMenu(usedMenus, usedKeywords, menuItem, kwItem);

                menuItem = Geom.MenuRigidElasticE;
                kwItem   = Geom.KeywordRigidElasticE;
                ApplyConstraintsAndUnitsToMenu(usedMenus, usedKeywords, menuItem, kwItem);

                menuItem = Geom.MenuRigidElasticE;
                kwItem   = Geom.KeywordRigidElasticECurve;
                ApplyConstraintsAndUnitsToMenu(usedMenus, usedKeywords, menuItem, kwItem);
 
                menuItem = Geom.MenuRigidElasticG;
                kwItem   = Geom.KeywordRigidElasticG;
                ApplyConstraintsAndUnitsToMenu(usedMenus, usedKeywords, menuItem, kwItem);

                menuItem = Geom.MenuRigidElasticDo;
                kwItem   = Geom.KeywordRigidElasticDo;
                ApplyConstraintsAndUnitsToMenu(usedMenus, usedKeywords, menuItem, kwItem);

                menuItem = Geom.MenuRigidElasticDi;
                kwItem   = Geom.KeywordRigidElasticDi;
                ApplyConstraintsAndUnitsToMenu(usedMenus, usedKeywords, menuItem, kwItem);

                menuItem = Geom.MenuRigidElasticrho;
                kwItem   = Geom.KeywordRigidElasticrho;
                ApplyConstraintsAndUnitsToMenu(usedMenus, usedKeywords, menuItem, kwItem);

                menuItem = Geom.MenuRigidElasticA;
                kwItem   = Geom.KeywordRigidElasticA;
                ApplyConstraintsAndUnitsToMenu(usedMenus, usedKeywords, menuItem, kwItem);

                menuItem = Geom.MenuRigidElasticI;
                kwItem   = Geom.KeywordRigidElasticI;
                ApplyConstraintsAndUnitsToMenu(usedMenus, usedKeywords, menuItem, kwItem);

                menuItem = Geom.MenuRigidElasticJ;
                kwItem   = Geom.KeywordRigidElasticJ;
                ApplyConstraintsAndUnitsToMenu(usedMenus, usedKeywords, menuItem, kwItem);

                menuItem = Geom.MenuRigidElasticDd;
                kwItem   = Geom.KeywordRigidElasticDd;
                ApplyConstraintsAndUnitsToMenu(usedMenus, usedKeywords, menuItem, kwItem);

                menuItem = Geom.MenuRigidElasticDb;
                kwItem   = Geom.KeywordRigidElasticDb;
                ApplyConstraintsAndUnitsToMenu(usedMenus, usedKeywords, menuItem, kwItem);

                menuItem = Geom.MenuRigidElasticDc;
                kwItem   = Geom.KeywordRigidElasticDc;
                ApplyConstraintsAndUnitsToMenu(usedMenus, usedKeywords, menuItem, kwItem);

              
                menuItem = Geom.MenuRigidPlasticSetName;
                kwItem   = Geom.KeywordRigidPlasticSetName;
                ApplyConstraintsAndUnitsToMenu(usedMenus, usedKeywords, menuItem, kwItem);

                menuItem = Geom.MenuRigidPlasticHardening;
                kwItem   = Geom.KeywordRigidPlasticHardeningName;
                ApplyConstraintsAndUnitsToMenu(usedMenus, usedKeywords, menuItem, kwItem);

                menuItem = Geom.MenuRigidPlasticE;
                kwItem   = Geom.KeywordRigidPlasticE;
                ApplyConstraintsAndUnitsToMenu(usedMenus, usedKeywords, menuItem, kwItem);

                menuItem = Geom.MenuRigidPlasticG;
                kwItem   = Geom.KeywordRigidPlasticG;
                ApplyConstraintsAndUnitsToMenu(usedMenus, usedKeywords, menuItem, kwItem);

                menuItem = Geom.MenuRigidPlasticDo;
                kwItem   = Geom.KeywordRigidPlasticDo;
                ApplyConstraintsAndUnitsToMenu(usedMenus, usedKeywords, menuItem, kwItem);

                menuItem = Geom.MenuRigidPlasticDi;
                kwItem   = Geom.KeywordRigidPlasticDi;
                ApplyConstraintsAndUnitsToMenu(usedMenus, usedKeywords, menuItem, kwItem);

                menuItem = Geom.MenuRigidPlasticrho;
                kwItem   = Geom.KeywordRigidPlasticrho;
                ApplyConstraintsAndUnitsToMenu(usedMenus, usedKeywords, menuItem, kwItem);

                menuItem = Geom.MenuRigidPlasticA;
                kwItem   = Geom.KeywordRigidPlasticA;
                ApplyConstraintsAndUnitsToMenu(usedMenus, usedKeywords, menuItem, kwItem);

                menuItem = Geom.MenuRigidPlasticI;
                kwItem   = Geom.KeywordRigidPlasticI;
                ApplyConstraintsAndUnitsToMenu(usedMenus, usedKeywords, menuItem, kwItem);

                menuItem = Geom.MenuRigidPlasticJ;
                kwItem   = Geom.KeywordRigidPlasticJ;
                ApplyConstraintsAndUnitsToMenu(usedMenus, usedKeywords, menuItem, kwItem);

                menuItem = Geom.MenuRigidPlasticDd;
                kwItem   = Geom.KeywordRigidPlasticDd;
                ApplyConstraintsAndUnitsToMenu(usedMenus, usedKeywords, menuItem, kwItem);

                menuItem = Geom.MenuRigidPlasticDb;
                kwItem   = Geom.KeywordRigidPlasticDb;
                ApplyConstraintsAndUnitsToMenu(usedMenus, usedKeywords, menuItem, kwItem);

                menuItem = Geom.MenuRigidPlasticDc;
                kwItem   = Geom.KeywordRigidPlasticDc;
                ApplyConstraintsAndUnitsToMenu(usedMenus, usedKeywords, menuItem, kwItem);


                menuItem = Geom.MenuMooringSetName;
                kwItem   = Geom.KeywordMooringSetName;
                ApplyConstraintsAndUnitsToMenu(usedMenus, usedKeywords, menuItem, kwItem);

                menuItem = Geom.MenuMooringEA;
                kwItem   = Geom.KeywordMooringEA;
                ApplyConstraintsAndUnitsToMenu(usedMenus, usedKeywords, menuItem, kwItem);

                menuItem = Geom.MenuMooringEA;
                kwItem   = Geom.KeywordMooringEACurve;
                ApplyConstraintsAndUnitsToMenu(usedMenus, usedKeywords, menuItem, kwItem);

                menuItem = Geom.MenuMooringM;
                kwItem   = Geom.KeywordMooringM;
                ApplyConstraintsAndUnitsToMenu(usedMenus, usedKeywords, menuItem, kwItem);

                menuItem = Geom.MenuMooringDo;
                kwItem   = Geom.KeywordMooringDo;
                ApplyConstraintsAndUnitsToMenu(usedMenus, usedKeywords, menuItem, kwItem);

                menuItem = Geom.MenuMooringDd;
                kwItem   = Geom.KeywordMooringDd;
                ApplyConstraintsAndUnitsToMenu(usedMenus, usedKeywords, menuItem, kwItem);

                menuItem = Geom.MenuMooringDb;
                kwItem   = Geom.KeywordMooringDb;
                ApplyConstraintsAndUnitsToMenu(usedMenus, usedKeywords, menuItem, kwItem);

            }
            return;
        }

        /// <summary>
        /// As part of the config transforms, ensure that menus and keywords with constraints etc can relate
        /// alternative entry names in the gui file back to the correct definition in the syntax.
        /// </summary>
        private static void ApplyConstraintsAndUnitsToMenu(
            Dictionary<byte, MenuDefinition> usedMenus,
            Dictionary<byte, KeywordSyntax>  usedKeywords, 
            MenuItem                         menuItem, 
            KeywordItem                      kwItem)
        {
            MenuDefinition menuDef = new MenuDefinition();
            KeywordSyntax  kwDef   = new KeywordSyntax();

            ConstraintList tableConstraint     = null;
            KeywordEntrySyntaxDimension tableDimension = KeywordEntrySyntaxDimension.None;
            UnitsDescription tableUnits        = null;
            string tableDescription            = null;
            bool   optional                    = false;

            if (usedKeywords.TryGetValue(kwItem.KeywordId, out kwDef))
            {
                List<KeywordSyntaxBase> entryPath = new List<KeywordSyntaxBase>();
                if (!kwDef.FindSyntaxEntry(kwItem.Item, entryPath))
                    return;  // can't find so nothing to guess
                KeywordLineSyntax  line       = entryPath[entryPath.Count-1] as KeywordLineSyntax;
                KeywordEntrySyntax kwEntry    = line.GetEntrySyntaxByName(kwItem.Item);
                tableConstraint                = kwEntry.Constraint;
                if (kwEntry.DimensionSpecified)
                {
                    tableDimension = kwEntry.Dimension;
                    tableUnits = kwEntry.Units;
                }
                tableDescription               = kwEntry.Description;
                optional                       = line.EntryOptional(kwEntry);
            }

            if (usedMenus.TryGetValue(menuItem.MenuId, out menuDef))
            {
                SlotDefinition menuSlot = menuDef.FindSlotByName(menuItem.Item);
                if (menuSlot == null)
                    return;
                if (tableConstraint != null)
                {
                    if (menuSlot.Constraint == null)
                        menuSlot.Constraint = tableConstraint;
                    else
                    if (!menuSlot.Constraint.IsSameOrBuiltFrom(tableConstraint))
                    {
                        menuSlot.Constraint = menuSlot.Constraint.Clone();
                        menuSlot.Constraint.Merge(tableConstraint);
                    }
                }
                if (!menuSlot.DimensionSpecified)
                {
                    menuSlot.Dimension = tableDimension;
                    menuSlot.Units = tableUnits;
                }
                else
                    if (menuSlot.Dimension != tableDimension)
                    {
                        // Parameters will have different syntax dimensions than their menu counterparts.
                    }

                if (optional && menuSlot.Optional == SlotDefinitionOptional.Required)
                    menuSlot.Optional = SlotDefinitionOptional.Optional;

                menuSlot.Description = tableDescription;
            }
        }



        /// <summary>
        /// Determines (heuristically) which keyword we should display help on, if the operator asks for help
        /// on a menu, or if he asks for help on a keyword and this keyword is associated with a menu.
        /// Details on the heuristic... 
        /// If we find a keyword that does not modify the menu mapped to it, AND the keyword is not found
        /// in any other mapping which also modifies that menu, we use this.
        /// If we don't find such a keyword, or cannot decide, the keyword modified the highest number
        /// of args of the menu in question is our help.
        /// If no such keyword is found any other keyword mapped to the menu is selected.
        /// </summary>
        public void EstablishMenuKeywordsForHelp()
        {
            // The set of candidate keywords to present for help
            Dictionary<MenuDefinition, KeywordSyntax> candidates = new Dictionary<MenuDefinition, KeywordSyntax>();

            // The set of preferred keywords to present for help
            Dictionary<MenuDefinition, bool> seen       = new Dictionary<MenuDefinition, bool>();

            foreach (GenerationRule gr in GenerationRule)
            {
                gr.EstablishMenuKeywordsForHelp(_keywordSyntaxRules, _menuDefinitions, candidates, seen);
            }

            foreach (MenuDefinition item in candidates.Keys)
            {
                item.KeywordForHelp = candidates[item];
            }
        }

        /// <summary>
        /// Generates the MenuDefinition in memory from the Keyword data
        /// This is pretty complex - it's worth explaining how it works.
        /// For each GenerationRule
        ///   Check that the keywords in the map are present in the KeywordFileSectionStorage
        ///   If not, then do not translate data for this rule
        /// This works fine if none of the keywords have 'real data' - even if this is present
        /// in the file. However, some keywords are a special case and must be translated, but
        /// also placed in the changedKeywords list to be used for validation at generation time.
        /// These keywords are:
        ///   SET
        /// </summary>
        public bool Import(KeywordFileSectionStorage sourceKeywordFileSection, IEnumerable<string> changedKeywords, GuiFileSectionStorage targetGuiFileSection, Dictionary<string, EqValue> userParameters, bool includeEmptyMenus = false)
        {
            bool retVal = true;
            foreach (GenerationRule usesRule in GenerationRule)
            {
                retVal &= usesRule.Import(
                    sourceKeywordFileSection,
                    changedKeywords,
                    targetGuiFileSection, 
                    userParameters,
                    includeEmptyMenus);
            }

            return retVal;
        }

        /// <summary>
        /// Creates target Keyword Storage and populates it from the GUI
        /// </summary>
        public bool Generate(GuiFileSectionStorage sourceGuiFileSection,
                             GuiFileSectionStorage sourceAssocGuiFileSection,
                             KeywordFileSectionStorage targetKeywordFileSection, 
                             KeywordFileSectionSyntax targetKeywordFileSectionSyntax,
                             List<string> keywordRemovalList, 
                             Dictionary<string, EqValue> userParameters,
                             UnitSystem unitSystem)
        {
            bool retVal = true;
            foreach (GenerationRule usesRule in GenerationRule)
            {
                retVal &= usesRule.Generate(
                    sourceGuiFileSection,
                    sourceAssocGuiFileSection,
                    targetKeywordFileSection,
                    targetKeywordFileSectionSyntax,
                    keywordRemovalList, 
                    userParameters,
                    unitSystem);
            }
            targetKeywordFileSection.PurgeSuppressedKeywords();

            return retVal;
        }

        internal HashSet<string> GetAssociatedMenuNames(string menuName) 
        {
            return this.GenerationRule.Aggregate(
                new HashSet<string>(),
                (r, k) =>
                {
                    var allMenus    = k.UsesMenu.Select(p => p.Name);
                    if (allMenus.Contains(menuName))
                        r.UnionWith(allMenus.Except(menuName.AsEnumerable()));
                    return r;
                });
        }

        internal HashSet<string> GetAssociatedKeywordNames(string keywordName)
        {
            return this.GenerationRule.Aggregate(
                new HashSet<string>(),
                (r, k) =>
                {
                    var allKeywords = k.UsesKeyword.Select(p => p.Name);
                    if (allKeywords.Contains(keywordName))
                        r.UnionWith(allKeywords.Except(keywordName.AsEnumerable()));
                    return r;
                });
        }

        internal void GetAffectedKeywordNames(string menuName, HashSet<string> keywordNames)
        {
            this.GenerationRule
                .Where(e => e.UsesMenu.FirstOrDefault(p => (p.Name == menuName)) != null)
                .Aggregate(
                    keywordNames,
                    (r, e) =>
                {
                    e.GetAffectedKeywordNames(menuName, r);
                    return r;
                });
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("GenerationRule")]
        public GenerationRule[] GenerationRule
        {
            get
            {
                return this.generationRuleField;
            }
            set
            {
                this.generationRuleField = value;
            }
        }
    }

    /// <summary>
    /// A small class so we can look up KSYN entries by menu+item, menu or keyword+item, or keyword
    /// </summary>
    public class GenWhatWhere
    {
        /// <summary>
        /// reference to the syntax line definition (not the actual keyword line)
        /// </summary>
        private KeywordLineSyntax _keywordName;
        private KeywordStorageContainer _keywordStorageContainer;

        public GenWhatWhere()
        {
            _keywordName = null;
            _keywordStorageContainer = null;
        }
        public GenWhatWhere(KeywordLineSyntax Syntax, KeywordStorageContainer Storage)
        {
            _keywordName = Syntax;
            _keywordStorageContainer = Storage;
        }

        public static implicit operator KeywordLineSyntax(GenWhatWhere ThisObj)
        {
            return ThisObj._keywordName;
        }

        public static implicit operator KeywordStorageContainer(GenWhatWhere ThisObj)
        {
            return ThisObj._keywordStorageContainer;
        }

        /// <summary>
        /// Overloads the referential equality of two generator rules to ensure
        /// that two rules based on the same keyword type. Needed for comparison
        /// of drag elements controlling the viscous mean drift effect.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (base.Equals(obj))
            {
                return true;
            }

            GenWhatWhere target = obj as GenWhatWhere;
            if (target == null)
            {
                return false;
            }

            if (_keywordName != target._keywordName)
            {
                return false;
            }

            return IdenticalLines(this._keywordStorageContainer, target._keywordStorageContainer);
        }

        public override int GetHashCode()
        {
            return _keywordName.ToString().GetHashCode();
        }

        private bool IdenticalLines(KeywordStorageContainer lhs, KeywordStorageContainer rhs)
        {
            if (lhs == null && rhs == null)
            {
                return true;
            }

            if (lhs == null || rhs == null)
            {
                return false;
            }

            if (lhs.GetSyntax() != rhs.GetSyntax())
            {
                return false;
            }

            if (lhs.Content.Count != rhs.Content.Count)
            {
                return false;
            }

            for (int lineNo = 0; lineNo < lhs.Content.Count; lineNo++)
            {
                KeywordStorageBase lhsLine = lhs.Content[lineNo];
                KeywordStorageBase rhsLine = rhs.Content[lineNo];

                if (lhsLine.GetType() != rhsLine.GetType())
                {
                    return false;
                }

                if (lhsLine is KeywordLineStorage && ((KeywordLineStorage)lhsLine).GetSyntax() != ((KeywordLineStorage)rhsLine).GetSyntax())
                {
                    return false;
                }

                if (lhsLine is KeywordStorageContainer && !IdenticalLines((KeywordStorageContainer)lhsLine, (KeywordStorageContainer)rhsLine))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
