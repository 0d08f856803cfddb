using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using BRANELOR.Cyrarex.Units;
using BRANELOR.Cyrarex.MathsParser;

namespace BRANELOR.Cyrarex.Core
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.branelor.com/2009/schemas/MenuKeywordMap")]
	[System.Xml.Serialization.XmlRootAttribute(Namespace = "http://www.branelor.com/2009/schemas/MenuKeywordMap", IsNullable = false)]
	public class GenerationRule
	{

		private Dictionary<MenuItem, List<MapItemAndParam>> _slotMapsSyntax;
		private Dictionary<KeywordItem, List<MapItemAndParam>> _syntaxMapsSlot;
		private Dictionary<byte, bool> _referenceOnlyKeyword;
		private Dictionary<byte, bool> _referenceOnlyMenu;
		private List<MapNamedTable> _menuLookupTables;

		private UsesKeyword[] usesKeywordField;

		private UsesMenu[] usesMenuField;

		private MapParam[] mapParamField;

		private Map[] mapField;

		[System.Xml.Serialization.XmlElementAttribute("UsesKeyword")]
		public UsesKeyword[] UsesKeyword
		{
			get
			{
				return this.usesKeywordField;
			}
			set
			{
				this.usesKeywordField = value;
			}
		}

		[System.Xml.Serialization.XmlElementAttribute("UsesMenu")]
		public UsesMenu[] UsesMenu
		{
			get
			{
				return this.usesMenuField;
			}
			set
			{
				this.usesMenuField = value;
			}
		}

		[System.Xml.Serialization.XmlElementAttribute("MapParam")]
		public MapParam[] MapParam
		{
			get
			{
				return this.mapParamField;
			}
			set
			{
				this.mapParamField = value;
			}
		}

		[System.Xml.Serialization.XmlElementAttribute("Map")]
		public Map[] Map
		{
			get
			{
				return this.mapField;
			}
			set
			{
				this.mapField = value;
			}
		}

		internal bool DoesSlotMapToSyntax(MenuItem ThisMenuItem, byte KeywordId)
		{
			if (!DoesSlotMapToSyntax(ThisMenuItem))
				return false;

			foreach (MapItemAndParam mapItemParam in _slotMapsSyntax[ThisMenuItem])
				if (mapItemParam.MapItem.MapsKeyword(KeywordId))
					return true;

			return false;
		}


		internal bool DoesSlotMapToSyntaxInContext(MenuItem ThisMenuItem, byte KeywordId, MenuStorageHelper GenContext)
		{
			if (!DoesSlotMapToSyntaxInContext(ThisMenuItem, GenContext))
				return false;

			List<MapItemAndParam> maps = _slotMapsSyntax[ThisMenuItem];
			foreach (MapItemAndParam mapItemParam in maps)
				if (mapItemParam.MapItem.MapsKeyword(KeywordId))
					return true;

			return false;
		}

		internal bool DoesSlotMapToSyntax(MenuItem ThisMenuItem)
		{
			return GetSlotMapToSyntax(ThisMenuItem) != null;
		}

		internal bool DoesSlotMapToSyntaxInContext(MenuItem ThisMenuItem, MenuStorageHelper GenContext)
		{
			List<MapItemAndParam> maps = GetSlotMapToSyntax(ThisMenuItem);
			if (maps == null)
				return false;
			
			foreach (MapItemAndParam mapItemParam in maps)
			{
				if (GenContext.MapParamIsAffected(mapItemParam))
				{
					return true;
				}
			}
			return false;
		}

		private List<MapItemAndParam> GetSlotMapToSyntax(MenuItem ThisMenuItem)
		{
			if (_slotMapsSyntax == null)
				_slotMapsSyntax = new Dictionary<MenuItem , List<MapItemAndParam>>();
			
			if (_slotMapsSyntax.ContainsKey(ThisMenuItem))
				return _slotMapsSyntax[ThisMenuItem];

			_slotMapsSyntax[ThisMenuItem] = null;
			foreach (Map map in this.Map)
			{ 
				MapItemBase mapItem = map.Item as MapItemBase;
				if (mapItem != null && mapItem.MapsMenuItem(ThisMenuItem))
				{
					MapItemAndParam mapItemParam = new MapItemAndParam(mapItem, map.Parameter, map.ParameterValue);
					List<MapItemAndParam> mapsMenuEntry = _slotMapsSyntax[ThisMenuItem];
					if (mapsMenuEntry == null)
					{ 
						mapsMenuEntry = new List<MapItemAndParam>();
						_slotMapsSyntax[ThisMenuItem] = mapsMenuEntry;
					}
					mapsMenuEntry.Add(mapItemParam);
				}
			}

			return _slotMapsSyntax[ThisMenuItem];
		}

		internal bool DoesSyntaxMapToSlot(KeywordItem ThisKeywordItem)
		{
			if (_syntaxMapsSlot == null)
				_syntaxMapsSlot = new Dictionary<KeywordItem, List<MapItemAndParam>>();
			
			if (_syntaxMapsSlot.ContainsKey(ThisKeywordItem))
				return _syntaxMapsSlot[ThisKeywordItem] != null;
			
			_syntaxMapsSlot[ThisKeywordItem] = null;
			foreach (Map map in this.Map)
			{ 
				MapItemBase mapItem = map.Item as MapItemBase;
				if (mapItem != null && mapItem.MapsKeywordItem(ThisKeywordItem))
				{
					MapItemAndParam mapItemParam = new MapItemAndParam(mapItem, map.Parameter, map.ParameterValue);
					List<MapItemAndParam> mapsForKeyword = _syntaxMapsSlot[ThisKeywordItem];
					if (mapsForKeyword == null)
					{
						mapsForKeyword = new List<MapItemAndParam>();
						_syntaxMapsSlot[ThisKeywordItem] = mapsForKeyword;
					}
					mapsForKeyword.Add(mapItemParam);
				}
			}
			return _syntaxMapsSlot[ThisKeywordItem] != null;
		}

		/// <summary>
		/// Discover lookup tables
		/// </summary>
		internal void DiscoverLookupTables()
		{
			if (this.Map == null)
				return;

			foreach (Map map in this.Map)
			{
				MapItemBase mapItem = map.Item as MapItemBase;
				if (mapItem != null)
				{ 
					mapItem.DiscoverLookupTables(ref _menuLookupTables);
				}
			}
		}

		public bool Import(KeywordFileSectionStorage sourceKeywordFileSection, IEnumerable<string> changedKeywords, GuiFileSectionStorage targetGuiFileSection, Dictionary<string, EqValue> userParameters, bool includeEmptyMenus = false)
		{
			//Extract the keywords for this rule from the existing file
			Dictionary<byte, KeywordStorage> keywordUsage = new Dictionary<byte, KeywordStorage>();
			Dictionary<byte, MenuDefinition> menuUsage = new Dictionary<byte, MenuDefinition>();
			List<MapItemAndParam> importAlwaysMaps = new List<MapItemAndParam>();
			bool hasValidKeyword = (changedKeywords == null);
			foreach (UsesKeyword uses in this.UsesKeyword)
			{
				KeywordStorage ks = sourceKeywordFileSection.FindKeyword(uses.Name);
				if (ks != null)
				{
					if (changedKeywords != null && changedKeywords.Contains(ks.Syntax.Name, StringComparer.OrdinalIgnoreCase))
						hasValidKeyword = true;

					keywordUsage.Add(uses.KeywordId, ks);
					List<MapItemAndParam> maps = GetEmptyKeywordMapList(uses.KeywordId);
					if (maps != null)
					{
						importAlwaysMaps.AddRange(maps);
					}
				}
			}

			//If none of the keywords used by this rule exist in the file nothing more to do
			//The other reason to exit here is that none of the changed keywords relate to this rule.
			if (keywordUsage.Count < 1 || !hasValidKeyword)
				return true;

			foreach (UsesMenu uses in this.UsesMenu)
			{
				bool menuFound = false;
				foreach (MenuDefinition menuDef in targetGuiFileSection.GuiFileSectDefs.MenuDefinitions)
				{
					if (uses.Name == menuDef.Name)
					{
						menuFound = true;
						menuUsage.Add(uses.MenuId, menuDef);
						break;
					}
				}
				if (!menuFound)
					return false;
			}

			ImportMapper importContext = new ImportMapper(this, keywordUsage, menuUsage, _menuLookupTables, this.MapParam, userParameters);
			bool Cont = !(!importContext.IsInProgress() && importAlwaysMaps != null && importAlwaysMaps.Count == 0);
			while (Cont)
			{
				importContext.StartPass(targetGuiFileSection);
				foreach (MapItemAndParam map in importAlwaysMaps)
				{
					if (importContext.MapParamIsAffected(map))
						map.MapItem.RunImport(importContext, targetGuiFileSection);
				}
				importContext.EndPass(targetGuiFileSection); //Link lookups
				importContext.AddMenuItemsForActivedLookups();
				Cont = importContext.IsInProgress();
			}

			if (includeEmptyMenus)
			{
				foreach (var menudefKeyVal in menuUsage.Where(e => !IsReferenceOnlyMenu(e.Key) && targetGuiFileSection.GetMenuStorage(e.Value) == null))
				{
					importContext.GetMenuStorage(targetGuiFileSection, menudefKeyVal.Key);
				}
			}

			return true;
		}


		internal List<MapItemAndParam> GetMapsForItem(KeywordItem RequestedItem)
		{
			if (DoesSyntaxMapToSlot(RequestedItem))
				return _syntaxMapsSlot[RequestedItem];
			
			return null;
		}

		internal List<MapItemAndParam> GetAlwaysRunMaps(MenuStorageHelperBase MapContext)
		{
			List<MapItemAndParam> mapItems = new List<MapItemAndParam>();
			foreach (Map map in this.Map)
			{
				MapItemBase mapItem = map.Item as MapItemBase;
				if (mapItem != null && mapItem.AlwaysRun(MapContext))
				{
					MapItemAndParam mapItemAp = new MapItemAndParam(mapItem, map.Parameter, map.ParameterValue);
					mapItems.Add(mapItemAp);
				}
			}
			return mapItems;
		}

		/// <summary>
		/// Called by the combiner to check that a given keyword item is not mapped more than once
		/// </summary>
		internal bool CheckDoubleMapping(KeywordItem Entry, List<MenuItem> LocalRefMenuItems, List<MenuItem> GlobalRefMenuItems)
		{
			foreach (Map map in this.Map)
			{ 
				MapItemBase mapItem = map.Item as MapItemBase;
				if (mapItem != null)
				{ 
					List<MenuItem> lst = mapItem.ReferencedMenuItems(Entry);
					if (lst != null)
					{
						foreach (MenuItem mitm in lst)
						{ 
							if (GlobalRefMenuItems.Contains(mitm))
								return false;
						}
						LocalRefMenuItems.AddRange(lst);
					}
				}
			}

			return true;
		}


		/// <summary>
		/// Take a section storage section and generate rules using the maps generated in this class
		/// </summary>
		internal bool Generate(GuiFileSectionStorage sourceGuiFileSection, GuiFileSectionStorage sourceAssocGuiFileSection, KeywordFileSectionStorage targetKeywordFileSection, KeywordFileSectionSyntax targetKeywordFileSectionSyntax, List<string> keywordRemovalList, Dictionary<string, EqValue> userParameters, UnitSystem unitSystem)
		{
			//Grab the menus required for this rule from the InputSection and the KeywordSyntax from the Target section.
			Dictionary<byte, MenuStorage> menuUsage = new Dictionary<byte, MenuStorage>();
			Dictionary<byte, KeywordSyntax> keywordUsage = new Dictionary<byte, KeywordSyntax>();
			Dictionary<byte, KeywordStorage> keywordsMatched = new Dictionary<byte, KeywordStorage>();
			Dictionary<byte, bool> KeywordMatchAnyData = new Dictionary<byte, bool>();
			Dictionary<byte, bool> menuReferenceOnly = new Dictionary<byte, bool>();
			bool menusExist = false;
			foreach (UsesMenu uses in this.UsesMenu)
			{
				MenuStorage ms = sourceGuiFileSection.GetMenuStorage(uses.Name);
				if (ms != null)
					menusExist = true;
				else if (sourceAssocGuiFileSection != null)
				{
					ms = sourceAssocGuiFileSection.GetMenuStorage(uses.Name);
				}
				if (ms != null)
				{
					menuUsage.Add(uses.MenuId, ms);
					menuReferenceOnly[uses.MenuId] = IsReferenceOnlyMenu(uses.MenuId);
				}
			}

			if (menuUsage.Count < 1 || !menusExist)  //Based on the requested menu usages none of the menus exist. Nothing to do
				return true;

			foreach (UsesKeyword uses in this.UsesKeyword)
			{
				KeywordSyntax ks = targetKeywordFileSectionSyntax.FindKeywordSyntax(uses.Name);
				if (ks != null)
				{
					keywordUsage.Add(uses.KeywordId, ks);
				}
				else
					return false; //Unable to find syntax. Something is horribly wrong with the app.
			}

			bool BadLoop = false;
			MenuStorageHelper genContext = new MenuStorageHelper(menuUsage, menuReferenceOnly, _menuLookupTables, this.MapParam, targetKeywordFileSectionSyntax, this, userParameters);
			if (genContext.Errors)
			{
				keywordRemovalList.AddRange(keywordUsage.Where(kp => !IsReferenceOnlyKeyword(kp.Key)).Select(e => e.Value.Name).Except(keywordRemovalList).Except(targetKeywordFileSection.Content.OfType<KeywordStorage>().Select(e => e.Name)));
				return true;
			}

			//Create a seed KeywordStorage object for each keyword we want to create populate
			foreach (UsesKeyword uses in this.UsesKeyword)
			{
				byte keywordId = uses.KeywordId;
				if (IsReferenceOnlyKeyword(keywordId))
					continue;

				//Initial keyword contributes a tiny bit (only one slot for the keyword at minimum based on Syntax
				KeywordStorage newKeywordStorage = (KeywordStorage)targetKeywordFileSectionSyntax.FindKeywordSyntax(uses.Name).CreateAppropriateStorage(unitSystem);
				newKeywordStorage.Content.Add(new KeywordLineStorage(new Tuple<string, bool>(KeywordTokens.KeywordStart + uses.Name, false), SyntaxLineType.Keyword, unitSystem)); //We use the 'Syntax' version of the keyword entry.
				keywordsMatched[keywordId] = newKeywordStorage;
				KeywordMatchAnyData[keywordId] = false;
			}
			if (keywordsMatched.Count < 1)  //Based on the requested keyword usages none of the keywords exist. Nothing to do
				return true;

			//We need to match our maps with the keyword syntax to populate from the keyword menu mappings indexed by the source menus we found in the input GuiFileSection
			bool keepGoing = true;
			while (!BadLoop && keepGoing)
			{
				keepGoing = false;
				foreach (byte keywordId in keywordsMatched.Keys)
				{
					FillInKeywordStorage(keywordsMatched[keywordId], keywordId, ref genContext, ref keepGoing, unitSystem);
					if (keepGoing)
					{
						KeywordMatchAnyData[keywordId] = true;
						break;
					}
				}
				BadLoop = (genContext.Errors); //Is there an error in the rules
			}

			foreach (byte keywordId in KeywordMatchAnyData.Keys)
			{
				if (KeywordMatchAnyData[keywordId])
				{
					targetKeywordFileSection.Content.Add(keywordsMatched[keywordId]);
					if (keywordRemovalList.Contains(keywordsMatched[keywordId].Name))
						keywordRemovalList.Remove(keywordsMatched[keywordId].Name);
				}
				else if (GetEmptyKeywordMapList(keywordId) != null)
				{
					keywordRemovalList.Add(keywordsMatched[keywordId].Name); 
				}
			}

			return true;
		}

		private void FillInKeywordStorage(KeywordStorage Keyword, byte KeywordId, ref MenuStorageHelper Context, ref bool AddedSomething, UnitSystem unitSystem)
		{ 
			//Find the next possible line the can be added to this keyword
			HashSet<GenWhatWhere> possibleLines = Keyword.NextPossibleLines();

			if(possibleLines.Count < 1)
			{ 
				//The Keyword is empty so there is nothing to land on let the add*mapping handle the first time in 
				AddedSomething = HandleEmptyKeyword(Keyword, KeywordId, Context, AddedSomething);
				return;
			}

			List<GenWhatWhere> sortedLines = GetSortedLines(possibleLines);
			foreach (GenWhatWhere thisLineAndStorage in sortedLines)
			{ 
				bool allMapToOptionals;
				List<MapItemAndParam> mapsForThisLine;
				MenuStorageHelper contextForThisLine;
				List<MapItemBase> mapsForThisLineAndValues;
				EstablishLineMaps(KeywordId, Context, thisLineAndStorage, out allMapToOptionals, out mapsForThisLine, out contextForThisLine, out mapsForThisLineAndValues);

				KeywordLineSyntax syntaxLine = (KeywordLineSyntax)thisLineAndStorage;
				bool hasPendingLookups = mapsForThisLine.Count == 0;
				bool requiresMaps = mapsForThisLineAndValues != null;

				if (hasPendingLookups || requiresMaps || (!requiresMaps && allMapToOptionals && syntaxLine.HasNonOptionalTagOnlyEntries()))
				{
					bool addedSomethingInRecursion = false;

					KeywordStorageContainer clonedSyntaxLine = (KeywordStorageContainer)(((KeywordStorageContainer)thisLineAndStorage).FullContainerClone(false));

					KeywordStorageBase leafNode = clonedSyntaxLine.GetLastStorageTreeLeaf();
					if (!(leafNode is KeywordStorageContainer))
					{
						KeywordStorageContainer cont = leafNode.GetParent<KeywordStorageContainer>();
						(cont.Content).Add(((KeywordLineSyntax)thisLineAndStorage).CreateAppropriateStorage(unitSystem));
					}
					else
					{
						KeywordStorageContainer cont = leafNode as KeywordStorageContainer;
						cont.Content.Add(((KeywordLineSyntax)thisLineAndStorage).CreateAppropriateStorage(unitSystem));
					}

					if (requiresMaps)
					{
						RunMaps(contextForThisLine, mapsForThisLineAndValues, clonedSyntaxLine, Keyword, KeywordId, ref addedSomethingInRecursion);
						Context = contextForThisLine;
						if (!addedSomethingInRecursion) //If the map do not add data, go on to try other paths as these would be no better
							continue;

						AddedSomething = true;
					}
					//Refind the location I was at now that I have cloned the syntax 
					//and re-cloned back for next time
					Tuple<KeywordStorageContainer, KeywordStorageBase> re_clone = Keyword.Clone(clonedSyntaxLine);

					//This change stops a possible crash when no data is run for a line
					if (requiresMaps && !contextForThisLine.IsInProgress())
						return; //We have to exit out all the way.

					addedSomethingInRecursion = false;
					MenuStorageHelper childContext = Context.Clone();
					FillInKeywordStorage(Keyword, KeywordId, ref childContext, ref addedSomethingInRecursion, unitSystem);
					if (addedSomethingInRecursion || !childContext.IsInProgress())
					{ 
						Context = childContext;
						AddedSomething = true;
						return;
					}
					KeywordStorageContainer orig_location = re_clone.Item1;
					KeywordStorageBase orig_clone = re_clone.Item2;
					//None of the maps worked and recursion failed, so remove this cloned element and in the sorted outer loop try the next possible entry
					(orig_location.Content).Remove(orig_clone);
				}
			}
			return;
		}

		private void EstablishLineMaps(byte KeywordId, MenuStorageHelper Context, GenWhatWhere thisLineAndStorage, out bool allMapToOptionals, out List<MapItemAndParam> mapsForThisLine, out MenuStorageHelper mappedContext, out List<MapItemBase> finalMapList)
		{
			mapsForThisLine = GetMapsForLine((KeywordLineSyntax)thisLineAndStorage, KeywordId, out allMapToOptionals);
			mappedContext = Context.CloneAndEmptyInactiveTables();
			List<MapItemBase> mapsForThisLineAndValues = mappedContext.GetMapsRelatedToMenuItemList(mapsForThisLine); //ApplyMaps applies menu maps against values to find which are applicable

			//Compare applicable maps against all line values
			finalMapList = null;
			if(mapsForThisLineAndValues != null)
			{
				foreach (MapItemBase mapItem in mapsForThisLineAndValues)
				{
					if (mapItem.AppropriateForValues((KeywordLineSyntax)thisLineAndStorage, mappedContext))
					{
						if (finalMapList == null)
							finalMapList = new List<MapItemBase>();
						finalMapList.Add(mapItem);
					}
				}
			}

			//Call any 'AlwaysRun' maps that aren't from keyword mappings or from line translations
			foreach (MapItemAndParam map in GetAlwaysRunMaps(Context))
			{
				if (Context.MapParamIsAffected(map))
				{
					if (finalMapList == null)
						finalMapList = new List<MapItemBase>();

					finalMapList.Add(map.MapItem);
				}
			}
		}

		private static List<GenWhatWhere> GetSortedLines(HashSet<GenWhatWhere> possibleLines)
		{
			List<GenWhatWhere> sortedLines = new List<GenWhatWhere>(possibleLines);
			sortedLines.Sort(CompareBySyntaxPos);

			return sortedLines;
		}

		private bool HandleEmptyKeyword(KeywordStorage Keyword, byte KeywordId, MenuStorageHelper Context, bool AddedSomething)
		{
			List<MapItemAndParam> items = GetEmptyKeywordMapList(KeywordId);

			if (items != null)
			{ 
				List<MapItemBase> filteredList = Context.GetMapsRelatedToMenuItemList(items);
				RunMaps(Context, filteredList, Keyword, Keyword, KeywordId, ref AddedSomething);
			}
			return AddedSomething;
		}

		private List<MapItemAndParam> GetEmptyKeywordMapList(byte KeywordId)
		{ 
			List<MapItemAndParam> mapProcs = new List<MapItemAndParam>();
			foreach (Map map in this.Map)
			{
				MapEmptyKeyword emptyKeyword = map.Item as MapEmptyKeyword;
				if (emptyKeyword != null && emptyKeyword.MapsKeyword(KeywordId))
				{
					MapItemAndParam emptyApKey = new MapItemAndParam(emptyKeyword, map.Parameter, map.ParameterValue);
					mapProcs.Add(emptyApKey);
				}
			}
			if(mapProcs.Count >0)
				return mapProcs;

			return null;
		}

		private static int CompareBySyntaxPos(GenWhatWhere g1, GenWhatWhere g2)
		{
			KeywordLineSyntax k1 = (KeywordLineSyntax)g1;
			KeywordLineSyntax k2 = (KeywordLineSyntax)g2;
			if (k1 == k2)
				return 0;

			KeywordSyntaxBase syntax = ((KeywordStorageContainer)g1).GetSyntax();
			bool foundFirst = false;

			for(;syntax != null; syntax = syntax.NextSyntaxTreeItem())
			{ 
				KeywordLineSyntax kk = syntax as KeywordLineSyntax;
				if (kk != null)
				{
					if (kk == k2)
					{ 
						if(!foundFirst)
							foundFirst = true;
						else
							return -1;
					}
					if (kk == k1)
					{ 
						if(!foundFirst)
							foundFirst = true;
						else
							return 1;
					}
				}
			}

			return 1;
		}

		private void RunMaps(MenuStorageHelper GenContext, List<MapItemBase> Maps, KeywordStorageBase MergePiece, KeywordStorage Keyword, byte KeywordId, ref bool AddedSomething)
		{
			KeywordLineStorage lineStorage = MergePiece.GetLastStorageTreeLeaf() as KeywordLineStorage;
			if(lineStorage != null)
			{ 
				foreach (MapItemBase mapper in Maps)
				{
					mapper.RunGenerate(GenContext, lineStorage, Keyword, KeywordId, ref AddedSomething);
				}
				lineStorage.UpdateRequiredEntriesBlank();
			}
			return;
		}

		private List<MapItemAndParam> GetMapsForLine(KeywordLineSyntax Line, byte KeywordId, out bool AllMapToOptionals)
		{
			List<MapItemAndParam> linemaps = new List<MapItemAndParam>();
			AllMapToOptionals = true;

			foreach (KeywordEntrySyntax entry in Line.KeywordEntrySyntax)
			{
				KeywordItem ks = new KeywordItem(KeywordId, entry.Name);
				
				// DoesSyntaxMapToSlot caches the answer in _syntaxMapsSlot[ks]
				if(DoesSyntaxMapToSlot(ks))
				{ 
					List<MapItemAndParam> mapsForKeyword = _syntaxMapsSlot[ks];
					AllMapToOptionals = AllMapToOptionals && entry.Optional;

					foreach (MapItemAndParam map in mapsForKeyword)
					{ 
						if (map.MapItem is MapMatrix || map.MapItem is MapGrid || map.MapItem is MapGridLifeFreqRAOS)
						{ 
							//Only add one Matrix map per line
							if (linemaps.Find(e => e.MapItem is MapMatrix || e.MapItem is MapGrid || e.MapItem is MapGridLifeFreqRAOS) == null)
								linemaps.Add(map);
						}
						else	
							linemaps.Add(map);
					}
				}
			}

			return linemaps;
		}

		private bool IsReferenceOnlyKeyword(byte KeywordId)
		{ 
			if(_referenceOnlyKeyword == null)
				_referenceOnlyKeyword = new Dictionary<byte, bool>();
			//We have to store 'true' that the keyword is reference only, false if it exists in the mapping, Nothing if a setting doesn't exist yet

			if(_referenceOnlyKeyword.ContainsKey(KeywordId))
				return _referenceOnlyKeyword[KeywordId];

			//see if we can matchup the Keyword to any of the keywords referenced by a GenerationRule.Map
			foreach (Map map in this.Map)
			{
				MapItemBase mapItemBase = map.Item as MapItemBase;
				if (mapItemBase != null && mapItemBase.MapsKeyword(KeywordId))
				{
					_referenceOnlyKeyword[KeywordId] = false;
					return false;
				}
			}
			//We get here we never found the keyword mapping and the keyword must exist only for reference and SETs
			_referenceOnlyKeyword[KeywordId] = true;
			return true;
		}

		private bool IsReferenceOnlyMenu(byte MenuId)
		{
			if (_referenceOnlyMenu == null)
				_referenceOnlyMenu = new Dictionary<byte, bool>();

			if (_referenceOnlyMenu.ContainsKey(MenuId))
				return _referenceOnlyMenu[MenuId];

			//see if we can matchup the Menu to any of the menu referenced by a GenerationRule.Map
			foreach (Map map in this.Map ?? new Map[0])
			{
				MapItemBase mapItemBase = map.Item as MapItemBase;
				if (mapItemBase != null && mapItemBase.MapsMenu(MenuId))
				{
					_referenceOnlyMenu[MenuId] = false;
					return false;
				}
			}
			//We get here we never found the menu mapping and the menu must exist only for reference
			_referenceOnlyMenu[MenuId] = true;
			return true;
		}

		//Note this detail only requires the names, as this is used for discovery purposes, rather than direct manipulation.
		internal void GetAffectedKeywordNames(string menuName, HashSet<string> keywordNames)
		{ 
			UsesMenu menu = this.UsesMenu.FirstOrDefault(e => e.Name == menuName);
			if (menu != null)
			{
				IEnumerable<MapItemBase> maps = this.Map.Select(e => e.Item).OfType<MapItemBase>().Where(e => e.MapsMenu(menu.MenuId));
				foreach (MapItemBase map in maps)
				{
					var keywordSubSet = this.UsesKeyword.Where(e => map.MapsKeyword(e.KeywordId)).Select(e => e.Name);
					foreach (var keyword in keywordSubSet)
						keywordNames.Add(keyword);
				}
			}
		}

		//Code only used by Help
		internal void EstablishMenuKeywordsForHelp(KeywordFileSectionSyntax _keywordSyntaxRules, GuiFileSectionDefinition _menuDefinitions, Dictionary<MenuDefinition, KeywordSyntax> associatedKeywords, Dictionary<MenuDefinition, bool> refOnlyLink)
		{ 
			//The first keyword is the master keyword for help purposes, Slot fragments do not apply
			KeywordSyntax primaryKeyword = _keywordSyntaxRules.FindKeywordSyntax(this.UsesKeyword[0].Name);
			if (primaryKeyword == null)
				return;

			foreach (UsesMenu menuInfo in this.UsesMenu)
			{ 
				MenuDefinition something = _menuDefinitions.FindMenu(menuInfo.Name);
				if (something != null)
				{
					bool refOnly = IsReferenceOnlyMenu(menuInfo.MenuId);
					if (!associatedKeywords.ContainsKey(something))
					{
						associatedKeywords.Add(something, primaryKeyword);
						refOnlyLink.Add(something, refOnly); //Remember Menus can be references by multiple rules
					}
					else if(refOnlyLink[something] && !refOnly) //Rule says it isn't reference only so mark it that way.
					{
						associatedKeywords[something] = primaryKeyword;
						refOnlyLink[something] = false;
					}
				}
			}
		}
	}
}
