/*
 * Holds one named section of a parsed keyword file as a container of keyword and line storages,
 * tied to the section syntax that is looked up by name when the name is set. The name constructor
 * fixes the name once. From then on the section can find keywords by name under a read lock, copy
 * itself with units optionally reset to SI, merge content from a restart section, and serialize to
 * XML. The licence and syntax passes first gather this level's issues into the inherited
 * SyntaxIssues list and append them to the caller's list. They then recurse into the children and
 * return false if any level reported an issue. Generation rules are fetched lazily from the same
 * templates object and drive the association lookups.
 */
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using BRANELOR.Cyrarex.Util;
using BRANELOR.Cyrarex.Licensing;
using BRANELOR.Cyrarex.Units;

namespace BRANELOR.Cyrarex.Core
{
	/// <summary>
	/// Class forms XML keyword storage schema specifies output from Cyrarex keyword
	/// parsing. 
	/// </summary>
	[Serializable()]
	[XmlTypeAttribute(AnonymousType=true)]
	[XmlRootAttribute(Namespace="",IsNullable=false)]
	public class KeywordFileSectionStorage : KeywordStorageContainer
    {
        /// <summary>
        /// Cached generation rules, filled on the first read of GenerationRules; while the lookup
        /// yields null it is retried on each read.
        /// </summary>
        GenerationRules _genRules;
        private string _name;

		/// <summary>
		/// Name and Syntax stay null with this constructor, because InternalSetName is private and
		/// only the name constructor calls it.
		/// </summary>
		public KeywordFileSectionStorage() : base()
		{
		}

		//--------------------------------------------------------------//
 
        /// <summary>
		/// Initializes a new instance of the <see cref="BRANELOR.Cyrarex.Core.KeywordFileSectionStorage"/> class.
		/// </summary>
		public KeywordFileSectionStorage(string name) : base()
        {
            // Whitespace is trimmed before leading '$' signs, so " $Loads " becomes "Loads"; a
            // null name reaches InternalSetName and throws ArgumentNullException.
            InternalSetName(name != null ? name.Trim().TrimStart('$') : null); 
        }

        //--------------------------------------------------------------//
         
        [XmlAttribute]
        public string Name
        {
            get
            {
                return _name;
            }
        }

        /// <summary>
        /// Makes the name set-once: the existing-name check runs before the null check, so a second
        /// call throws NotSupportedException even with a null argument.
        /// </summary>
        private void InternalSetName(string value)
        {
            if (_name != null)
            {
                throw new NotSupportedException("Keyword-filesection-storage name cannot be changed.");
            }

            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            _name = value.TrimStart('$');

            // The syntax is resolved here and nowhere else, so it stays bound to the name for the
            // object's lifetime.
            _syntax = KeywordTemplateInfo.KeywordTemplates.FindKeywordFileSectionSyntax(_name);
        }

        /// <summary>
        /// Null when no section syntax matched the name; most members below test it before use.
        /// </summary>
        private KeywordFileSectionSyntax _syntax;
        /// <summary>
        /// CAUTION: return value may be null
        /// </summary>
        [XmlIgnore]
        public KeywordFileSectionSyntax Syntax
        {
            get
            {
                return _syntax;
            }
        }

        //--------------------------------------------------------------//

        internal override KeywordStorageBase ImplProduceCopyWithRemovedUnits(bool removeUnits)
        {
            // Building the copy through the name constructor resolves its syntax again; children
            // are copied recursively with the same flag, so removing units resets the whole
            // subtree to SI.
            KeywordFileSectionStorage retFileSectionStore = new KeywordFileSectionStorage(Name);
            retFileSectionStore._unitSystem = removeUnits ? Units.UnitSystem.SI: _unitSystem;
            foreach (KeywordStorageBase item in this.Content)
            {
                retFileSectionStore.Content.Add(item.ImplProduceCopyWithRemovedUnits(removeUnits));
            }
            return retFileSectionStore;
        }

        /// <summary>
        /// Finds the keyword required.
        /// </summary>
        /// <returns>Null if not found.</returns>
        /// <param name="keywordName">Name of keyword.</param>
        public KeywordStorage FindKeyword(string keywordName)
        {
            // A null name returns null before any lock is taken.
            string name = keywordName;
            if (name == null)
            {
                return null;
            }
            // Leading '*' signs are stripped, so "*Depth" and "Depth" find the same keyword; the
            // comparison that follows is an exact, case-sensitive string equality.
            name = name.TrimStart('*');

            using (this.WaitToReadLock())
            {
                // If names repeat, the first keyword in content order wins; the lock is released
                // when the using block disposes it.
                return this.Content.OfType<KeywordStorage>().FirstOrDefault(e => e.Name == name);
            }
        }

