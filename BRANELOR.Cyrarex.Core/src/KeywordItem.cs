using System;
using System.Collections.Generic;
using System.Security.Permissions;
using System.Xml;
using System.Xml.Serialization;
using BRANELOR.Cyrarex.Util;
using System.Diagnostics;

namespace BRANELOR.Cyrarex.Core
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.branelor.com/2009/schemas/MenuKeywordMap")]
    [Serializable]
    [XmlRoot(Namespace = "http://www.branelor.com/2009/schemas/MenuKeywordMap", IsNullable = false)]
    [DebuggerDisplay("[KeywordItem] {Item}")]
    public class KeywordItem
    {   // default constructor
        public KeywordItem()
        {
        }
        public KeywordItem(byte Id,string Name)
        {
            KeywordId = Id; Item = Name;
        }
        public override bool Equals(object obj)
        {
            KeywordItem k = obj as KeywordItem;
            if (k == null)
                return false;
            if (KeywordId != k.KeywordId )
                return false;
            return Item == k.Item;
        }
        public override int GetHashCode()
        {
            return KeywordId ^ (Item == null ? 0 : Item.GetHashCode());
        }
        /// <remarks/>
        [XmlAttribute]
        public byte KeywordId
        {
            get
            {
                return this.keywordIdField;
            }
            set
            {
                this.keywordIdField = value;
            }
        }


        /// <remarks/>
        [XmlAttribute]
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

        internal Boolean Validate( int GenerationRuleNumber,string GenerationRuleName,Dictionary<byte, KeywordSyntax> UsedKeywords, List<string> Messages )
        {

            if( !UsedKeywords.ContainsKey( KeywordId ) )
            {
                Messages.Add( String.Format( Resources.RuleItemKeywordNotUsed, GenerationRuleNumber, GenerationRuleName, KeywordId ) );
                return false;
            }


            KeywordSyntax s = UsedKeywords[KeywordId];
            if( s == null )
                return false;

            List<KeywordSyntaxBase> d = new List<KeywordSyntaxBase>(  );
            if( !s.FindSyntaxEntry( Item,d ) )
            {
                Messages.Add( String.Format( Resources.RuleItemKeywordValueNotOK, GenerationRuleNumber,GenerationRuleName,s.Name, KeywordId,Item ) );
                return false;
            }

            return true;
        }



        private byte keywordIdField;

        private string itemField;
    }
}
