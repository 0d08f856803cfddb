/*
 * Reads keyword lines into per-pass queues of values and lets generation maps move them into the
 * menu storages of a GUI section. The constructor builds one KeywordImportList per keyword store,
 * and Initialise fills m_importValues from them. StartPass runs the affected maps, which consume
 * values through GetImportValue or ReadKeywordValue and queue menu values through
 * AddMenuPropagatedValue. EndPass writes the queued menu values, locks menus, and calls Initialise
 * again to read the next lines. IsInProgress reports whether queued values or unread lines remain.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BRANELOR.Cyrarex.Core
{
  /// <summary>
  /// Moves keyword values into menu storage. Values are consumed one line at a time per keyword
  /// store, so the import may need several passes until IsInProgress is false.
  /// </summary>
  internal sealed class ImportMapper : MenuStorageHelperBase
  {
    #region Fields

    private GenerationRule m_generationRule;
    private Dictionary<Byte, KeywordStorage> m_keywordStorages;
    private Dictionary<Byte, MenuDefinition> m_menuDefinitions;

    /// <summary>
    /// One reader per keyword store id, each keeping its own position in that store's lines across
    /// passes.
    /// </summary>
    private Dictionary<Byte, KeywordImportList> m_importLists;

    /// <summary>
    /// Values queued for the current pass, oldest first per keyword; a keyword whose values run out
    /// is removed rather than kept with an empty list, so ContainsKey means at least one value
    /// remains.
    /// </summary>
    private Dictionary<KeywordItem, List<ImportValue>> m_importValues;
    /// <summary>
    /// Line index that each keyword's queued values came from.
    /// </summary>
    private Dictionary<KeywordItem, Int32> m_importIndexes;
    /// <summary>
    /// Values added through AddGuiDoubleMappedValue; they persist across passes, as Initialise does
    /// not reset this dictionary.
    /// </summary>
    private Dictionary<KeywordItem, List<String>> m_keywordMigratedValues;
    /// <summary>
    /// Menu values queued during a pass, written and then cleared by PropagateMigratedItems.
    /// </summary>
    private Dictionary<MenuItem, List<String>> m_menuMigratedValues;
    /// <summary>
    /// Ids of menus that received a double-mapped value; they are locked when the pass is written.
    /// </summary>
    private HashSet<byte> m_lockedMenus;

    #endregion

    #region Construction and Initialisation

    public ImportMapper(GenerationRule generationRule,
              Dictionary<Byte, KeywordStorage> keywordStorages,
              Dictionary<Byte, MenuDefinition> menuDefinitions,
              List<MapNamedTable> namedTables,
              MapParam[] keywordMapParams,
              Dictionary<String, MathsParser.EqValue> customUnitSystems)
      : base(keywordMapParams, MappingDirection.Import, namedTables, customUnitSystems)
    {
      m_generationRule = generationRule;

      m_keywordStorages = keywordStorages;
      m_menuDefinitions = menuDefinitions;

      // Each store gets a reader that starts before its first line.
      m_importLists = new Dictionary<Byte, KeywordImportList>();
      foreach (Byte id in keywordStorages.Keys)
      {
        KeywordImportList importList = new KeywordImportList(this, id, keywordStorages[id]);
        m_importLists.Add(id, importList);
      }


      m_menuMigratedValues = new Dictionary<MenuItem, List<String>>();
      m_lockedMenus = new HashSet<byte>();

      // Reads the first pass of values, so values are queued before StartPass runs.
      Initialise();

      m_keywordMigratedValues = new Dictionary<KeywordItem, List<String>>();
    }

    internal void Initialise()
    {
      // Fresh queues each pass; values not consumed in the previous pass are dropped here, because
      // the readers are already positioned after those lines.
      m_importValues = new Dictionary<KeywordItem, List<ImportValue>>();
      m_importIndexes = new Dictionary<KeywordItem, Int32>();

      
      // Shared by all readers in this pass, so GenerationRule.CheckDoubleMapping sees the items
      // mapped by lines already accepted from every store.
      List<MenuItem> doubleMapped = new List<MenuItem>();
      foreach (Byte id in m_importLists.Keys)
      {
        m_importLists[id].FindImportValues(m_importValues,
                                           m_importIndexes,
                                           doubleMapped,
                                           m_generationRule);
      }
      // Drops keywords whose value list is empty.
      PopulateImportedValuesConflicts();
    }

    internal override bool IsInProgress()
    {
      // Queued values alone keep the import going, even when every reader has reached its last
      // line.
      if (m_importValues.Count > 0)
        return true;

      foreach (Byte id in m_importLists.Keys)
      {
        if (m_importLists[id].HasMoreToImport())
          return true;
      }

      return false;
    }


    #endregion

    #region Helper Methods

    internal string GetImportValue(KeywordItem keyword, ref Boolean warn)
    {
      // Consumes the first queued value; an absent keyword gives an empty string, the same as a
      // queued empty value.
      ImportValue importedValue = GetImportedValue(keyword, true, ref warn);
      if (importedValue != null)
      {
        return importedValue.ImportedValue;
      }
      return String.Empty;
    }

    internal string GetKeywordValue(KeywordItem keyword)
    {
      bool warn = false;
      // Peeks without consuming; the warn flag is discarded.
      ImportValue importedValue = GetImportedValue(keyword, false, ref warn);
      if (importedValue != null)
      {
        return importedValue.ImportedValue;
      }
      return String.Empty;
    }

    internal string GetEvaluatedKeywordValue(KeywordItem keyword)
    {
      bool warn = false;
      // Like GetKeywordValue, but returns the evaluated form of the same queued value.
      ImportValue importedValue = GetImportedValue(keyword, false, ref warn);
      if (importedValue != null)
      {
        return importedValue.EvaluatedImportedValue;
      }
      return String.Empty;
    }
    

    private ImportValue GetImportedValue(KeywordItem keyword, Boolean remove, ref Boolean warn)
    {
      // Returns the head of the keyword's queue, or null when there is none. Warn is set only when
      // a value exists and is otherwise left as the caller passed it. With remove, the head is
      // dropped, and the key itself goes when that was the last value.
      ImportValue importedValue = null;
      if(m_importValues.ContainsKey(keyword))
      {
        List<ImportValue> keywordValues = m_importValues[keyword];
        importedValue = keywordValues[0];
        warn = keywordValues[0].IsExternalImport;
        if (remove)
        {
          if (keywordValues.Count == 1)
          {
            m_importValues.Remove(keyword);
          }
          else
          {
            keywordValues.RemoveAt(0);
          }
        }
      }

      return importedValue;
    }

    internal bool ContainsImportedKeyword(KeywordItem keyword)
    {
      return m_importValues.ContainsKey(keyword);
    }

    internal string GetMenuValue(MenuItem menuItem, String columnName)
    {
      // Reads from the menu definition, not from any storage in the import target.
      String value = m_menuDefinitions[menuItem.MenuId].GetValueForCell(menuItem.Item, columnName);

      return value;
    }

    internal ConstraintList GetMenuOptions(MenuItem menuItem)
    {
      // Option constraint of the slot that holds the item in its menu.
      int slotNumber = m_menuDefinitions[menuItem.MenuId].FindSlotNumber(menuItem.Item);

      return m_menuDefinitions[menuItem.MenuId].SlotDefinition[slotNumber].Constraint;
    }

    internal MenuStorage GetMenuStorage(GuiFileSectionStorage importTarget, MenuItem menuItem)
    {
      return GetMenuStorage(importTarget, menuItem.MenuId);
    }

    internal MenuStorage GetMenuStorage(GuiFileSectionStorage importTarget, byte menuID)
    {
      MenuDefinition menuDefinition = m_menuDefinitions[menuID];

      // Finds the menu's storage in the target, or creates one and appends it to the target, so
      // later calls for the same menu get the same storage.
      MenuStorage menuStorage = importTarget.GetMenuStorage(menuDefinition);
      if (menuStorage == null)
      {
        menuStorage = new MenuStorage(menuDefinition);
        importTarget.Content.Add(menuStorage);
      }

      return menuStorage;
    }

    internal MapItemBase GetMapItemForKeyword(KeywordItem keyword)
    {
      return null;
    }

    internal void AddGuiDoubleMappedValue(KeywordItem key, string value)
    {
      if (!m_keywordMigratedValues.ContainsKey(key))
      {
        m_keywordMigratedValues.Add(key, new List<String>());
      }
      m_keywordMigratedValues[key].Add(value);
    }

    internal string GetGuiDoublePropagatedValue(KeywordItem key, int index)
    {
      // Returns null when the keyword has no values; an index past the end throws from the list
      // indexer.
      if (!m_keywordMigratedValues.ContainsKey(key))
      {
        return null;
      }
      return m_keywordMigratedValues[key][index];
    }

    internal int GetGuiDoublePropagatedValueCount(KeywordItem key)
    {
      if (m_keywordMigratedValues.ContainsKey(key))
      {
        return m_keywordMigratedValues[key].Count;
      }
      return 0;
    }

    internal void PropagateMapsForAlwaysRun(GuiFileSectionStorage importTarget)
    {
      // Maps to run, in order: the affected always-run maps first, then the maps of each keyword
      // holding values. Keywords without maps are collected in unmappedImportedValues.
      List<MapItemAndParam> mapItems = new List<MapItemAndParam>();
      List<KeywordItem> unmappedImportedValues = new List<KeywordItem>();

      // always add the 'alwaysrun' MapItems
      foreach (MapItemAndParam mip in m_generationRule.GetAlwaysRunMaps(this))
      {
        if (MapParamIsAffected(mip))
          mapItems.Add(mip);
      }

      // now identify which keywords have imported values
      foreach (KeywordItem key in m_importValues.Keys)
      {
        List<MapItemAndParam> currMapItems = m_generationRule.GetMapsForItem(key);
        if (currMapItems != null)
        {
          // by setting 'currMapItems' you can control whether mapping is single or multiple target
          // in this example Multiple Target Mapping is used
          mapItems.AddRange(currMapItems);
        }
        else
        {
          unmappedImportedValues.Add(key);
        }
      }

      // now retrieve unmapped importedvalues
      Boolean warn = false;
      // Done after the loop over m_importValues, because consuming a keyword's last value removes
      // its key and would break that enumeration. Each unmapped keyword loses one value only.
      foreach (KeywordItem key in unmappedImportedValues)
      {
        GetImportValue(key, ref warn);
      }

      // now run the sorted map calls
      foreach (MapItemAndParam mip in mapItems)
      {
        // The list is not deduplicated, so a map returned for several keywords runs once per
        // occurrence. MapParamIsAffected is checked here for the keyword maps, which were added
        // unfiltered.
        if (MapParamIsAffected(mip))
          mip.MapItem.RunImport(this, importTarget);
      }
    }

    #endregion

    #region Menu Migrated Input Methods

    internal void AddMenuPropagatedValue(MenuItem key, string value, Boolean isDoubleMapped)
    {
      // A double-mapped value locks the whole menu at the end of the pass.
      if (isDoubleMapped)
        m_lockedMenus.Add(key.MenuId);

      if (m_menuMigratedValues.ContainsKey(key))
      {
        m_menuMigratedValues[key].Add(value);
      }
      else
      {
        m_menuMigratedValues[key] = new List<String>();
        m_menuMigratedValues[key].Add(value);
      }
    }

    internal void PropagateMigratedItems(GuiFileSectionStorage importTarget)
    {
      // Each menu is visited once. A storage that already exists for a menu other than Item1D has
      // its error state reset to unmapped before the new values go in.
      List<Byte> toBeWrittenMenus = new List<Byte>();

      foreach (MenuItem menuItem in m_menuMigratedValues.Keys)
      {
        Byte menuId = menuItem.MenuId;
        if (!toBeWrittenMenus.Contains(menuId))
        {
          MenuDefinition mdef = m_menuDefinitions[menuId];

          MenuStorage mstore = importTarget.GetMenuStorage(mdef);
          if (mdef.Type != MenuDefinitionType.Item1D && mstore != null)
          {
            //Faulty Storage - whole Menu Defnition Migrated
            mstore.ClearAllErrorStateToUnmapped();
          }

          toBeWrittenMenus.Add(menuId);
        }
      }

      foreach (Byte menuId in toBeWrittenMenus)
      {
        // A menu counts as blank when it is locked yet has no queued item. Unless its last row
        // already holds a value, its first-slot values are copied to its second-slot item. When
        // the first slot has no values, a numbered default message built from the menu name is
        // used instead.
        if (IsMenuBlank(menuId))
        {
          MenuItem menuItem = GetDoubleMappedMenuItem(menuId);
          MenuItem originalItem = GetOriginalMenuItem(menuId);
          if (!BlankMenuAlreadyWritten(importTarget, originalItem))
          {
            List<String> values = new List<string>();
            if(m_menuMigratedValues.ContainsKey(originalItem))
            {
              values = m_menuMigratedValues[originalItem];
            }
            else
            {
              string menuName = GetMenuName(menuId);
              string message = String.Format(Resources.Strings.MenuMigratedDefault, menuName);
              // The same message text gives the same number; see GetFreeMessageId.
              int messageId = GetFreeMessageId(message);
              values.Add(String.Format(Resources.Strings.MenuMigratedDefault2, menuName, messageId));
              m_menuMigratedValues.Add(originalItem, values);
            }
            m_menuMigratedValues.Add(menuItem, values);
          }
        }
      }

      // Writes each queued list in order; m_menuMigratedValues may have grown in the loop above.
      foreach (MenuItem menuItem in m_menuMigratedValues.Keys)
      {
        SetMigratedValue(importTarget, menuItem, m_menuMigratedValues[menuItem]);
      }

      // Locking is applied after the values are written.
      foreach (Byte id in m_lockedMenus)
      {
        MenuStorage mstorage = GetMenuStorage(importTarget, id);
        if (mstorage != null)
          mstorage.Locked = true;
      }

      // in case the eneration is called twice on the same 'importTarget'
      m_menuMigratedValues.Clear();
      m_lockedMenus.Clear();
    }

    private Boolean BlankMenuAlreadyWritten(GuiFileSectionStorage importTarget, MenuItem menuItem)
    {
      MenuStorage mstore = GetMenuStorage(importTarget, menuItem);
      if (mstore == null)
        return false;

      // Index of the last row, or -1 when the storage has no rows.
      Int32 rowCount = mstore.Content.Count - 1;
      if (rowCount < 0)
      {
        return false;
      }

      String dummy;
      // Only the last row is checked; for example, with rows 0 to 2 only row 2 is read.
      mstore.GetItemValue(rowCount, menuItem.Item, out dummy);
      return ((dummy != null) && (dummy.Length > 0));
    }

    private void SetMigratedValue(GuiFileSectionStorage importTarget, MenuItem menuItem, List<String> values)
    {
      MenuStorage mstore = GetMenuStorage(importTarget, menuItem);
      if (mstore == null)
        return;

      // The append flag from SetItemValue is not used; each value is passed in list order.
      Boolean append = false;
      for (int i = 0; i < values.Count; i++)
      {
        mstore.SetItemValue(menuItem.Item, values[i], out append);
      }
    }

    private void SetMigratedValue(GuiFileSectionStorage importTarget, MenuItem menuItem, String value)
    {
      MenuStorage mstore = GetMenuStorage(importTarget, menuItem);
      if (mstore == null)
        return;

      Boolean append = false;
      mstore.SetItemValue(menuItem.Item, value, out append);
    }
    #endregion

    #region Operations the maps call

    // Keyword values are read from the values of this pass (a read leaves the value queued, a
    // get consumes it); menu values go to the menus through AddMenuPropagatedValue and are written
    // at the end of the pass.

    private readonly Dictionary<KeywordItem, List<String>> m_keywordColumnValues = new Dictionary<KeywordItem, List<String>>();
    private readonly Dictionary<string, int> m_messageIds = new Dictionary<string, int>();
    private GuiFileSectionStorage m_importTarget;
    private List<byte> m_activatedLookups = new List<byte>();

    /// <summary>Evaluates the map params on the values of this pass, then runs the always-run maps
    /// and the maps of the keywords whose values the pass holds.</summary>
    internal void StartPass(GuiFileSectionStorage importTarget)
    {
      EvaluateAllMapParams();
      PropagateMapsForAlwaysRun(importTarget);
      // Stored for AddMenuItemsForActivedLookups, which takes no target parameter.
      m_importTarget = importTarget;
      // Taken after the maps run, so it includes the menus they queued values for; only ids that
      // IsMenuTable accepts are kept, each once.
      m_activatedLookups = m_menuMigratedValues.Keys.Select(k => k.MenuId).Where(IsMenuTable).Distinct().ToList();
    }

    /// <summary>Writes the menu values of the pass and reads the next lines.</summary>
    internal void EndPass(GuiFileSectionStorage importTarget)
    {
      // Writing comes before Initialise, which replaces the value queues with the next lines.
      PropagateMigratedItems(importTarget);
      Initialise();
    }

    /// <summary>
    /// A look-up table that received values in the pass gets a key in its rows that have none (the
    /// table's default key, or the number after the keys it holds), and the last row of the menu
    /// that refers to the table names that key.
    /// </summary>
    internal void AddMenuItemsForActivedLookups()
    {
      // Needs StartPass to have stored the target and the table ids.
      foreach (byte tableId in m_activatedLookups)
      {
        MenuItem tableItem = GetTableItemForMenuId(tableId);
        MenuItem referingItem = GetReferingItemForMenuId(tableId);
        MenuStorage table = GetMenuStorage(m_importTarget, tableId);
        MenuStorage refering = GetMenuStorage(m_importTarget, referingItem.MenuId);
        int slot = table.MenuDefinition.FindSlotNumber(tableItem.Item);
        // Non-empty keys already in the table's key slot.
        List<string> keys = table.Content.Select(r => r.Content[slot].Value).Where(v => !string.IsNullOrEmpty(v)).ToList();
        string key = GetDefaultKeyForMenuId(tableId) ?? "1";
        int number;
        // Worked example: keys 1, 3 and abc with no default key give the candidate 1, which is
        // taken. The new key is then the largest number plus one, with non-numbers counting as 0:
        // max(1,3,0)+1 = 4. Max is only reached when keys holds the candidate, so the sequence is
        // never empty there.
        if (keys.Contains(key))
          key = (keys.Select(k => int.TryParse(k, out number) ? number : 0).Max() + 1).ToString();
        // Every row without a key gets the same key.
        foreach (MenuStorageRow row in table.Content.Where(r => string.IsNullOrEmpty(r.Content[slot].Value)))
          row.Content[slot].Value = key;
        // Only the last row of the referring menu is pointed at the key; with no rows nothing is
        // set.
        if (refering.Content.Count > 0)
          refering.Content[refering.Content.Count - 1].Content[refering.MenuDefinition.FindSlotNumber(referingItem.Item)].Value = key;
      }
      // Cleared so that a second call in the same pass does nothing.
      m_activatedLookups.Clear();
    }

    /// <summary>
    /// Both flags are ignored; the value is queued as not double-mapped.
    /// </summary>
    internal void PassValueToGui(MenuItem item, string value, bool containsDefaultedValues) { AddMenuPropagatedValue(item, value, false); }
    internal void SetMenu(MenuItem item, string value, bool isBackwardCompatible) { AddMenuPropagatedValue(item, value, false); }

    /// <summary>Sets the menu value when the keyword gave one.</summary>
    internal void SetMenuValue(MenuItem item, string value, bool keywordHit)
    {
      if (keywordHit && !string.IsNullOrEmpty(value))
        AddMenuPropagatedValue(item, value, false);
    }

    /// <summary>Consumes the keyword value; hit tells whether there was one.</summary>
    internal string ReadKeywordValue(KeywordItem keyword, ref bool hit)
    {
      Boolean warn = false;
      string value = GetImportValue(keyword, ref warn);
      // OR-ed, so hit stays true across several reads once any of them gave text.
      hit |= value.Length > 0;
      return value;
    }

    /// <summary>Consumes the keyword value; isEmpty tells whether there was none.</summary>
    internal string GetKeywordValWithDefault(KeywordItem keyword, ref bool isEmpty)
    {
      Boolean warn = false;
      string value = GetImportValue(keyword, ref warn);
      // Overwritten on each call, unlike the flag in ReadKeywordValue.
      isEmpty = value.Length == 0;
      return value;
    }


    /// <summary>The values of the keyword this pass still holds.</summary>
    internal string[] KeywordListFieldsRemaining(KeywordItem keyword)
    {
      // Does not consume; returns a new array of the queued raw values.
      return m_importValues.ContainsKey(keyword) ? m_importValues[keyword].Select(v => v.ImportedValue).ToArray() : new string[0];
    }

    /// <summary>A keyword value read into an option slot takes the option's own spelling; a value
    /// that fits no option stays as it is (the menu item reports it).</summary>
    internal string StringModifierListImport(MenuItem item, string value)
    {
      SlotDefinition slot = m_menuDefinitions.ContainsKey(item.MenuId) ? m_menuDefinitions[item.MenuId].FindSlotByName(item.Item) : null;
      // The match is case-insensitive on the trimmed value: for example, " yes " against an option
      // "YES" gives "YES". An unmatched value is returned untrimmed.
      OptionItem option = slot == null || slot.OptionList == null ? null : slot.OptionList.FirstOrDefault(o => o.Keyword.Equals(value.Trim(), StringComparison.OrdinalIgnoreCase));
      return option == null ? value : option.Keyword;
    }

    internal void SetValueForKeywordAt(KeywordItem keyword, string value)
    {
      // Values are kept per keyword across passes; nothing in this class clears them.
      if (!m_keywordColumnValues.ContainsKey(keyword))
        m_keywordColumnValues[keyword] = new List<String>();
      m_keywordColumnValues[keyword].Add(value);
    }

    internal int GetMenuCountForKeywordAt(KeywordItem keyword)
    {
      return m_keywordColumnValues.ContainsKey(keyword) ? m_keywordColumnValues[keyword].Count : 0;
    }

    internal string GetMenuItemForKeywordAt(KeywordItem keyword, int index)
    {
      // An index at or past the count gives an empty string.
      return index < GetMenuCountForKeywordAt(keyword) ? m_keywordColumnValues[keyword][index] : String.Empty;
    }

    /// <summary>Position of the named menu among the menus of the rule, or -1.</summary>
    internal int GetMenuSelectionByName(string menuName)
    {
      int index = 0;
      // The position follows the enumeration order of the menu dictionary; names are compared
      // exactly.
      foreach (MenuDefinition definition in m_menuDefinitions.Values)
      {
        if (definition.Name == menuName)
          return index;
        index++;
      }
      return -1;
    }

    /// <summary>A double-mapped menu item that received no value keeps its menu blank.</summary>
    private void PopulateImportedValuesConflicts()
    {
      // Iterates a copy of the keys so that entries can be removed.
      foreach (KeywordItem key in m_importValues.Keys.ToList())
      {
        if (m_importValues[key].Count == 0)
          m_importValues.Remove(key);
      }
    }

    private bool IsMenuBlank(byte menuId)
    {
      // True when the menu was locked by a double-mapped value but no item of it has a queued
      // value.
      return m_lockedMenus.Contains(menuId) && !m_menuMigratedValues.Keys.Any(k => k.MenuId == menuId);
    }

    private MenuItem GetOriginalMenuItem(byte menuId)
    {
      MenuDefinition definition = m_menuDefinitions[menuId];
      return new MenuItem(menuId, definition.SlotDefinition[0].Name);
    }

    private MenuItem GetDoubleMappedMenuItem(byte menuId)
    {
      MenuDefinition definition = m_menuDefinitions[menuId];
      // Second slot when there is one, otherwise the same first slot as GetOriginalMenuItem.
      return new MenuItem(menuId, definition.SlotDefinition[definition.SlotCount > 1 ? 1 : 0].Name);
    }

    private string GetMenuName(byte menuId)
    {
      return m_menuDefinitions[menuId].Name;
    }

    /// <summary>The number of a message, the same for the same text.</summary>
    private int GetFreeMessageId(string message)
    {
      // Numbers start at 1 and follow first use: the first new text gets 1, the second 2, and a
      // repeat returns its earlier number. Numbers carry over across passes.
      if (!m_messageIds.ContainsKey(message))
        m_messageIds[message] = m_messageIds.Count + 1;
      return m_messageIds[message];
    }

    #endregion

    #region Nested Types

    /// <summary>
    /// Reads one keyword store's lines forward across passes; m_currentLine is the last line
    /// consumed, or -1 before the first.
    /// </summary>
    private sealed class KeywordImportList
    {
      private ImportMapper m_owner;
      private Byte m_id;
      private KeywordStorage m_keywordStorage;
      private List<KeywordLineStorage> m_lines;
      private Int32 m_lineCount;
      private Int32 m_currentLine;

      public KeywordImportList(ImportMapper owner, Byte id, KeywordStorage keywordStorage)
      {
        m_owner = owner;
        m_id = id;
        m_keywordStorage = keywordStorage;
        m_lines = keywordStorage.GetLineList();
        m_lineCount = m_lines.Count;
        m_currentLine = -1;
      }

      internal void FindImportValues(Dictionary<KeywordItem, List<ImportValue>> importValues,
                                     Dictionary<KeywordItem, Int32> importIndexes,
                                     List<MenuItem> doubleMapped,
                                     GenerationRule generationRule)
      {
        Boolean alreadyImported = false;
        Boolean doubleMappingConflict = false;
        KeywordSyntaxBase firstSyntax = null;
        KeywordSyntaxBase parentSyntax = null;

        // Reads lines until one would repeat a keyword already queued, one conflicts on
        // double-mapping, or the lines run out. Either kind of stop steps m_currentLine back, so
        // that line is read again next pass.
        while (!alreadyImported && !doubleMappingConflict && m_currentLine < m_lineCount - 1)
        {
          Dictionary<KeywordItem, List<ImportValue>> lineValues = new Dictionary<KeywordItem, List<ImportValue>>();
          Dictionary<KeywordItem, Int32> lineIndexes = new Dictionary<KeywordItem, Int32>();
          List<MenuItem> lineDoubleMapped = new List<MenuItem>();

          m_currentLine++;
          // The first line read in this call sets the reference syntax; a line without syntax
          // leaves it unset, so the next line is tried as the first.
          if (parentSyntax == null)
          {
            firstSyntax = m_lines[m_currentLine].GetSyntax();
            if (firstSyntax != null)
            {
              parentSyntax = firstSyntax.SubItemParent();
            }
          }
          else
          {
            KeywordSyntaxBase syntax = m_lines[m_currentLine].GetSyntax();
            // A later line without syntax is skipped and not read again.
            if (syntax == null)
              continue;

            // A line placed before the first one by syntax position ends this call and is read
            // again next pass.
            if (KeywordSyntaxBase.ComparePosition(syntax, firstSyntax) < 0)
            {
              m_currentLine--;
              return;
            }
          }

          // Entries are collected per line and merged only when the whole line passes, so a line
          // is queued all or nothing; an item repeated within one line gets several values.
          foreach (KeywordEntryStorage entry in m_lines[m_currentLine].Content)
          {
            KeywordItem item = new KeywordItem(m_id, entry.EntrySyntax.Name);
            if (!generationRule.CheckDoubleMapping(item, lineDoubleMapped, doubleMapped))
            {
              doubleMappingConflict = true;
              m_currentLine--;
              break;
            }

            // importValues is shared by every store's reader in the pass, so a keyword queued
            // earlier, from any store, stops the read.
            if (importValues.ContainsKey(item))
            {
              alreadyImported = true;
              m_currentLine--;
              break;
            }

            if (!lineValues.ContainsKey(item))
            {
              lineValues[item] = new List<ImportValue>();
              lineIndexes[item] = m_currentLine;
            }
            lineValues[item].Add(new ImportValue(entry.Value, entry.EvaluatedValue, m_lines[m_currentLine].IsExternal));
          }

          if (!doubleMappingConflict && !alreadyImported)
          {
            foreach (KeywordItem item in lineValues.Keys)
            {
              importValues[item] = lineValues[item];
              importIndexes[item] = lineIndexes[item];
            }
            doubleMapped.AddRange(lineDoubleMapped);
          }
        }
      }

      internal bool HasMoreToImport()
      {
        if (m_currentLine < m_lineCount - 1)
          return true;

        return false;
      }
    }

    /// <summary>
    /// Holds a keyword entry's raw and evaluated text and whether its line is external; set only
    /// through the constructor.
    /// </summary>
    internal sealed class ImportValue
    {
      private String m_importedValue;
      private String m_evaluatedImportedValue;
      private Boolean m_isExternalImport;

      public ImportValue(String importedValue, String evaluatedImportedValue, Boolean isExternalImport)
      {
        ImportedValue = importedValue;
        EvaluatedImportedValue = evaluatedImportedValue;
        IsExternalImport = isExternalImport;
      }

      public String ImportedValue
      {
        get { return m_importedValue; }
        private set { m_importedValue = value; }
      }

      public String EvaluatedImportedValue
      {
        get { return m_evaluatedImportedValue; }
        private set { m_evaluatedImportedValue = value; }
      }

      public Boolean IsExternalImport
      {
        get { return m_isExternalImport; }
        private set { m_isExternalImport = value; }
      }
    }

    #endregion
  }
}