        /// <summary>
        /// Puts the section's own line ("$NAME") first in its content.
        /// </summary>
        internal void MakeDefinitionLine(KeywordLineStorage definitionLine)
        {
            // Inserting at index 0 shifts every existing item down one place, so the definition
            // line always precedes the keywords.
            Content.Insert(0, definitionLine);
        }

        /// <summary>
        /// Names the keywords of this section whose lines the text partly matches, or null.
        /// </summary>
        internal string HasSuggestionForOriginalLine(string originalLine)
        {
            // Returns null without matching when there is no syntax, no keyword syntax list, or
            // blank input.
            if (_syntax == null || _syntax.KeywordSyntax == null || string.IsNullOrWhiteSpace(originalLine))
            {
                return null;
            }

            // A keyword qualifies if any of its lines has entry syntax and a non-empty partial
            // match, so two hits give "Line not recognized; it may belong to *A, *B."
            var keywords = _syntax.KeywordSyntax.Where(k => k.AllLinesSyntax.Any(l => l.KeywordEntrySyntax != null && l.PartialMatch(originalLine).Count > 0)).Select(k => "*" + k.Name).ToList();
            return keywords.Count == 0 ? null : "Line not recognized; it may belong to " + string.Join(", ", keywords) + ".";
        }

        /// <summary>
        /// After generation: drops the keywords that hold only their own line although their syntax
        /// asks for data lines.
        /// </summary>
        internal void PurgeSuppressedKeywords()
        {
            // Drops keywords that have syntax, no matched lines, and at least one required line;
            // ToList takes a snapshot so that Remove does not alter the sequence being enumerated.
            foreach (KeywordStorage keyword in this.Content.OfType<KeywordStorage>().Where(k => k.Syntax != null && k.GetMatchedLineList().Count == 0
                && k.Syntax.AllLinesSyntax.Any(l => l.IsRequired())).ToList())
            {
                this.Content.Remove(keyword);
            }
        }

        /// <summary>
        /// Sections match on an exact, case-sensitive name comparison.
        /// </summary>
        internal bool ImplIsSameSection(KeywordFileSectionStorage section)
        {
            return section.Name == this.Name;
        }

        /// <summary>
        /// Runs in three fixed steps: update or add from the restart, then optionally remove, then
        /// force-reset. Because removal comes last, a keyword named in forceResetKeywords ends up
        /// absent even if the restart just updated it. A null keywordSubset means every keyword.
        /// </summary>
        internal void ImplUpdateFromRestart(KeywordFileSectionStorage restart, UnitSystem currentUnits, bool resetSection, List<string> forceResetKeywords, IEnumerable<string> keywordSubset)
        {
            //replace
            foreach (KeywordStorage item in restart.Content.OfType<KeywordStorage>().Where(e=>keywordSubset == null || keywordSubset.Contains(e.Name)))
            {
                // An existing keyword takes the restart values through DoDeserialization in the
                // current units; a keyword not yet present is added as the restart's own instance.
                KeywordStorage thisItem = this.FindKeyword(item.Name);
                if (thisItem != null)
                {
                    thisItem.DoDeserialization(item, currentUnits);
                }
                else
                {
                    //add a new item
                    this.Content.Add(item);
                }
            }

            //remove
            if (resetSection)
            {
                // With resetSection, keywords inside the subset that the restart lacks are
                // removed; ToList snapshots them before Content changes.
                foreach (KeywordStorage item in this.Content.OfType<KeywordStorage>().Where(e => keywordSubset == null || keywordSubset.Contains(e.Name)).Where(e => restart.FindKeyword(e.Name) == null).ToList())
                {
                    this.Content.Remove(item);
                }
            }

            //force reset
            if (forceResetKeywords != null)
            {
                // Every keyword whose name is in forceResetKeywords is removed, duplicates
                // included.
                foreach (KeywordStorageBase item in this.Content.Where(e => e is KeywordStorage).Where(e => forceResetKeywords.Contains(((KeywordStorage)e).Name)).ToList())
                {
                    this.Content.Remove(item);
                }
            }
        }

