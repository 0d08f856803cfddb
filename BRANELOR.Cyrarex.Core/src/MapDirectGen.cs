namespace BRANELOR.Cyrarex.Core
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Xml.Serialization;

    [XmlType(Namespace="http://www.branelor.com/2009/schemas/MenuKeywordMap", AnonymousType=true)]
    [XmlRoot(Namespace="http://www.branelor.com/2009/schemas/MenuKeywordMap", IsNullable=false)]
    [SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    public class MapDirectGen : MapItemBase
    {
        
        private MenuItem menuItemField;
        
        private KeywordItem[] directGenField;
        
        public MapDirectGen() {
        }

        internal override bool Validate(int GenerationRuleNumber,
                                        string GenerationRuleName,
                                        Dictionary<byte, MenuDefinition> UsedMenus,
                                        Dictionary<byte, KeywordSyntax> UsedKeywords,
                                        List<string> Messages){
            bool returnValue = true;

            //Check my menu
            if (this.MenuItem != null) {
                returnValue &= this.MenuItem.Validate(GenerationRuleNumber,
                                                      GenerationRuleName,
                                                      UsedMenus,
                                                      Messages);
            }
            
            if (this.DirectGen == null) return returnValue;
            foreach (KeywordItem item in this.DirectGen) {
                returnValue &= item.Validate(GenerationRuleNumber,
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
            if (this.DirectGen == null) return false;
            foreach (KeywordItem item in this.DirectGen) {
                if (item.Equals(ThisKeywordItem)) return true;
            }
            return false;
        }

        internal override bool MapsMenuItem(MenuItem ThisMenuItem) {
            return this.MakesReferenceTo(ThisMenuItem);
        }

        internal override bool MapsKeywordItem(KeywordItem ThisKeywordItem) {
            return this.MakesReferenceTo(ThisKeywordItem);
        }

        internal override List<MenuItem> ReferencedMenuItems(KeywordItem Entry) {
            if ((! this.DirectGen[0].Equals(Entry)) && (! this.DirectGen[1].Equals(Entry))) return null;
            return new List<MenuItem>(new MenuItem[] {this.MenuItem});
        }
    
        internal override bool MapsMenu(byte MenuId) {
            if (this.MenuItem == null) return false;
            if (this.MenuItem.MenuId == MenuId) return true;
            return false;
        }

        internal override bool MapsKeyword(byte KeywordId) {
            if (this.DirectGen == null) return false;
            foreach (KeywordItem item in this.DirectGen) {
                if (item.KeywordId == KeywordId) return true;
            }
            return false;
        }

        internal override bool AppropriateForValues(KeywordLineSyntax Line,
                                                     MenuStorageHelper GenContext) {
            // Returns true for a good match.  
            string[] values = DataLineParser.UseParserToSplitSimpleList(GenContext.GetUsedName(this.MenuItem), false);

            bool singleValue =  MenuGenSplitter.Split(values[0]).Length < 2;
            
            KeywordEntrySyntax single = Line.GetEntrySyntaxByName(DirectGen[0].Item);
            KeywordEntrySyntax multiple = Line.GetEntrySyntaxByName(DirectGen[1].Item);
            
            if (singleValue && single != null) return true;
            if (! singleValue && multiple != null) return true;
            return false;
        }
    	
        internal override void RunGenerate(MenuStorageHelper GenContext,
                                           KeywordLineStorage LineStorage,
                                           KeywordStorage Keyword,
                                           byte KeywordId,
                                           ref bool AddedSomething) {
            if (this.DirectGen[0].KeywordId != KeywordId) return;

            // Determine whether to generate a single comment
            KeywordEntrySyntax singleSyntax = LineStorage.LineSyntax.GetEntrySyntaxByName(DirectGen[0].Item);
            
            // Use the first available
            bool oneGenerated = singleSyntax != null;
            bool singleIsList = oneGenerated ? singleSyntax.List : false;

            string [] values = DataLineParser.UseParserToSplitSimpleList(GenContext.GetUsedName(this.MenuItem), false);
            StringBuilder leftOver = new StringBuilder();
            bool extra = false;
            bool forceSingle = false;
            int maxInList = 0;


            if (singleIsList && singleSyntax.MaxInList != null)
            {
                int sett;
                if (Int32.TryParse(singleSyntax.MaxInList, out sett))
                {
                    forceSingle = true;
                    maxInList = sett;
                }
            }
            foreach(string value in values) {
                if (value != string.Empty) {
                    if (extra) {
						leftOver.AppendFormat(" {0}", value);
                    } else {
                        // Split the value
                        string[] splitValue = MenuGenSplitter.Split(value);

                        int splitSize = splitValue.Length;

                        if (splitSize < 2) 
                        {
                            if (oneGenerated)
                            { // generate single

                                LineStorage.SetEntryValue(DirectGen[0].Item, value);
                                AddedSomething = true;
                                if (singleIsList)
                                {
                                    if (forceSingle)
                                    {
                                        extra = (LineStorage.CountEntries(DirectGen[0].Item) >= maxInList);
                                    }
                                    else
                                    {
                                        extra = false;
                                    }
                                }
                                else
                                {
                                    extra = true;
                                }
                            } 
                            else
                            { // save it and  mark as leftover
                                leftOver.AppendFormat(" {0}", value);
                                extra = true;
                            }
                        } else {
                            if (oneGenerated) 
                            {
								leftOver.AppendFormat(" {0}", value);
                            } 
                            else 
                            {
                                for (int i = 0; i < 3 && i < splitSize; i++) 
                                {
                                    LineStorage.SetEntryValue(DirectGen[i+1].Item, splitValue[i]);
                                }
                                AddedSomething = true;
                            }
                            extra = true;
                        }
                    }
                }
            }
            if (leftOver.Length > 0) {
                GenContext.SetUsedName(this.MenuItem, leftOver.ToString());
            } else {
                GenContext.GetGivenName(this.MenuItem);
            }
        }
        
        internal override void RunImport(ImportMapper ImpContext,
                                         GuiFileSectionStorage GuiFileSection){
            if (this.DirectGen == null || this.DirectGen.GetLength(0) < 1) return;
            KeywordItem one = this.DirectGen[0];
            KeywordItem two = this.DirectGen[1];
            KeywordItem three = this.DirectGen[2];
            KeywordItem four = this.DirectGen[3];
            // Check first keyword for data to read
            bool containsDefaulted = false;
            if (ImpContext.KeywordListFieldsRemaining(one).Length > 0) {
                string buildValue = string.Empty;
                do {
                    if (buildValue.Length == 0) {
                        buildValue += ImpContext.GetImportValue(one,
                                                             ref containsDefaulted);
                    } else {
                        buildValue = buildValue 
                            + " " 
                            + ImpContext.GetImportValue(one,
                                                     ref containsDefaulted);
                    }
                } while (ImpContext.KeywordListFieldsRemaining(one).Length > 0);
                
                string modifiedBuildValue = ImpContext.StringModifierListImport(this.MenuItem,
                                                                                buildValue);
                ImpContext.PassValueToGui(this.MenuItem, modifiedBuildValue, containsDefaulted);
            } 
            else {
                if (ImpContext.KeywordListFieldsRemaining(two).Length > 0) {
                    string[] parts = new string[3];

                    // Get first part of value
                    parts[0] = ImpContext.GetImportValue(two, ref containsDefaulted);
                    // Second part of value is KeywordItem three, then if four exits, third part...
                    parts[1] = ImpContext.GetImportValue(three, ref containsDefaulted);
                    if (ImpContext.KeywordListFieldsRemaining(four).Length > 0) {
                        parts[2] = ImpContext.GetImportValue(four, ref containsDefaulted);

                        string defaulted = string.Format("{0}:{1}:{2}", parts[0], parts[1], parts[2]);
                        ImpContext.PassValueToGui(this.MenuItem, defaulted, containsDefaulted);
                    } else {
                        string defaulted = string.Format("{0}:{1}", parts[0], parts[1]);
                        
                        ImpContext.PassValueToGui(this.MenuItem, defaulted, containsDefaulted);
                    }	
                }
            }		
        }
        
        public MenuItem MenuItem {
            get {
                return this.menuItemField;
            }
            set {
                this.menuItemField = value;
            }
        }
        
        [XmlArrayItem("KeywordItem", IsNullable=false)]
        public KeywordItem[] DirectGen {
            get {
                return this.directGenField;
            }
            set {
                this.directGenField = value;
            }
        }
    }
}
