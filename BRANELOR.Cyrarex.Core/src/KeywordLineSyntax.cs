#pragma warning disable 1591
namespace BRANELOR.Cyrarex.Core
{
	using System.Linq;
	using System.Xml.Serialization;
	
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.branelor.com/2009/schemas/KeywordSyntax")]
	[System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.branelor.com/2009/schemas/KeywordSyntax", IsNullable=false)]
    [System.Diagnostics.DebuggerDisplay("KeywordLineSyntax: {ToString()}")]
	public class KeywordLineSyntax : KeywordSyntaxSubItem {
		
		private const string XML_UNBOUNDED = "Unbounded";
        private bool _checkedMaxEntriesExists = false;
        private bool _maxEntriesExists = false;

		private InvalidWhen[] syntaxConstraintField;
		
		private KeywordValueDefinition[] keywordValueDefinitionField;
		
		private KeywordEntrySyntax[] keywordEntrySyntaxField;
		
		private string minRequiredField;
		
		private string maxAllowedField;

		private string helpContextField;
		
		private UsageRights staticField;
		
		private UsageRights dynamicField;
		
		private UsageRights frequencyDomainField;

        private int _minEntriesCounted = -1;
        private int _maxEntriesCounted = -1;
        private int _fixedEntriesCount = -1;

        [System.Xml.Serialization.XmlArrayItemAttribute("InvalidWhen", IsNullable=false)]
		public InvalidWhen[] SyntaxConstraint {
			get {
				return this.syntaxConstraintField;
			}
			set {
				this.syntaxConstraintField = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute("KeywordValueDefinition")]
		public KeywordValueDefinition[] KeywordValueDefinition {
			get {
				return this.keywordValueDefinitionField;
			}
			set {
				this.keywordValueDefinitionField = value;
			}
		}
		
		[System.Xml.Serialization.XmlElementAttribute("KeywordEntrySyntax")]
		public KeywordEntrySyntax[] KeywordEntrySyntax {
			get {
				return this.keywordEntrySyntaxField;
			}
			set {
				this.keywordEntrySyntaxField = value;
			}
		}
		
		[System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
		public string MinRequired {
			get {
				return this.minRequiredField;
			}
			set {
				this.minRequiredField = value;
			}
		}
		
		[System.ComponentModel.DefaultValueAttribute(XML_UNBOUNDED)]
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string MaxAllowed {
			get {
				return this.maxAllowedField;
			}
			set {
				this.maxAllowedField = value;
			}
		}

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string HelpContext
        {
            get { return this.helpContextField; }
            set { this.helpContextField = value; }
        }
		
		[System.ComponentModel.DefaultValueAttribute(UsageRights.Allowed)]
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public UsageRights Static {
			get {
				return this.staticField;
			}
			set {
				this.staticField = value;
			}
		}
		
		[System.ComponentModel.DefaultValueAttribute(UsageRights.Allowed)]
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public UsageRights Dynamic {
			get {
				return this.dynamicField;
			}
			set {
				this.dynamicField = value;
			}
		}
		
		[System.ComponentModel.DefaultValueAttribute(UsageRights.Allowed)]
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public UsageRights FrequencyDomain {
			get {
				return this.frequencyDomainField;
			}
			set {
				this.frequencyDomainField = value;
			}
		}

		public KeywordLineSyntax() {
			this.maxAllowedField = XML_UNBOUNDED;
			this.staticField = UsageRights.Allowed;
			this.dynamicField = UsageRights.Allowed;
			this.frequencyDomainField = UsageRights.Allowed;
		}

        public override bool GetMinimumRequired(out int Minimum)
        {
            Minimum = 0;
            if (this.MinRequired == null || this.MinRequired.Length < 1)
            {
                return false;
            }
            if (int.TryParse(this.MinRequired, out Minimum))
            {
                return true;
            }

            return false;
        }
        public override bool GetMaximumAllowed(out int Maximum)
        {
            Maximum = 0;
            if (this.MaxAllowed == null || this.MaxAllowed.Length < 1 || this.MaxAllowed == XML_UNBOUNDED)
            {
                return false;
            }
            if (int.TryParse(this.MaxAllowed, out Maximum))
            {
                return true;
            }

            return false;
        }

        private bool CheckMinEntries(int Entries)
        {
            if (_minEntriesCounted == -1)
            {
                int count = KeywordEntrySyntax.GetLength(0);
                int preReqEntries = 0;
                bool countEntries = false;

                _minEntriesCounted = 0;

                for (int i = count - 1; i >=0; i--)
                {
                    if (!KeywordEntrySyntax[i].Optional && !countEntries)
                    {
                        if ( KeywordEntrySyntax[i].Tag != null && KeywordEntrySyntax[i].Tag.Length > 0)
                        {
                            preReqEntries++;
                        }
                        else
                        {
                            countEntries = true;
                        }
                    }
                    
                    if (countEntries)
                    {
                        _minEntriesCounted += KeywordEntrySyntax[i].GetRequiredMinLineEntries();
                    }
                }
                _minEntriesCounted += preReqEntries;
            }

            if (Entries < _minEntriesCounted)
            {
                return false;
            }

            return true; 
        }

        private int GetMaxEntries()
        {
            if (_maxEntriesCounted == -1)
            {
                _maxEntriesCounted = 0;
                foreach (KeywordEntrySyntax entry in KeywordEntrySyntax)
                {
                    _maxEntriesCounted += entry.GetRequiredMinLineEntries();
                }
            }

            return _maxEntriesCounted;
        }

        private bool CheckMaxEntries(int Entries)
        {
            if (!_checkedMaxEntriesExists)
            {
                _maxEntriesExists = true;
                foreach (KeywordEntrySyntax entry in KeywordEntrySyntax)
                {
                    if (entry.List || entry.ConsumesLine)
                    {
                        _maxEntriesExists = false;
                        break;
                    }
                }
                _checkedMaxEntriesExists = true;                
            }

            if (_maxEntriesExists && Entries > GetMaxEntries())
            {
                return false;
            }

            return true;
        }

        internal bool IsRequiredFrom(KeywordSyntaxBase Ancestor)
        {
            return false;
        }

        private int GetFixedOrderEntriesCount()
        {
            if (-1 == _fixedEntriesCount)
            {
                _fixedEntriesCount = this.keywordEntrySyntaxField.TakeWhile(e => !e.OrderUnimportant).Count();
            }

            return _fixedEntriesCount;
        }

        internal override void DetermineTagInfo(string KeywordName, 
                                                System.Collections.Generic.Dictionary<string, DataLineParser.TagType> TagInfo)
        {
            foreach (KeywordEntrySyntax entry in KeywordEntrySyntax)
            {
                if (entry.Tag != null && entry.Tag.Length > 0)
                {
                    bool isList = entry.List;
                    bool isNumeric = !entry.NonNumeric;
                    DataLineParser.TagType type = DataLineParser.TagType.None;
                    if (entry.TagOnly)
                    {
                        type = DataLineParser.TagType.TagOnly;
                    }
                    else if (isList && isNumeric)
                    {
                        type = DataLineParser.TagType.MultipleNumeric;
                    }
                    else if (isList && !isNumeric)
                    {
                        type = DataLineParser.TagType.MultipleNonNumeric;
                    }
                    else if (!isList && !isNumeric)
                    {
                        type = DataLineParser.TagType.SingleNonNumeric;
                    }
                    else if (!isList && isNumeric)
                    {
                        type = DataLineParser.TagType.SingleNumeric;
                    }

                    if (TagInfo.ContainsKey(entry.Tag))
                    {
                        if(TagInfo[entry.Tag] == DataLineParser.TagType.SingleNumeric 
                            && type == DataLineParser.TagType.SingleNonNumeric)
                        {
                            TagInfo[entry.Tag] = type;
                        }
                    }
                    else
                    {
                        TagInfo.Add(entry.Tag, type);
                    }
                }
            }
        }

        public static KeywordLineStorage HandleOtherLines(System.Tuple<string, bool> LineAndSource, bool AcceptKeywords
                                                          , bool AcceptSections, BRANELOR.Cyrarex.Units.UnitSystem UnitSystem)
        {
            KeywordLineStorage storedLine;
            KeywordLineSyntax.HandleOtherLines(LineAndSource, out storedLine, AcceptKeywords, AcceptSections, UnitSystem);

            return storedLine;
        }

        public static void HandleOtherLines(System.Tuple<string,bool> LineAndSource, out KeywordLineStorage StoredLine
                                            , bool AcceptKeywords, bool AcceptSections, BRANELOR.Cyrarex.Units.UnitSystem UnitSystem)
        {
            HandleOtherLines(LineAndSource, true, out StoredLine, AcceptKeywords, AcceptSections, UnitSystem);
        }

        public static bool HandleOtherLines(System.Tuple<string, bool> LineAndSource, bool Bad, out KeywordLineStorage StoredLine
                                            , bool AcceptKeywords, bool AcceptSections, BRANELOR.Cyrarex.Units.UnitSystem UnitSystem)
        {
            if (LineAndSource == null)
            {
                throw new System.ArgumentNullException("Line");
            }
            if (string.IsNullOrWhiteSpace(LineAndSource.Item1))
            {
                StoredLine = new KeywordLineStorage(LineAndSource, SyntaxLineType.WhiteSpace, UnitSystem);
                return true;
            }
            else if (LineAndSource.Item1[0] == 'C' || LineAndSource.Item1[0] == 'c')
            {
                StoredLine = new KeywordLineStorage(LineAndSource, SyntaxLineType.Comment, UnitSystem);
                return true;
            }
            else if (LineAndSource.Item1[0] == '#')
            {
                StoredLine = new KeywordLineStorage(LineAndSource, SyntaxLineType.PreprocessorDirective, UnitSystem);
                return true;
            }
            else if (LineAndSource.Item1[0] == '*' & AcceptKeywords)
            {
                StoredLine = new KeywordLineStorage(LineAndSource, SyntaxLineType.Keyword, UnitSystem);
                return true;
            }
            else if (LineAndSource.Item1[0] == '$' & AcceptSections)
            {
                StoredLine = new KeywordLineStorage(LineAndSource, SyntaxLineType.Section, UnitSystem);
                return true;
            }
            else if (Bad || LineAndSource.Item1[0] != ' ')
            {
                StoredLine = new KeywordLineStorage(LineAndSource, SyntaxLineType.Unmatched, UnitSystem);
                return true;
            }

            StoredLine = null;
            return false;
        }

        public bool MatchAgainstRule(System.Tuple<string, bool> lineAndSource, 
                                           System.Collections.Generic.List<KeywordLineStorage> possibleMatches,
                                           bool isBad, out KeywordLineStorage resultingLineStorage, 
                                           ref int linesMatched, BRANELOR.Cyrarex.Units.UnitSystem unitSystem)
        {
            if (isBad)
            {
                resultingLineStorage = KeywordLineSyntax.HandleOtherLines(lineAndSource, false, false, unitSystem);
                return true;
            }

            //if it's standalone whitespace or a standalone comment, we don't actually need to validate it against
            //the current syntax rule, just return it
            if (possibleMatches.Count == 1 && (possibleMatches[0].Type == SyntaxLineType.Matched 
                                                || possibleMatches[0].Type == SyntaxLineType.WhiteSpace
                                                || possibleMatches[0].Type == SyntaxLineType.Comment
                                                || possibleMatches[0].Type == SyntaxLineType.PreprocessorDirective))
            {
                resultingLineStorage = possibleMatches[0];
                return true;
            }
            else
            {
                resultingLineStorage = possibleMatches.FirstOrDefault(p => p.LineSyntax == this);
                if (resultingLineStorage != null)
                {
                    linesMatched++;
                    return true;
                }
            }
            return false;
        }


        public bool MatchAgainstRule(System.Tuple<string,bool> lineAndSource, string[] lineEntries, bool isBad, 
                                    out KeywordLineStorage resultingLineStorage, ref int linesMatched, BRANELOR.Cyrarex.Units.UnitSystem unitSystem)
        {
            if (KeywordLineSyntax.HandleOtherLines(lineAndSource, isBad, out resultingLineStorage, false, false, unitSystem))
            {
                return true;
            }

            int entryCount = KeywordEntrySyntax.Length;
            int lineCount = lineEntries.Length;
            int fixedOrderCount = GetFixedOrderEntriesCount();
            int unorderedLength = entryCount - fixedOrderCount;

            bool subsequentListMustMatch = KeywordEntrySyntax[entryCount - 1].List;
            bool listIsBad = false;
            bool finalConsumesLine = KeywordEntrySyntax[entryCount - 1].ConsumesLine;
            resultingLineStorage = null;

            //check min and max entries
            if (!CheckMinEntries(lineCount) || !CheckMaxEntries(lineCount))
            {
                return false;
            }

            BRANELOR.Cyrarex.Util.ObservableList< KeywordEntryStorage> lineEntryValues = 
                new BRANELOR.Cyrarex.Util.ObservableList<KeywordEntryStorage>();

            int currentLineEntry = 0;

            for (int i = 0; i < fixedOrderCount && currentLineEntry < lineCount; i++)
            {
                KeywordEntrySyntax entry = KeywordEntrySyntax[i];
                

                //if this rule consumes the rest of the line (like a title) don't match against it,
                //just assign the whole line to the storage and we're done
                if (entry.ConsumesLine)
                {
                    lineEntryValues.Add(new KeywordEntryStorage(lineAndSource.Item1, entry, true, unitSystem));
                    currentLineEntry = lineCount;
                    continue;
                }

                string value;
                if (entry.List && entry.MaxInList != null && int.TryParse(entry.MaxInList, out int maxInList)
                    && lineCount - currentLineEntry > maxInList)
                {
                    return false;
                }
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                int currentLineEntrySaved = currentLineEntry;
                int entriesLeft = lineCount - currentLineEntry;
                int actualLineEntries = entry.GetActualLineEntries(entriesLeft);
                for (int j = 0; j < actualLineEntries && currentLineEntry < lineCount; currentLineEntry++, j++)
                {
                    if (j > 0)
                    {
                        sb.Append(' ');
                    }
                    sb.Append(lineEntries[currentLineEntry]);
                }
                value = sb.ToString();

                if (entry.MatchAgainstRule(value, listIsBad, true))
                {
                    lineEntryValues.Add(new KeywordEntryStorage(value, entry, listIsBad, unitSystem));
                }
                else if (entry.Optional && i < fixedOrderCount - 1)
                {
                    currentLineEntry = currentLineEntrySaved;
                }
                else
                {
                    return false;
                }

                if (subsequentListMustMatch && entry.List && !listIsBad)
                {
                    listIsBad = true;
                }
            }

            System.Collections.Generic.Dictionary<KeywordEntrySyntax, bool> orderIndependantStatus = 
                new System.Collections.Generic.Dictionary<KeywordEntrySyntax, bool>();

            for (int i = 0; i < unorderedLength; i++)
            {
                KeywordEntrySyntax entry = KeywordEntrySyntax[fixedOrderCount + i];
                orderIndependantStatus.Add(entry, false);
            }

            bool allIndependentFound = false;

            while(!allIndependentFound)
            {
                allIndependentFound = true;
                for (int i = 0; i < unorderedLength && currentLineEntry < lineCount; i++)
                {
                    KeywordEntrySyntax entry = KeywordEntrySyntax[fixedOrderCount + i];
                    if (!orderIndependantStatus[entry])
                    {
                        System.Text.StringBuilder sb = new System.Text.StringBuilder();
                        int currentLineEntrySaved = currentLineEntry;
                        int entriesLeft = lineCount - currentLineEntry;
                        int actualLineEntries = entry.GetActualLineEntries(entriesLeft);
                        for (int j =0; j < actualLineEntries && currentLineEntry < lineCount; currentLineEntry++, j++)
                        {
                            if (j > 0)
                            {
                                sb.Append(' ');
                            }
                            sb.Append(lineEntries[currentLineEntry]);
                        }
                        string value = sb.ToString();
                        if (entry.MatchAgainstRule(value, false, true))
                        {
                            orderIndependantStatus[entry] = true;
                            allIndependentFound = false;
                            lineEntryValues.Add(new KeywordEntryStorage(value, entry, false, unitSystem));
                        }
                        else
                        {
                            currentLineEntry = currentLineEntrySaved;
                        }
                    }
                }
            }

            foreach (KeywordEntrySyntax entry in orderIndependantStatus.Keys)
            {
                if (!entry.Optional && !orderIndependantStatus[entry])
                {
                    return false;
                }
            }

            while (subsequentListMustMatch && currentLineEntry < lineCount)
            {
                KeywordEntrySyntax entry = KeywordEntrySyntax[entryCount - 1];

                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                int entriesLeft = lineCount - currentLineEntry;
                int actualLineEntries = entry.GetActualLineEntries(entriesLeft);
                for (int i = 0; i < actualLineEntries && currentLineEntry < lineCount; currentLineEntry++, i++)
                {
                    if (i > 0)
                    {
                        sb.Append(' ');
                    }
                    sb.Append(lineEntries[currentLineEntry]);
                }
                string value = sb.ToString();

                if (entry.MatchAgainstRule(value, listIsBad, true))
                {
                    lineEntryValues.Add(new KeywordEntryStorage(value, entry, listIsBad, unitSystem));
                }
                else
                {
                    return false;
                }

                if (!listIsBad)
                {
                    listIsBad = true;
                }
            }

            if (currentLineEntry != lineCount)
            {
                return false;
            }

            if (!CheckAllRequiredTagsPresent(lineEntryValues))
            {
                return false;
            }

            resultingLineStorage = new KeywordLineStorage(lineAndSource, this, unitSystem);
            resultingLineStorage.SetContent(lineEntryValues);
            //set RequiredEntriesBlank explicitly to clear out blanks filled in for optional entries
            resultingLineStorage.UpdateRequiredEntriesBlank();

            resultingLineStorage.TrailingNonValue = SetEntryNonValues(lineAndSource.Item1, lineEntryValues);

            linesMatched++;
            return true;
        }


        private bool CheckAllRequiredTagsPresent(BRANELOR.Cyrarex.Util.ObservableList<KeywordEntryStorage> LineEntries)
        {
            foreach (KeywordEntrySyntax entrySyntax in KeywordEntrySyntax)
            {
                if(!entrySyntax.Optional && entrySyntax.Tag != null)
                {
                    bool found = false;
                    foreach (KeywordEntryStorage entStorage in LineEntries)
                    {
                        if (entrySyntax == entStorage.EntrySyntax)
                        {
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        //Just like MatchAgainstRule but we're checking if we have a partial that matches for purposes of inference
        public System.Collections.Generic.List<string> PartialMatch(string line)
        {
            KeywordSyntax topLevel = this.RootSyntaxTreeItem();
            string[] lineEntries = BRANELOR.Cyrarex.Core.DataLineParser.UseParserToSplitSimpleList(line, topLevel.TagInfo, false, topLevel.Name == "LIBRARY");

            int entryCount = this.KeywordEntrySyntax.Length;
            int lineCount = lineEntries.Length;
            int fixedOrderCount = GetFixedOrderEntriesCount();
            int unorderedLength = entryCount - fixedOrderCount;

            System.Collections.Generic.Dictionary<KeywordEntrySyntax, bool> orderIndependantStatus =
                new System.Collections.Generic.Dictionary<KeywordEntrySyntax, bool>();

            bool subsequentListMustMatch = KeywordEntrySyntax[entryCount - 1].List;
            bool listIsBad = false;
            bool finalConsumesLine = KeywordEntrySyntax[entryCount - 1].ConsumesLine;

            //check max entries
            if (!CheckMaxEntries(lineCount))
            {
                return new System.Collections.Generic.List<string>();
            }

            int currentLineEntry = 0;
            int entriesMatched = 0;
            System.Collections.Generic.List<string> matches = new System.Collections.Generic.List<string>();

            for (int i = 0; i < fixedOrderCount && currentLineEntry < lineCount; i++)
            {
                KeywordEntrySyntax entry = KeywordEntrySyntax[i];

                //if this rule consumes the rest of the line (like a title) don't match against it,
                //the rest of the line belongs to it and we're done
                if (entry.ConsumesLine)
                {
                    currentLineEntry = lineCount;
                    continue;
                }

                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                int currentLineEntrySaved = currentLineEntry;
                int entriesLeft = lineCount - currentLineEntry;
                int actualLineEntries = entry.GetActualLineEntries(entriesLeft);
                for (int j = 0; j < actualLineEntries && currentLineEntry < lineCount; j++)
                {
                    if (j > 0)
                    {
                        sb.Append(' ');
                    }

                    sb.Append(lineEntries[currentLineEntry]);
                    currentLineEntry++;

                    if (j > 0)
                    {
                        entriesMatched++;
                    }
                }

                if (!entry.MatchAgainstRule(sb.ToString(), listIsBad, true))
                {
                    if (entry.Optional && i < fixedOrderCount - 1)
                    {
                        currentLineEntry = currentLineEntrySaved;
                    }
                    else
                    {
                        return new System.Collections.Generic.List<string>();
                    }
                }
                else
                {
                    matches.Add(sb.ToString());
                }

                if (subsequentListMustMatch && entry.List && !listIsBad)
                {
                    listIsBad = true;
                }
            }

            if (unorderedLength > 0)
            {
                for (int i = 0; i < unorderedLength; i++)
                {
                    KeywordEntrySyntax entry = KeywordEntrySyntax[fixedOrderCount + i];
                    orderIndependantStatus.Add(entry, false);
                }

                bool allIndependentFound = false;

                while (!allIndependentFound)
                {
                    allIndependentFound = true;
                    for (int i = 0; i < unorderedLength && currentLineEntry < lineCount; i++)
                    {
                        KeywordEntrySyntax entry = KeywordEntrySyntax[fixedOrderCount + i];
                        if (!orderIndependantStatus[entry])
                        {
                            System.Text.StringBuilder sb = new System.Text.StringBuilder();
                            int currentLineEntrySaved = currentLineEntry;
                            int entriesLeft = lineCount - currentLineEntry;
                            int actualLineEntries = entry.GetActualLineEntries(entriesLeft);
                            for (int j = 0; j < actualLineEntries && currentLineEntry < lineCount; j++)
                            {
                                if (j > 0)
                                {
                                    sb.Append(' ');
                                }

                                sb.Append(lineEntries[currentLineEntry]);
                                currentLineEntry++;

                                if (j > 0)
                                {
                                    entriesMatched++;
                                }
                            }
                            if (entry.MatchAgainstRule(sb.ToString(), false, true))
                            {
                                orderIndependantStatus[entry] = true;
                                allIndependentFound = false;
                                matches.Add(sb.ToString());
                            }
                            else
                            {
                                currentLineEntry = currentLineEntrySaved;
                            }
                        }
                    }
                }
            }

            while (subsequentListMustMatch && currentLineEntry < lineCount)
            {
                KeywordEntrySyntax entry = KeywordEntrySyntax[entryCount - 1];
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                int entriesLeft = lineCount - currentLineEntry;
                int actualLineEntries = entry.GetActualLineEntries(entriesLeft);
                for (int i = 0; i < actualLineEntries && currentLineEntry < lineCount; i++)
                {
                    if (i > 0)
                    {
                        sb.Append(' ');
                    }

                    sb.Append(lineEntries[currentLineEntry]);
                    currentLineEntry++;

                    if (i > 0)
                    {
                        entriesMatched++;
                    }
                }

                if (!entry.MatchAgainstRule(sb.ToString(), listIsBad, true))
                {
                    return new System.Collections.Generic.List<string>();
                }

                if (!listIsBad)
                {
                    listIsBad = true;
                }

                matches.Add(sb.ToString());
            }

            if (currentLineEntry != lineCount)
            {
                return new System.Collections.Generic.List<string>();
            }

            return matches;
        }

        private string SetEntryNonValues(string Line, BRANELOR.Cyrarex.Util.ObservableList<KeywordEntryStorage> StoredEntries)
        {
            int currentLinePosition = 0;
            int newPosition;

            foreach (KeywordEntryStorage storage in StoredEntries)
            {
                string trimmed = storage.ToStringTrimmed();
                
                if (trimmed.Length > 0)
                {
                    newPosition = Line.IndexOf(trimmed, currentLinePosition, System.StringComparison.OrdinalIgnoreCase);
                    if (-1 == newPosition)
                    {
                        break;
                    }
                    storage.LeadingNonValue = Line.Substring(currentLinePosition, newPosition - currentLinePosition);
                }
                else
                {
                    //an empty entry takes a following comma and whitespace, so that the comma
                    //stays with this entry and not with the next real entry
                    newPosition = currentLinePosition;
                    if (Line[currentLinePosition] == ',')
                    {
                        newPosition++;
                    }
                    while (Line.Length > newPosition && char.IsWhiteSpace(Line, newPosition))
                    {
                        newPosition++;
                    }

                    storage.LeadingNonValue = Line.Substring(currentLinePosition, newPosition - currentLinePosition);
                }
                currentLinePosition += storage.ToString().Length;
            }

            return Line.Substring(currentLinePosition);
        }

        public override bool FindSyntaxEntry(string EntryName, System.Collections.Generic.List<KeywordSyntaxBase> FindContext)
        {
            foreach (KeywordEntrySyntax entry in KeywordEntrySyntax)
            {
                if (entry.Name == EntryName)
                {
                    FindContext.Add(this);
                    return true;
                }
            }
            return false;
        }

        public KeywordEntrySyntax GetEntrySyntaxByName(string EntryName)
        {
            foreach (KeywordEntrySyntax entry in KeywordEntrySyntax)
            {
                if (entry.Name.Equals(EntryName, System.StringComparison.OrdinalIgnoreCase))
                {
                    return entry;
                }
            }
            return null;
        }

        internal override bool Validate(string KeywordName, System.Collections.Generic.HashSet<string> EntryNames, 
                                        System.Collections.Generic.List<string> Messages)
        {
            bool valid = true;
            bool optionalFound = false;
            bool multipleFound = false;
            bool tagOnly = true;

            int j = -1;
            int i = this.KeywordEntrySyntax.GetLength(0);

            System.Collections.Generic.Dictionary<string, System.Tuple<string,bool>> units =
                (this.KeywordValueDefinition ?? new KeywordValueDefinition[0]).Select(e => new System.Tuple<string,bool>(e.Direct ?? e.GenStart ?? e.GenEnd ?? e.GenIncr ?? e.GenCount, e.Direct != null))
                                                       .Where(e => e.Item1 != null)
                                                       .GroupBy(e => e.Item1)
                                                       .ToDictionary(e => e.Key, e => e.FirstOrDefault());

            if (this.KeywordValueDefinition != null)
            {
                System.Collections.Generic.Dictionary<string, string> types = new System.Collections.Generic.Dictionary<string, string>();
                foreach (KeywordValueDefinition defn in this.KeywordValueDefinition)
                {
                    if (!types.ContainsKey(defn.Type))
                    {
                        types.Add(defn.Type, defn.Suffix);
                    }
                    else
                    {
                        if (types[defn.Type] == defn.Suffix)
                        {
                            Messages.Add(string.Format("The {0} keyword has two KeywordValueDefinitions of type {1} with the same suffix {2}", KeywordName, defn.Type, defn.Suffix == null ? string.Empty :  " and suffix " + defn.Suffix));
                            valid = false;
                        }
                    }

                    valid &= defn.Validate(KeywordName, this.KeywordEntrySyntax, Messages);
                }
            }
            foreach (KeywordEntrySyntax entry in KeywordEntrySyntax)
            {
                ++j;

                tagOnly &= entry.TagOnly;

                if (entry.Description.Trim() != entry.Description)
                {
                    Messages.Add(string.Format("The '{0}', keyword's '{1}' entry's Description has a space in it: '{2}'", KeywordName, entry.Name, entry.Description));
                }
                if (entry.Tag != null && entry.Tag.Trim() != entry.Tag)
                {
                    Messages.Add(string.Format("The '{0}', keyword's '{1}' entry's Tag has a space in it: '{2}'", KeywordName, entry.Name, entry.Tag));
                }
                
                if (entry.TagOnly)
                {
                    if (entry.HasConstraint)
                    {
                        Messages.Add(string.Format("The '{0}', keyword's '{1}' TagOnly entry has a Constraint: '{2}'", KeywordName, entry.Name, entry.ConstraintName));
                    }
                    if (entry.DimensionSpecified)
                    {
                        Messages.Add(string.Format("The '{0}', keyword's '{1}' TagOnly entry has a Dimension: '{2}'", KeywordName, entry.Name, entry.Dimension));
                    }
                    if (entry.NonNumeric)
                    {
                        Messages.Add(string.Format("The '{0}', keyword's '{1}' TagOnly entry is non-numeric.  Are you sure?", KeywordName, entry.Name));
                    }
                }

                if(entry.Relationship == RelationshipTypes.RestartAndData ||
                    entry.Relationship == RelationshipTypes.RestartOnly)
                {
                    if (!entry.AllowDefaultExtension)
                    {
                        Messages.Add(string.Format("The '{0}', keyword's '{1}' entry is a Restart Entry but does not allow TYPE statements", KeywordName, entry.Name));
                    }
                }

                if (!entry.List && entry.MaxInList != null)
                {
                    Messages.Add(string.Format("The '{0}', keyword's '{1}' entry is not a List entry but MaxInList is specified as {2}", KeywordName, entry.Name, entry.MaxInList));
                    valid = false;
                }
               
                if (entry.HasConstraint)
                {
                    //This test is important because syntax validation can be performed using unconstrained values,
                    //but keyword generation requires true constraints, not the unconstrained versions.
                    if (entry.Unconstrained)
                    {
                        Messages.Add(string.Format("The '{0}', keyword's '{1}' entry has both an unconstrained constraint and a regular constraint defined (unconstrained are not allowed to check for parsing errors)", KeywordName, entry.Name) + " Unconstrained value specifications are only permitted if the entry also has a constraint specified.");
                        valid = false;
                    }
                    if(entry.Constraint.Constraint.Length == 1)
                    {
                        //Path tests are only meaningful for restart and data file entries, so we disallow them for others
                        if(entry.Constraint.Constraint[0].Test.FirstOrDefault(e => e.Type == TestType.Path || e.Type == TestType.ParameterizedFileName) != null
                            && entry.Relationship == RelationshipTypes.None)
                        {
                            Messages.Add(string.Format("The '{0}', keyword's '{1}' entry attempts to test for path in its constraint but is not a Data File or Restart File Entry.", KeywordName, entry.Name) + " Path tests are not allowed for non-restart entries.");
                            valid = false;
                        }
                    }
                 }
                else if (entry.ConstraintName != null && !KeywordTemplateInfo.Constraints.HasConstraint(entry.ConstraintName))
                {
                    Messages.Add(string.Format("The '{0}', keyword's '{1}' entry has an unrecongized constraint named '{2}'", KeywordName, entry.Name, entry.ConstraintName) + " KeywordSyntaxRules may reference other KeywordSyntaxRules by name, but that name must be valid.");
                    valid = false;
                }

                if (entry.Relationship != RelationshipTypes.None)
                {
                    if (!entry.HasConstraint || entry.Constraint.Constraint.Length == 0
                        || entry.Constraint.Constraint[0].Test.FirstOrDefault(e => e.Type != TestType.Path && e.Type != TestType.ParameterizedFileName) != null)
                    {
                        Messages.Add(string.Format("The '{0}', keyword's '{1}' entry is not a File Path Entry and has a Relationship Attribute", KeywordName, entry.Name));
                        valid = false;
                    }
                    if (entry.TagOnly)
                    {
                        Messages.Add(string.Format("The '{0}', keyword's '{1}' entry is TagOnly and a Relationship entry", KeywordName, entry.Name));
                        valid = false;
                    }
                    if (entry.Tag == null)
                    {
                        Messages.Add(string.Format("The '{0}', keyword's '{1}' entry is tagless and a Relationship entry", KeywordName, entry.Name));
                        valid = false;
                    }
                }
                if (entry.TagOnly && entry.Tag == null)
                {
                    Messages.Add(string.Format("The '{0}', keyword's '{1}' entry is TagOnly but has no Tag", KeywordName, entry.Name));
                    valid = false;
                }
                if (!entry.TagOnly && !entry.HasConstraint && !entry.Unconstrained)
                {
                    Messages.Add(string.Format("The '{0}', keyword's '{1}' entry is missing a value constraint. This entry is neither unconstrained, TagOnly, nor does it have a Constraint specification.", KeywordName, entry.Name));
                    valid = false;
                }
                if(entry.Tag != null && entry.Tag.Trim().Length == 0)
                {
                    Messages.Add(string.Format("The '{0}', keyword's '{1}' entry has an invalid tag that is empty", KeywordName, entry.Name));
                    valid = false;
                }
                if(entry.OrderUnimportant && entry.Tag == null)
                {
                    Messages.Add(string.Format("The '{0}', keyword's '{1}' entry is tagless but OrderUnimportant", KeywordName, entry.Name));
                    valid = false;
                }
                if (entry.OrderUnimportant)
                {
                    optionalFound = true;
                }
                else if (optionalFound)
                {
                    Messages.Add(string.Format("The '{0}', keyword's '{1}' is a fixed entry after an unordered optional entry. This combination is not permitted, because the location of the optional data could create ambiguity.", KeywordName, entry.Name));
                    valid = false;
                }
                if (entry.List)
                {
                    multipleFound = true;
                }
                else if (multipleFound)
                {
                    Messages.Add(string.Format("The '{0}', keyword's '{1}' is a fixed entry after a multiple valued entry. This is not permitted because it would create ambiguity.", KeywordName, entry.Name));
                    valid = false;
                }
                if (EntryNames.Contains(entry.Name))
                {
                    Messages.Add(string.Format("The '{0}', keyword's '{1}' entry has a non-unique name", KeywordName, entry.Name));
                    valid = false;
                }
                else
                {
                    EntryNames.Add(entry.Name);
                }
                if (entry.List && entry.OrderUnimportant)
                {
                    Messages.Add(string.Format("The '{0}', keyword's '{1}' entry is a multiple valued entry and OrderUnimportant. OrderUnimportant entries cannot be multiple valued, because multiple valued entries may not be output in any order.", KeywordName, entry.Name));
                    valid = false;
                }
                if (entry.ConsumesLine)
                {
                    if (entry.List)
                    {
                        Messages.Add(string.Format("The '{0}', keyword's '{1}' entry is a multiple valued entry and consumes the rest of the line", KeywordName, entry.Name));
                        valid = false;
                    }
                    if(j != 0 || i != 1)
                    {
                        Messages.Add(string.Format("The '{0}', keyword's '{1}' entry consumes the rest of the line but is not the only entry on the line.", KeywordName, entry.Name));
                        valid = false;
                    }
                    if (entry.OrderUnimportant)
                    {
                        Messages.Add(string.Format("The '{0}', keyword's '{1}' entry is OrderUnimportant and consumes the rest of the line", KeywordName, entry.Name));
                        valid = false;
                    }                    
                }
                if (units.ContainsKey(entry.Name) && units[entry.Name].Item2 != true && entry.NonNumeric)
                {
                    Messages.Add(string.Format("The '{0}', keyword's '{1}' entry has a unit specification, but is also NonNumeric. Only a non-numeric entry can have a unit, because ccUnits does not scale or convert the units of a non-numeric value.", KeywordName, entry.Name));
                    valid = false;
                }
            }

            foreach(System.Tuple<string,System.Text.StringBuilder> repeatedTags in 
            this.KeywordEntrySyntax.Where(e => e.Tag != null && !e.DuplicateTagAllowed).GroupBy(e => e.Tag, e => e.Name, System.StringComparer.OrdinalIgnoreCase).Where(e => e.Count() > 1).Select(e => new System.Tuple<string,System.Text.StringBuilder>(e.Key, e.Aggregate(new System.Text.StringBuilder(), (System.Text.StringBuilder l, string k) => {
                if (l.Length > 0)
                {
                    l.Append(", ");
                }
                return l.Append(k);
            }))))
            {
                Messages.Add(string.Format("The '{0}', keyword has entries '{2}' that share the tag '{1}'", KeywordName, repeatedTags.Item1, repeatedTags.Item2));
            }

            if (tagOnly)
            {
                if(this.MaxAllowed == null || this.MaxAllowed.Length < 1 || this.MaxAllowed == XML_UNBOUNDED)
                {
                    Messages.Add(string.Format("The '{0}', keyword's syntax is monotag, but does not have a MaxAllowed. This may cause the keyword to be included many times in the reduced files. Giving the keyword a MaxAllowed of 1 and all entries TagOnly=\"false\" will improve performance.", KeywordName));
                    valid = false;
                }
            }
            if(!(this.SubItemParent() is KeywordOptionalSyntax) && this.KeywordEntrySyntax.Length == 1 && this.KeywordEntrySyntax[0].Optional)
            {
                Messages.Add(string.Format("The '{0}', keyword is composed only of a single, optional entry. Possible source of problems.", KeywordName));
                valid = false;
            }
                
            return valid;
        }

        protected override void GetLines(System.Collections.Generic.List<KeywordLineSyntax> Lines)
        {
            Lines.Add(this);
        }


        public override KeywordStorageBase CreateAppropriateStorage(BRANELOR.Cyrarex.Units.UnitSystem unitSystem)
        {
            return new KeywordLineStorage(this, unitSystem, false) { Type = SyntaxLineType.Matched };
        }

        internal bool IsTagOnly()
        {
            foreach (KeywordEntrySyntax entry in KeywordEntrySyntax)
            {
                if (!entry.TagOnly)
                {
                    return false;
                }
            }

            return true;
        }

        public override string ToString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            bool first = true;
            foreach (KeywordEntrySyntax entry in KeywordEntrySyntax)
            {
                if (first)
                {
                    first = false;
                }
                else
                {
                    sb.Append(',');
                }
                sb.Append(entry.ToString());
            }
            return sb.ToString();
        }

        internal bool HasNonOptionalTagOnlyEntries()
        {
            foreach (KeywordEntrySyntax entry in KeywordEntrySyntax)
            {
                if (!entry.Optional && entry.TagOnly)
                {
                    return true;
                }
            }

            return false;
        }

        internal override void AssignHelpContextBookmarks()
        {
            if(this.HelpContext != null && this.HelpContext.Length > 0)
            {
                this.HelpContextBookmark = HelpContext;
            }
            base.AssignHelpContextBookmarks();
        }

        internal bool EntryOptional(KeywordEntrySyntax entrySyntax)
        {
            if(entrySyntax.Optional)
            {
                return true;
            }

            int min = 0;
            if(this.GetMinimumRequired(out min) && min == 0)
            {
                return true;
            }

            KeywordSyntaxBase anc = this.SubItemParent();
            while (anc != null)
            {
                if (anc.GetMinimumRequired(out min) && min == 0)
                {
                    return true;
                }

                anc = anc.SubItemParent();
            }

            return false;
        }

        protected override void EstablishParentRelationships(KeywordSyntaxBase Parent)
        {
            base.EstablishParentRelationships(Parent);
            if(this.KeywordEntrySyntax != null && this.KeywordEntrySyntax[0] != null)
            {
                this.KeywordEntrySyntax[0].FirstInLine = true;
            }
        }
	}
}
#pragma warning restore 1591
