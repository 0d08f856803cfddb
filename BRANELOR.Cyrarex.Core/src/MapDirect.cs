namespace BRANELOR.Cyrarex.Core
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Text;
    using System.Xml.Serialization;

    [XmlType(Namespace="http://www.branelor.com/2009/schemas/MenuKeywordMap", AnonymousType=true)]
    [XmlRoot(Namespace="http://www.branelor.com/2009/schemas/MenuKeywordMap", IsNullable=false)]
    [SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    public class MapDirect : MapItemBase
    {
        
        private MenuItem menuItemField;
        
        private KeywordItem keywordItemField;
        
        private bool quoteKeywordItemField;
        
        public MapDirect() {
            this.quoteKeywordItemField = false;
        }
        
        internal override bool Validate(int GenerationRuleNumber,
                                        string GenerationRuleName,
                                        Dictionary<byte, MenuDefinition> UsedMenus,
                                        Dictionary<byte, KeywordSyntax> UsedKeywords,
                                        List<string> Messages) {
            bool returnValue = true;

            //Check my menu
            if (this.MenuItem != null)
            {
                returnValue &= this.MenuItem.Validate(GenerationRuleNumber,
                                                      GenerationRuleName,
                                                      UsedMenus,
                                                      Messages);
            }

            //Check my keyword
            if (this.KeywordItem != null)
            {
                returnValue &= this.KeywordItem.Validate(GenerationRuleNumber,
                                                      GenerationRuleName,
                                                      UsedKeywords,
                                                      Messages);
            }

            return returnValue;
        }

        protected override bool MakesReferenceTo(MenuItem ThisMenuItem) {
            return (this.MenuItem != null && this.MenuItem.Equals(ThisMenuItem));
        }

        protected override bool MakesReferenceTo(KeywordItem ThisKeywordItem) {
            return (this.KeywordItem != null 
            && this.KeywordItem.Equals(ThisKeywordItem));
        }

        internal override bool MapsMenuItem(MenuItem ThisMenuItem) {
            return this.MakesReferenceTo(ThisMenuItem);
        }

        internal override bool MapsKeywordItem(KeywordItem ThisKeywordItem) {
            return this.MakesReferenceTo(ThisKeywordItem);
        }

        internal override bool MapsMenu(byte MenuId) {
            if (this.MenuItem == null) return false;
            if (this.MenuItem.MenuId == MenuId) return true;
            return false;
        }

        internal override bool MapsKeyword(byte KeywordId) {
            if (this.KeywordItem != null 
            && this.KeywordItem.KeywordId == KeywordId) {
                return true;
            }
            return false;
        }
    	
        internal override void RunGenerate(MenuStorageHelper GenContext,
                                           KeywordLineStorage Line,
                                           KeywordStorage Keyword,
                                           byte KeywordId,
                                           ref bool AddedSomething) {
            if (this.KeywordItem.KeywordId != KeywordId) return;

            // Check to see if this should be a Keyword List
            KeywordEntrySyntax entrySyntax = Line.LineSyntax.GetEntrySyntaxByName(this.KeywordItem.Item);
            if (entrySyntax.List) {
                string[] inputValues = DataLineParser.UseParserToSplitSimpleList(GenContext.GetUsedName(this.MenuItem), entrySyntax.NonNumeric);

                int numberInInput = inputValues.Count();

                int numberWanted = numberInInput;
                int sett;
                
                if (entrySyntax.MaxInList != null
                && (Int32.TryParse(entrySyntax.MaxInList, out sett))) {
                    numberWanted = sett;
                }

                for (int i = 0; i < Math.Min(numberInInput, numberWanted); i++) {
                    if (inputValues[i] != string.Empty) {
                        Line.SetEntryValue(this.KeywordItem.Item, inputValues[i].Trim());
                    }
                }

                if (numberInInput > numberWanted) {
                    StringBuilder leftover = new StringBuilder();
                    for (int i = numberWanted; i < numberInInput; i++) {
                        if (i > numberWanted) {
                            leftover.Append(" ");
                        }
                        leftover.Append(inputValues[i]);
                    }
                    GenContext.SetUsedName(this.MenuItem, leftover.ToString());
                } else {
                    GenContext.GetGivenName(this.MenuItem);
                }
            } else {
                // Normal (not list) -- proceed as before
                string menuValue = GenContext.GetGivenName(this.MenuItem);
                if (this.QuoteKeywordItem) {
					string quotedVersion = MakeQuotedVersion(menuValue);
                    Line.SetEntryValue(this.KeywordItem.Item, quotedVersion);
                } else {
                    Line.SetEntryValue(this.KeywordItem.Item, menuValue);
                }
            }
            AddedSomething = true;
        }
    	
        private string MakeQuotedVersion(string Value) {
            if (Value.IndexOf('"') != -1) return Value;
            return string.Format("\"{0}\"", Value);
        }
        
        internal override void RunImport(ImportMapper ImpContext,
                                         GuiFileSectionStorage GuiFilesSection) {

            // Put all read values in a list, that we then will pass to the GuiFile in 
            // one single string separated by spaces
            string menuValue = string.Empty;

            bool containsDefaultedValues = false;
            
            do {
                if (menuValue.Length == 0) {
                		menuValue += ImpContext.GetImportValue(this.KeywordItem,
                				ref containsDefaultedValues);
                }
                else {
					menuValue = menuValue + " " 
						+ ImpContext.GetImportValue(this.KeywordItem, 
								ref containsDefaultedValues);
                }
            } while (ImpContext.KeywordListFieldsRemaining(this.KeywordItem).Length > 0);
                
            string modifiedValue = ImpContext.StringModifierListImport(this.MenuItem, menuValue);
            ImpContext.PassValueToGui(this.MenuItem, modifiedValue, containsDefaultedValues);
        }
        
        internal override List<MenuItem> ReferencedMenuItems(KeywordItem Entry) {
            if (! this.KeywordItem.Equals(Entry)) return null;
            return new List<MenuItem>(new MenuItem[] {this.MenuItem});
        }
        
        public MenuItem MenuItem {
            get {
                return this.menuItemField;
            }
            set {
                this.menuItemField = value;
            }
        }
        
        public KeywordItem KeywordItem {
            get {
                return this.keywordItemField;
            }
            set {
                this.keywordItemField = value;
            }
        }
        
        [XmlAttribute()]
        [DefaultValue(false)]
        public bool QuoteKeywordItem {
            get {
                return this.quoteKeywordItemField;
            }
            set {
                this.quoteKeywordItemField = value;
            }
        }
    }
}
