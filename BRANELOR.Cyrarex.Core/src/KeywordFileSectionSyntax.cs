using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using BRANELOR.Cyrarex.Units;


namespace BRANELOR.Cyrarex.Core
{
    [GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.branelor.com/2009/schemas/KeywordSyntax")]
    [XmlRootAttribute(Namespace = "http://www.branelor.com/2009/schemas/KeywordSyntax", IsNullable = false)]
    public class KeywordFileSectionSyntax
    {
        Dictionary<string, DefinitionScopes> _definitionScopes = new Dictionary<string, DefinitionScopes>();
        Dictionary<string, KeywordSyntax> _keywordsProperByName = new Dictionary<string, KeywordSyntax>(NameComparer.Keyword);
        Dictionary<string, KeywordSyntax> _keywordsObsoleteByName = new Dictionary<string, KeywordSyntax>(NameComparer.Keyword);
        ReadOnlyCollection<KeywordSyntax> _keywordsProper;
        ReadOnlyCollection<KeywordSyntax> _keywordsObsolete;
        string _helpFilePath = string.Empty;
        bool _containsDependencyInfo;

        private KeywordSyntax[] keywordSyntaxField;
        private string sectionField;
        private string restartsFromField;
        private string restartKeywordField;
        private bool postProcessingField;

        public KeywordFileSectionSyntax()
        {
            this.postProcessingField = false;
        }

        /// <summary>
        /// Unique identifier for licence management module to which this keyword
        /// belongs.
        /// </summary>
        public int LicenceModule { get; set; }

        [XmlIgnore]
        public ReadOnlyCollection<KeywordSyntax> KeywordsProper
        {
            get
            {
                if ( _keywordsProper == null )
                {
                    _keywordsProper = new ReadOnlyCollection<KeywordSyntax>(_keywordsProperByName.Values.ToList());
                }
                return _keywordsProper;
            }
        }

        [XmlIgnore]
        public ReadOnlyCollection<KeywordSyntax> KeywordsObsolete
        {
            get
            {
                if ( _keywordsObsolete == null )
                {
                    _keywordsObsolete = new ReadOnlyCollection<KeywordSyntax>(_keywordsObsoleteByName.Values.ToList());
                    
                }
                return _keywordsObsolete;
            }
        }

        /// <summary>
        /// Serialises this item or list to a stream.
        /// </summary>
        /// <param name="XMLStorageStream">Stream to write to.</param>
        public void Serialize(StreamWriter XMLStorageStream)
		{
			if (null != XMLStorageStream)
			{
				XmlSerializer Xml = new XmlSerializer(typeof(KeywordFileSectionSyntax));
				Xml.Serialize(XMLStorageStream, this);
			}
		}

        /// <summary>
        /// Parses the Section Syntax XML File.
        /// </summary>
        /// <param name="RulesLocation">Path to XML syntax file.</param>
        /// <returns></returns>
        public static KeywordFileSectionSyntax GetKeywordSectionSyntaxRules(string RulesLocation)
        {
            KeywordFileSectionSyntax rules = KeywordTemplateInfo.DeserializeFromXmlResource<KeywordFileSectionSyntax>
                (RulesLocation, "BRANELOR.Cyrarex.Core.Serialised.keywordSectionSyntax.xsd" );

            if (rules != null)
            {
                // load dictionaries
                foreach (KeywordSyntax keyword in rules.KeywordSyntax)
                {
                    if (keyword.Obsolete)
                    {
                        rules._keywordsObsoleteByName[keyword.Name] = keyword;
                    }
                    else
                    {
                        rules._keywordsProperByName[keyword.Name] = keyword;
                    }
                }

                rules.DetermineDefinitionScopes();
                rules.DetermineNumericTags(); // Needed for later changing real values to integers
                rules.EstablishParentRelationships();
                rules.EstablishGraphableSyntax();
                rules.AssignHelpContextBookmarks();
                rules.LoadEntryConstraints();
                rules.LoadEntryUnits(); 
                rules.LoadDependencyInfo();
            }

            return rules;
        }

        internal bool Validate(List<string> messages)
        {
            bool pass = true;
            List<string> identifiers = new List<string>();
            foreach (KeywordSyntax keyword in this.KeywordSyntax)
            {
                if (identifiers.Contains(keyword.Name))
                {
                    messages.Add(String.Format("KeywordPatterns.xml contains two keywords identitifed by <{0}>", keyword.Name));
                    pass = false;
                    continue;
                }
                identifiers.Add(keyword.Name); // assume identifier is unique across all keyword lines

                HashSet<string> keyEntries = new HashSet<string>();
                pass &= keyword.Validate(keyword.Name, keyEntries, messages);

            }
            return pass;
        }

        private void DetermineDefinitionScopes()
        {
            foreach ( KeywordSyntax keyword in this.KeywordSyntax )
            {
                foreach (KeywordLineSyntax thisLine in keyword.AllLinesSyntax)
                {
                    if (thisLine.KeywordValueDefinition != null)
                    {
                        foreach (KeywordValueDefinition definitionType in thisLine.KeywordValueDefinition)
                        {
                            _definitionScopes[definitionType.Type] = definitionType.Scope;
                        }
                    }
                }
            }
        }

        private void DetermineNumericTags()
        {
            this.KeywordSyntax.AsParallel().ForAll(e => e.DetermineNumericTags());
        }

        /// <summary>
        /// Finds the KeywordSyntax matching the keyword.
        /// </summary>
        /// <param name="keyword"></param>
        /// <returns></returns>
        public KeywordSyntax FindKeywordSyntax(string keyword)
        {
            if (_keywordsProperByName.ContainsKey(keyword))
            {
                return _keywordsProperByName[keyword];
            }

            return null;
        }

        internal KeywordFileSectionStorage MatchAgainstRule(List<Tuple<string, bool>> content, bool[] badLines, ref int offset, UnitSystem unitSystem)
        {
            KeywordFileSectionStorage fileSectionStorage = new KeywordFileSectionStorage(Section);
            while (offset < content.Count)
            {
                if (content[offset].Item1.StartsWith(KeywordTokens.KeywordStart))
                {
                    fileSectionStorage.Content.Add(ParseKeyword(content, badLines, ref offset, unitSystem));
                    continue;
                }

                if (content[offset].Item1.StartsWith(KeywordTokens.SectionStart))
                {
                    break;
                }

                fileSectionStorage.Content.Add(KeywordLineSyntax.HandleOtherLines(content[offset++], false, false, unitSystem));
            }
            return fileSectionStorage;
        }

        private KeywordStorage ParseKeyword(List<Tuple<string, bool>> content, bool[] badLines, ref int offset, UnitSystem unitSystem)
        {
            string lineCont = content[offset].Item1;
            KeywordSyntax keywordInfo = FindKeywordSyntax(lineCont);
            KeywordLineStorage firstLine = KeywordLineSyntax.HandleOtherLines(content[offset], keywordInfo != null, false, unitSystem);
            offset++;
            KeywordStorage keywordStorage;
            if ((offset < content.Count) && keywordInfo != null)
            {
                keywordStorage = keywordInfo.MatchAgainstRule(content, badLines, ref offset, unitSystem);
            }
            else
            {
                keywordStorage = new KeywordStorage(keywordInfo, unitSystem);
                List<KeywordLineStorage> nonLineNoLines = new List<KeywordLineStorage>();
                while (offset < content.Count)
                {
                    char firstChar = content[offset].Item1.ElementAtOrDefault(0);
                    if (firstChar == '$' || firstChar == '*')
                    {
                        break;
                    }
                    KeywordLineStorage line = KeywordLineSyntax.HandleOtherLines(content[offset], false, false, unitSystem);
                    if (line.Type == SyntaxLineType.Unmatched)
                    {
                        if (nonLineNoLines.Count > 0)
                        {
                            keywordStorage.Content.AddRange(nonLineNoLines);
                            nonLineNoLines.Clear();
                        }
                        keywordStorage.Content.Add(line);
                    }
                    else
                    {
                        nonLineNoLines.Add(line);
                    }
                    offset++;
                }
                offset -= nonLineNoLines.Count;
            }

            keywordStorage.FirstLine = firstLine;
            if (keywordStorage.Name == null)
            {
                keywordStorage.Name = lineCont;
            }
            return keywordStorage;
        }

        /// <summary>
        /// This function manually establishes the parent relationships for the
        /// keyword line syntax units. This is necessary because the standard
        /// serialisation mechanism will only establish the child relationships.
        /// This function should therefore be called after the serialisation
        /// process has completed.
        /// </summary>
        public void EstablishParentRelationships()
        {
            this.KeywordSyntax.AsParallel().ForAll(k => k.EstablishSectionParentRelationships(this));
        }

        public void EstablishGraphableSyntax()
        {
            foreach (KeywordSyntax keyword in this.KeywordSyntax)
            {
                keyword.EstablishGraphableSyntax();
            }
        }

        
        internal void AssignHelpContextBookmarks()
        {
            this.KeywordSyntax.AsParallel().ForAll(e => e.AssignHelpContextBookmarks());
        }


        void LoadEntryConstraints()
        {
            foreach (KeywordSyntax keyword in this.KeywordSyntax)
            {
                foreach (KeywordLineSyntax keyLine in keyword.AllLinesSyntax)
                {
                    foreach (var entry in keyLine.KeywordEntrySyntax)
                    {
                        entry.LoadConstraint();
                    }
                }
            }
        }

        void LoadEntryUnits()
        {
            foreach (KeywordSyntax keyword in this.KeywordSyntax)
            {
                foreach (KeywordLineSyntax keyLine in keyword.AllLinesSyntax)
                {
                    foreach (var entry in keyLine.KeywordEntrySyntax)
                    {
                        entry.LoadUnits();
                    }
                }
            }
        }

        void LoadDependencyInfo()
        {
            foreach (KeywordSyntax keyword in this.KeywordSyntax)
            {
                keyword.LoadDependencyInfo();
                _containsDependencyInfo |= keyword.DependencyDescriptors.Length > 0;
            }
        }

        internal DefinitionScopes GetDefinitionScope(string definitionType)
        {
            if (_definitionScopes.ContainsKey(definitionType))
            {
                return _definitionScopes[definitionType];
            }

            return DefinitionScopes.Global;
        }

        internal string GetObsoleteKeywordMessage(string keyword)
        {
            if (_keywordsObsoleteByName.ContainsKey(keyword))
            {
                return _keywordsObsoleteByName[keyword].ObsoleteMessage;
            }

            return null;
        }

        /// <summary>
        /// This method creates the path to the help file that offers guidance for this
        /// section of keyword lines (eg. tubular joints help section).
        /// </summary>
        /// <returns></returns>
        public string GetHelpFilePath()
        {
            if (string.IsNullOrWhiteSpace(_helpFilePath))
            {
                _helpFilePath = string.Format("FexFlBehavioural.chm::{0}.htm", Regex.Replace(this.Section, " ", string.Empty, RegexOptions.IgnoreCase)).ToLower();
            }

            return _helpFilePath;
        }

        [XmlElementAttribute("KeywordSyntax")]
        public KeywordSyntax[] KeywordSyntax
        {
            get
            {
                return this.keywordSyntaxField;
            }
            set
            {
                this.keywordSyntaxField = value;
            }
        }

        [XmlAttributeAttribute()]
        public string Section
        {
            get
            {
                return this.sectionField;
            }
            set
            {
                this.sectionField = value;
            }
        }

        [XmlAttributeAttribute()]
        public string RestartsFrom
        {
            get
            {
                return this.restartsFromField;
            }
            set
            {
                this.restartsFromField = value;
            }
        }

        [XmlAttributeAttribute()]
        public string RestartKeyword
        {
            get
            {
                return this.restartKeywordField;
            }
            set
            {
                this.restartKeywordField = value;
            }
        }

        [XmlAttributeAttribute()]
        [DefaultValueAttribute(false)]
        public bool PostProcessing
        {
            get
            {
                return this.postProcessingField;
            }
            set
            {
                this.postProcessingField = value;
            }
        }
    }
}
