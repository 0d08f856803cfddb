/*
 * Abstract base for map items, where Validate is the only member a subclass must override. Every
 * other hook defaults to no reference, no action or a null result, so a subclass overrides just
 * the queries and the generate or import steps it supports.
 */
using System.Collections.Generic;

namespace BRANELOR.Cyrarex.Core
{
    public abstract class MapItemBase
    {
        abstract internal bool Validate(int GenerationRuleNumber, string GenerationRuleName, Dictionary<byte, MenuDefinition> UsedMenus, Dictionary<byte, KeywordSyntax> UsedKeywords, List<string> Messages);
        protected MapItemBase () { }

        protected virtual bool MakesReferenceTo(MenuItem ThisMenuItem)
        {
            return false;
        }
        protected virtual bool MakesReferenceTo(KeywordItem ThisKeywordItem)
        {
            return false;
        }
        internal virtual bool MapsMenuItem(MenuItem ThisMenuItem) { return false; }
        internal virtual bool MapsKeywordItem(KeywordItem ThisKeywordItem) { return false; }
        internal virtual bool MapsMenu(byte MenuId) { return false; }
        internal virtual bool MapsKeyword(byte KeywordId) { return false; }

        internal virtual void DiscoverLookupTables(ref List<MapNamedTable> LookupTables) { }
        internal virtual void RunGenerate(MenuStorageHelper GenContext, KeywordLineStorage Line, KeywordStorage Keyword, byte KeywordId, ref bool AddedSomething) { }
        internal virtual void RunImport(ImportMapper ImpContext, GuiFileSectionStorage GuiFileSection) { }
        internal virtual bool AlwaysRun(MenuStorageHelperBase Rule) { return false; }
        /// <summary>
        /// Defaults to true, so a subclass that does not override it is treated as fitting any
        /// syntax and values.
        /// </summary>
        internal virtual bool AppropriateForValues(KeywordLineSyntax Syntax, MenuStorageHelper GenContext) { return true; }
        /// <summary>
        /// Null by default; the overrides shown return null when the entry is not one of theirs and
        /// a list of menu items otherwise.
        /// </summary>
        internal virtual List<MenuItem> ReferencedMenuItems(KeywordItem Entry) { return null; }
    }
}
