namespace BRANELOR.Cyrarex.Core
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    [XmlType(Namespace="http://www.branelor.com/2009/schemas/MenuKeywordMap", AnonymousType=true)]
    [XmlRoot(Namespace="http://www.branelor.com/2009/schemas/MenuKeywordMap", IsNullable=false)]
    [SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    public class MapEmptyKeyword : MapItemBase
    {
        
        private MenuItem menuItemField;

        private MapEmptyKeywordEmptyKeyword emptyKeywordField;
        
        public MapEmptyKeyword() {
        }

        internal override bool Validate(int GenerationRuleNumber,
                                        string GenerationRuleName,
                                        Dictionary<byte, MenuDefinition> UsedMenus,
                                        Dictionary<byte, KeywordSyntax> UsedKeywords, 
                                        List<string> Messages) {
            bool returnValue = true;

            //Check my menu
            if (this.MenuItem != null) {
                returnValue &= this.MenuItem.Validate(GenerationRuleNumber,
                                                      GenerationRuleName,
                                                      UsedMenus,
                                                      Messages);
            }
            
            if (this.EmptyKeyword != null) {
                
                // If required keyword not already in uppercase, add message
                if (this.EmptyKeyword.RequiredMenuValue 
                    != this.EmptyKeyword.RequiredMenuValue.ToUpper()) 
                {
                    Messages.Add(
                        String.Format("FCM Error: Empty Keyword Generation Rule #{0:###}\r\n" +
                                      "For Generation Rule: {1}\r\n" +
                                      "Required Keyword '{2}':\r\n" +
                                      "This keyword is blank but has available help options\r\n" +
                                      "You must set the help option to be a 'required' value\r\n",
                                      GenerationRuleNumber,
                                      GenerationRuleName,
                                      this.EmptyKeyword.KeywordId));
                    returnValue = false;
                }
                
                if (! UsedKeywords.ContainsKey(this.EmptyKeyword.KeywordId)) 
                {
                    Messages.Add(
                        String.Format("FCM Error: Empty Keyword Generation Rule #{0:###}\r\n" +
                                      "For Generation Rule: '{1}':\r\n" +
                                      "References Keyword #{2}, but Keyword #{2} does not appear in your syntax definition.  To correct this, try the following:\r\n" +
                                      "a.  Perhaps you should delete the option from this rule\r\n" +
                                      "b.  Or, check the KeywordStorage.csv and KeywordSyntax.csv in the importsyntax dir to make sure Keyword #{2} exists and is spelled correctly\r\n",
                                      GenerationRuleNumber,
                                      GenerationRuleName,
                                      this.EmptyKeyword.KeywordId));
                    returnValue = false;
                }

                //Check my required menu value
                if (this.MenuItem != null) {

                    returnValue &= this.MenuItem.ValidateOptionValue(
                        this.EmptyKeyword.RequiredMenuValue,
                        GenerationRuleNumber, 
                        GenerationRuleName, 
                        UsedMenus,
                        Messages);
                }
            }

            return (returnValue);
        }

        protected override bool MakesReferenceTo(MenuItem ThisMenuItem) {
            return this.MenuItem != null && this.MenuItem.Equals(ThisMenuItem);
        }

        internal override bool MapsMenuItem(MenuItem ThisMenuItem) {
            return this.MakesReferenceTo(ThisMenuItem);
        }

        internal override bool MapsMenu(byte MenuId) {
            return (this.MenuItem != null
                    && this.MenuItem.MenuId == MenuId);
        }
        
        internal override bool MapsKeyword(byte KeywordId) {
            return (this.EmptyKeyword != null 
                    && this.EmptyKeyword.KeywordId == KeywordId);
        }

        internal override void RunGenerate(MenuStorageHelper GenContext,
                                           KeywordLineStorage LineStorage,
                                           KeywordStorage Keyword,
                                           byte KeywordId,
                                           ref bool AddedSomething) {
            if (this.EmptyKeyword.KeywordId != KeywordId) return;
            
            // If the menu has been answered with the required value,
            // then the keyword is "used up"
            if (GenContext.GetGivenName(this.MenuItem) 
                == this.EmptyKeyword.RequiredMenuValue) {
                AddedSomething = true;
            }
        }
         
        internal override void RunImport(ImportMapper ImpContext,
                                         GuiFileSectionStorage GuiFileSection){
            ImpContext.PassValueToGui(this.MenuItem,
                                      this.EmptyKeyword.RequiredMenuValue,
                                      false);
        }
            
        internal override bool AlwaysRun(MenuStorageHelperBase MapContext) {
            return MapContext.GetMappingDirection() == MappingDirection.Generation;
        }
    
        public MenuItem MenuItem {
            get {
                return this.menuItemField;
            }
            set {
                this.menuItemField = value;
            }
        }

        public MapEmptyKeywordEmptyKeyword EmptyKeyword {
            get {
                return this.emptyKeywordField;
            }
            set {
                this.emptyKeywordField = value;
            }
        }
    }

    [XmlType(Namespace="http://www.branelor.com/2009/schemas/MenuKeywordMap", AnonymousType=true)]
    [SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    public class MapEmptyKeywordEmptyKeyword {
        private byte keywordIdField;
        private bool keywordIdFieldSpecified;
        private string requiredMenuValueField;

        public MapEmptyKeywordEmptyKeyword() {
        }
        [XmlAttribute()]
        public byte KeywordId {
            get {
                return this.keywordIdField;
            }
            set {
                this.keywordIdField = value;
            }
        }
        [XmlIgnore()]
        public bool KeywordIdSpecified {
            get {
                return this.keywordIdFieldSpecified;
            }
            set {
                this.keywordIdFieldSpecified = value;
            }
        }
        [XmlAttribute()]
        public string RequiredMenuValue {
            get {
                return this.requiredMenuValueField;
            }
            set {
                this.requiredMenuValueField = value;
            }
        }
    }
}