        /// <summary>
        /// The hash comes from Name alone, so it needs the name constructor to have set a name.
        /// </summary>
        protected override int OnGetHashCode()
        {
            return this.Name.GetHashCode();
        }

        /// <summary>
        /// Only a KeywordFileStorage is accepted as a parent.
        /// </summary>
        protected override bool IsValidParent(IStorageContainer value)
        {
            return value is KeywordFileStorage;
        }

                //--------------------------------------------------------------//

        /// <summary>
        /// Outputs the Cyrarex keyword parsing output to XML stream storage file.
        /// </summary>
        /// <param name="XMLStorageStream"> 
        /// XML Storage stream where the output file will be stored.  
        /// </param>
        public override void SerializeToXML(StreamWriter XMLStorageStream)
		{
			// A null writer writes nothing and raises no error.
			if (null != XMLStorageStream)
			{
				System.Xml.Serialization.XmlSerializer Xml =
					new System.Xml.Serialization.XmlSerializer(typeof(BRANELOR.Cyrarex.Core.KeywordFileSectionStorage));
				// The read lock keeps Content steady while the serializer walks it.
				using (WaitToReadLock())
				{
					Xml.Serialize(XMLStorageStream, this);
				}
			}
		}
        
        /// <summary>
        /// Clears this level's issues and adds a warning when the section's licence module is not
        /// allowed. Without syntax no section check runs. Every child keyword is still validated
        /// after a failure, so all licence issues are collected; plain line children are not
        /// visited.
        /// </summary>
        internal override bool ValidateLicense(List<Issue> syntaxIssues)
        {
            SyntaxIssues.Clear();

            if (_syntax != null)
            {
                if (!LicenceFile.ModuleAllowed(_syntax.LicenceModule))
                {
                    int lineNo = TopContainer.FindLineForStorage(this);
                    SyntaxIssues.Add(new Issue("Section $" + Name, IssueLevels.Warning, lineNo));
                }
                syntaxIssues.AddRange(SyntaxIssues);
            }

            bool result = SyntaxIssues.Count == 0;

            foreach (KeywordStorage keyword in this.Content.OfType<KeywordStorage>())
            {
                if (!keyword.ValidateLicense(syntaxIssues))
                {
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Clears this level's issues and checks the section itself, then recurses into every
        /// child. The result is false if this level or any child reported an issue.
        /// </summary>
        internal override bool ValidateSyntax(List<Issue> issues, string containingSectionName)
        {
            SyntaxIssues.Clear();

            if ( _syntax != null )
            {
                // -1 marks the section line as not yet looked up, so FindLineForStorage runs at
                // most once however many errors follow.
                int sectionLineNo = -1;

                List<KeywordSyntax> keywordSyntaxesAllRequired = _syntax.KeywordSyntax.Where(ks => ks.Required).ToList();

                // Except takes the set difference of names: required {A, B} against content {A}
                // reports B once, even if A appears twice.
                foreach (string missingRequiredName in keywordSyntaxesAllRequired.Select(e => e.Name).Except(this.Content.Where(kp => kp is KeywordStorage).Select(kp => ((KeywordStorage)kp).Name)))
                {
                    if (sectionLineNo == -1)
                    {
                        sectionLineNo = TopContainer.FindLineForStorage(this);
                    }
                    SyntaxIssues.Add(new Issue(String.Format("Missing required keyword $*{0} in $*{1}.", missingRequiredName, this.Name), IssueLevels.Error, sectionLineNo));
                }

                // missing keyword required for this section
                if (!string.IsNullOrEmpty(_syntax.RestartsFrom) &&
                    !string.IsNullOrEmpty(_syntax.RestartKeyword) &&
                    TopContainer.FindFirstFileSectionStorage(_syntax.RestartsFrom) == null &&
                    FindKeyword(_syntax.RestartKeyword) == null)
                {
                    if (sectionLineNo == -1)
                    {
                        sectionLineNo = TopContainer.FindLineForStorage(this);
                    }
                    SyntaxIssues.Add(new Issue(String.Format("Cannot tell if section is $={0} or $={1} (missing keyword {2}).", _syntax.RestartsFrom, _syntax.RestartKeyword, Name), IssueLevels.Error, sectionLineNo));
                }

                // check for duplicates
                foreach (var dKeywords in this.Content.OfType<KeywordStorage>().Where(e => e.Syntax != null).GroupBy(e=>e.Syntax.Name).Where(on=>on.Count()>1) )
                {
                    string duplicateMsg = String.Format("Duplicate instances of $*{0} in $*{1}", dKeywords.Key, this.Name);
                    foreach (var duplicateKeyword in dKeywords.Skip(1))
                    {
                        SyntaxIssues.Add(new Issue(duplicateMsg, IssueLevels.Error, TopContainer.FindLineForStorage(duplicateKeyword)));
                    }
                }

                //Wave making chart type cannot be $=ExcelSpreadSheet when Excel is not installed
                if (this.Name.Equals("Wave Making Resistance"))
                {
                    KeywordStorage wmrkeyword = FindKeyword("Chart type");
                    if (wmrkeyword != null && !SystemInfo.IsExcelInstalled)
                    {
                        SyntaxIssues.Add(new Issue("$*Chart type cannot be $=ExcelSpreadSheet when Excel is not installed.", IssueLevels.Warning, TopContainer.FindLineForStorage(wmrkeyword)));
                    }
                }
            }

            // This level's issues go into the caller's list before any child's, so section issues
            // come first.
            issues.AddRange(SyntaxIssues);
            bool result = SyntaxIssues.Count == 0;
            
            // Children include line storages as well as keywords, and each is validated even after
            // an earlier failure.
            foreach (KeywordStorageBase item in this.Content)
            {
                if (!item.ValidateSyntax(issues, containingSectionName))
                {
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Each line with parameter definitions is parsed first; then, for each definition type,
        /// its scope and values are merged into one collection by UpdateTypeValueRange.
        /// </summary>
        internal DefinedItemsCollection ImplGatherUserDefinedItems()
        {
            DefinedItemsCollection returnVal = new DefinedItemsCollection();
            foreach (KeywordLineStorage kls in GetLineList().Where(ls=>ls.HasParameterDefinitions))
            {
                kls.ParseDefinitions();
                foreach (string definitionType in kls.DefinitionTypes)
                {
                    returnVal.UpdateTypeValueRange(definitionType, kls.GetDefinitionScopeByType(definitionType), kls.GetDefinedValuesForType(definitionType));
                }
            }
            return returnVal;
        }

        internal DefinitionScopes ImplGetDefinitionScope(string definitionType)
        {
            // Dereferences _syntax without a check, so the section must have syntax. For a type
            // absent from the syntax, GetDefinitionScope falls back to Global.
            return _syntax.GetDefinitionScope(definitionType);
        }

        /// <summary>
        /// Returns an empty set, without the originals, when the input or the generation rules are
        /// null. Null keywords or names are skipped, and associated names that FindKeyword cannot
        /// resolve are ignored. The HashSet removes duplicates across originals and associations.
        /// </summary>
        public System.Collections.Generic.HashSet<KeywordStorage> GetAssociatedKeywords(IEnumerable<KeywordStorage> keywordStorages, bool includeOriginals = true)
        {
            var returnVal = new System.Collections.Generic.HashSet<KeywordStorage>();
            var genRules = GenerationRules;
            if (keywordStorages == null || genRules == null)
            {
                return returnVal;
            }

            if (includeOriginals)
            {
                returnVal.UnionWith(keywordStorages);
            }

            foreach (var keywordName in keywordStorages)
            {
                if (keywordName != null && keywordName.Name != null)
                {
                    foreach (var toAdd in genRules.GetAssociatedKeywordNames(keywordName.Name))
                    {
                        KeywordStorage add = this.FindKeyword(toAdd);
                        if (add != null)
                        {
                            returnVal.Add(add);
                        }
                    }
                }
            }
            return returnVal;
        }

        internal string ImplGetObsoleteKeywordMessage(string keyword)
        {
            // Returns null when there is no syntax or when the name is not one of the syntax's
            // obsolete keywords.
            if (_syntax != null)
            {
                return _syntax.GetObsoleteKeywordMessage(keyword);
            }

            return null;
        }

        /// <summary>
        /// Looks the rules up by section name only while nothing is cached; a null templates object
        /// or a failed lookup leaves the cache empty for the next read.
        /// </summary>
        private GenerationRules GenerationRules
        {
            get
            {
                if (_genRules == null)
                {
                    KeywordTemplateInfo templates = KeywordTemplateInfo.KeywordTemplates;
                    if (templates != null)
                    {
                        this._genRules = templates.FindGenerationRules(this.Name);
                    }
                }
                return _genRules;
            }
        }
    }
}
