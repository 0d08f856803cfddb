using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace BRANELOR.Cyrarex.Core
{
    [Serializable]
    [GeneratedCode("xsd", "2.0.50727.3038")]
    [XmlRoot(Namespace = "http://www.branelor.com/2009/schemas/MenuKeywordMap", IsNullable = false)]
    [XmlType(Namespace = "http://www.branelor.com/2009/schemas/MenuKeywordMap", AnonymousType = true)]
    public class MapIndirect : MapItemBase
    {
        private MenuItem menuItemField;
        private KeywordItem keywordItemField;

        internal override bool Validate(int GenerationRuleNumber, string GenerationRuleName, Dictionary<byte, MenuDefinition> UsedMenus, Dictionary<byte, KeywordSyntax> UsedKeywords, List<string> Messages)
        {
            bool OK = true;
            if (this.MenuItem != null)
            {
                OK &= this.MenuItem.Validate(GenerationRuleNumber, GenerationRuleName, UsedMenus, Messages);
            }
            if (this.KeywordItem != null)
            {
                OK &= this.KeywordItem.Validate(GenerationRuleNumber, GenerationRuleName, UsedKeywords, Messages);
            }
            return OK;
        }

        protected override bool MakesReferenceTo(MenuItem ThisMenuItem)
        {
            return (this.MenuItem != null) && (this.MenuItem.Equals(ThisMenuItem));
        }

        protected override bool MakesReferenceTo(KeywordItem ThisKeywordItem)
        {
            return (this.KeywordItem != null) && (this.KeywordItem.Equals(ThisKeywordItem));
        }

        internal override bool MapsMenuItem(MenuItem ThisMenuItem)
        {
            return this.MakesReferenceTo(ThisMenuItem);
        }

        internal override bool MapsKeywordItem(KeywordItem ThisKeywordItem)
        {
            return this.MakesReferenceTo(ThisKeywordItem);
        }

        internal override bool MapsKeyword(byte KeywordId)
        {
            if ((this.KeywordItem != null) && (this.KeywordItem.KeywordId == KeywordId)) { return true; }
            return false;
        }

        internal override void RunGenerate(MenuStorageHelper GenContext, KeywordLineStorage Line, KeywordStorage Keyword, byte KeywordId, ref bool AddedSomething)
        {
            if (this.KeywordItem.KeywordId != KeywordId) { return; }

            GenContext.GetGivenName(this.MenuItem);
            Line.SetEntryValue(this.KeywordItem.Item, String.Empty);
            AddedSomething = true;
        }

        internal override List<MenuItem> ReferencedMenuItems(KeywordItem Entry)
        {
            if (!this.KeywordItem.Equals(Entry)) { return null; }
            return new List<MenuItem> { this.MenuItem };
        }

        public MenuItem MenuItem
        {
            get { return this.menuItemField; }
            set { this.menuItemField = value; }
        }

        public KeywordItem KeywordItem
        {
            get { return this.keywordItemField; }
            set { this.keywordItemField = value; }
        }
    }
}
