using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.IO;

namespace BRANELOR.Cyrarex.Core
{
    #region COMPLEX TYPES 

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.branelor.com/2009/schemas/KeywordTemplateInfo", AnonymousType=true)]
	[System.Xml.Serialization.XmlRoot(Namespace="http://www.branelor.com/2009/schemas/KeywordTemplateInfo", IsNullable=false)]
    [System.Diagnostics.DebuggerDisplay("KeywordTemplateSection: {Name}")]
    public class KeywordTemplateSection {
        
        private string nameField;
        
        private short licenceModuleField;
        
        private string keywordSyntaxField;
        
        private string menuDefinitionsField;
        
        private string mappingsField;

        private ReadOnlyCollection<string> _knownKeywordNames = null;

        private KeywordFileSectionSyntax _keywordSyntax = null;

        private GuiFileSectionDefinition _menuDefinitions = null;

        private GenerationRules _generationRules = null;

        /// <remarks/>

		[System.Xml.Serialization.XmlAttribute]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <remarks/>

		[System.Xml.Serialization.XmlAttribute]
        public short LicenceModule {
            get {
                return this.licenceModuleField;
            }
            set {
                this.licenceModuleField = value;
            }
        }
        
        /// <remarks/>

		[System.Xml.Serialization.XmlAttribute]
        public string KeywordSyntax {
            get {
                return this.keywordSyntaxField;
            }
            set {
                this.keywordSyntaxField = value;
            }
        }
        
        /// <remarks/>

		[System.Xml.Serialization.XmlAttribute]
        public string MenuDefinitions {
            get {
                return this.menuDefinitionsField;
            }
            set {
                this.menuDefinitionsField = value;
            }
        }
        
        /// <remarks/>

		[System.Xml.Serialization.XmlAttribute]
        public string Mappings {
            get {
                return this.mappingsField;
            }
            set {
                this.mappingsField = value;
            }
        }

        /// <remarks/>

		[System.Xml.Serialization.XmlIgnore]
        public KeywordFileSectionSyntax KeywordSyntaxRules {
            get {
                return this._keywordSyntax;
            }
            private set {
                this._keywordSyntax = value;
            }
        }

        /// <remarks/>

		[System.Xml.Serialization.XmlIgnore]
        public GuiFileSectionDefinition MenuDefinitionRules {
            get {
                return this._menuDefinitions;
            }
            private set {
                this._menuDefinitions = value;
            }
        }

        /// <remarks/>

		[System.Xml.Serialization.XmlIgnore]
        public GenerationRules GenerationRules {
            get { return this._generationRules; }
            private set { this._generationRules = value; }
        }

        /// <remarks/>
		[XmlIgnore]
        public ReadOnlyCollection<string> KnownKeywordNames
        {
            get
            {
                if (this._keywordSyntax != null && this._knownKeywordNames == null)
                {
                    this._knownKeywordNames = new ReadOnlyCollection<string>(this._keywordSyntax.KeywordsProper.Select(e=>e.Name).ToList());
                }

                return this._knownKeywordNames;
            }
        }

        internal bool LoadRules()
        {
            bool valid = true;

            try
            {
                if (KeywordSyntax != null)
                {
                    this._keywordSyntax = KeywordFileSectionSyntax.GetKeywordSectionSyntaxRules(KeywordSyntax);
                    if (this._keywordSyntax != null)
                    {
                        this._keywordSyntax.LicenceModule = this.LicenceModule;
                    }
                    else
                    {
                        KeywordTemplateInfo.AppendToValidationReport("Error: Failed to retrieve KeywordSyntax from \"{0}\"", this.KeywordSyntax);
                        valid = false;
                    }
                }
            }
            catch (Exception e)
            {
                KeywordTemplateInfo.AppendToValidationReport("Error: Failed to retrieve KeywordSyntax from \"{0}\" - {1}", this.KeywordSyntax, e.Message);
                valid = false;
            }

            try
            {
                if (MenuDefinitions != null)
                {
                    this._menuDefinitions = GuiFileSectionDefinition.ReadMenuDefinitions(MenuDefinitions, Name);
                    if (this._menuDefinitions != null)
                    {
                        this._menuDefinitions.LicenceModule = this.LicenceModule;
                    }
                    else
                    {
                        KeywordTemplateInfo.AppendToValidationReport("Error: Failed to retrieve menu definitions from \"{0}\"", this.MenuDefinitions);
                        valid = false;
                    }
                }
            }
            catch (Exception e)
            {
                KeywordTemplateInfo.AppendToValidationReport("Error: Failed to retrieve menu definitions from \"{0}\" - {1}", this.MenuDefinitions, e.Message);
                valid = false;
            }

            try
            {
                if (Mappings != null && this._keywordSyntax != null && this._menuDefinitions != null)
                {
                    this._generationRules = GenerationRules.GetGenerationRules(Mappings, _menuDefinitions, _keywordSyntax, Name);
                    if (this._generationRules != null)
                    {
                        _generationRules.LicenceModule = this.LicenceModule;
                    }
                    else
                    {
                        KeywordTemplateInfo.AppendToValidationReport("Error: Failed to retrieve generation rules from \"{0}\"", Mappings);
                        valid = false;
                    }
                }
            }
            catch (Exception e)
            {
                KeywordTemplateInfo.AppendToValidationReport("Error: Failed to retrieve generation rules from \"{0}\" - {1}", Mappings, e.Message);
                valid = false;
            }

            return valid;
        }
    }

    #endregion

    #region ROOT ELEMENT

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.branelor.com/2009/schemas/KeywordTemplateInfo", AnonymousType=true)]
	[System.Xml.Serialization.XmlRoot(Namespace="http://www.branelor.com/2009/schemas/KeywordTemplateInfo", IsNullable=false)]
	public class KeywordTemplateInfo {
        
        private KeywordTemplateSection[] keywordTemplateSectionsField;

        private ExclusiveSection[][] keywordTemplateExclusivityField;

        private KeywordTemplateDirective[] keywordTemplateDirectivesField;

        private const string TEMPLATES_XML = "BRANELOR.Cyrarex.Core.Templates.KeywordTemplateInfo.xml";
        private const string TEMPLATES_SCHEMA = "BRANELOR.Cyrarex.Core.Schemas.KeywordTemplateInfoSchema.xsd";
        private const string CONSTRAINTS_XML = "BRANELOR.Cyrarex.Core.Constraint.ConstraintList.xml";
        private const string CONSTRAINTS_SCHEMA = "BRANELOR.Cyrarex.Core.Schemas.ConstraintSchema.xsd";

		private static List<string> _validationReport = null;
        private static ReadOnlyCollection<string> _knownSections = null;
        private static ReadOnlyCollection<string> _knownPPSections = null;
        private static ReadOnlyCollection<KeywordTemplateDirective> _knownDirectives = null;
        private static bool _deserializationIssuesDetected = false;
        private static string _validatingXMLFile = null;

        private static KeywordTemplateInfo _templates = null;

        private static ConstraintDefinitions _constraints = null;

        private static Dictionary<string, KeywordTemplateSection> _knownSectionsByName = new Dictionary<string, KeywordTemplateSection>(NameComparer.Section);

        /// <remarks/>
		[System.Xml.Serialization.XmlArrayItemAttribute("KeywordTemplateSection", IsNullable = false)]
		public KeywordTemplateSection[] KeywordTemplateSections
		{
            get
			{
                return this.keywordTemplateSectionsField;
            }
			set
			{
                this.keywordTemplateSectionsField = value;
            }
        }

        /// <remarks/>

		[System.Xml.Serialization.XmlArrayItemAttribute("ExclusiveSection", NestingLevel = 1, IsNullable = false)]
        [System.Xml.Serialization.XmlArrayItemAttribute("KeywordTemplateExclusiveSections", IsNullable = false)]
        public ExclusiveSection[][] KeywordTemplateExclusivity
        {
            get
            {
                return this.keywordTemplateExclusivityField;
            }
            set
            {
                this.keywordTemplateExclusivityField = value;
            }
        }

        /// <remarks/>

		[System.Xml.Serialization.XmlArrayItemAttribute("KeywordTemplateDirective", IsNullable = false)]
        public KeywordTemplateDirective[] KeywordTemplateDirectives
        {
            get
            {
                return this.keywordTemplateDirectivesField;
            }
            set
            {
                this.keywordTemplateDirectivesField = value;
            }
        }

        /// <remarks/>
        public static KeywordTemplateInfo KeywordTemplates
        {
            get
            {
                if (null == _templates)
                {
                    LoadRules();
                }

                return _templates;
            }
        }

        /// <remarks/>
        public static ConstraintDefinitions Constraints
        {
            get
            {
                if (null == _constraints)
                {
                    _constraints = DeserializeFromXmlResource<ConstraintDefinitions>(CONSTRAINTS_XML, CONSTRAINTS_SCHEMA);
                }

                return _constraints;
            }
        }

        /// <remarks/>
        public static ReadOnlyCollection<string> KnownSectionNames
        {
            get
            {
                if (_knownSections == null)
                {
                    LoadRules();
                    if (_knownSections == null)
                    {
                        List<string> _names = _knownSectionsByName.Keys.ToList();
                        _knownSections = new ReadOnlyCollection<string>(_names);
                    }
                }
                return _knownSections;
            }
        }

        /// <remarks/>
        public static ReadOnlyCollection<KeywordTemplateDirective> KnownDirectives
        {
            get
            {
                if (_knownDirectives == null)
                {
                    LoadRules();
                }
                return _knownDirectives;
            }
        }

        /// <remarks/>
        public static ReadOnlyCollection<string> PostProcessingSections
        {
            get
            {
                if (_knownPPSections == null)
                {
                    LoadRules();
                    if (_knownPPSections == null)
                    {
                        var _names = _knownSectionsByName
                            .Where(e => e.Value.KeywordSyntaxRules.PostProcessing)
                            .Select(e => e.Key);

                        _knownPPSections = new ReadOnlyCollection<string>(_names.ToList());
                    }
                }
                return _knownPPSections;
            }
        }

		private static void OnRulesValidationEventHandler(object sender, ValidationEventArgs args)
		{
            _deserializationIssuesDetected = true;

			AppendToValidationReport(
                "------- {0} - File: \"{1}\" @ Line: {2}, Position: {3}\r\n       Message: {4}",
				args.Severity == XmlSeverityType.Warning ? "WARNING" : "Error",
                _validatingXMLFile,
                args.Exception.LineNumber, args.Exception.LinePosition,
				args.Message);
		}

        /// <summary>
        /// Load Keyword Terms from an XML file
        /// </summary>
        /// <remarks>Once loaded, only use "KeywordTemplates" to access the Generated Objects</remarks>
        public static bool LoadRules()
        {
            bool standardsLoaded = (null != Constraints);

			if (null == _templates)
            {
                _templates = DeserializeFromXmlResource<KeywordTemplateInfo>(TEMPLATES_XML, TEMPLATES_SCHEMA);
                standardsLoaded &= null != _templates;
                if (_templates != null)
                {
                    _knownDirectives = new ReadOnlyCollection<KeywordTemplateDirective>(_templates.KeywordTemplateDirectives.ToList());
                    foreach (KeywordTemplateSection kwt in _templates.KeywordTemplateSections)
					{
                        if (kwt.LoadRules())
                        {
                            _knownSectionsByName[kwt.Name] = kwt;
                        }
                        else
                        {
                            standardsLoaded = false;
                        }
					}
                }
            }

            return standardsLoaded;
        }


        /// <summary>
        /// Deserializes (from the embedded XML resources) and validates the templates and constraints.
        /// All validation violation messages are added to the supplied list; returns false if any violation was found.
        /// </summary>
        public static bool ValidateRules(List<string> messages)
        {
            if (messages == null)
            {
                throw new ArgumentNullException("messages");
            }

            _validationReport = new List<string>();
			bool valid = true;

            ConstraintDefinitions __constraints = DeserializeFromXmlResource<ConstraintDefinitions>(CONSTRAINTS_XML, CONSTRAINTS_SCHEMA);
            if (_validationReport.Count > 0)
            {
                valid = false;
                messages.Add("");
                messages.Add("=========================================");
                messages.Add("===================================== START =~= Constraints.xml");
                messages.Add("=========================================");
                messages.Add("");
                messages.AddRange(KeywordTemplateInfo._validationReport);
                _validationReport.Clear();
            }

			bool templatesValid = true;
            KeywordTemplateInfo __templates = DeserializeFromXmlResource<KeywordTemplateInfo>(TEMPLATES_XML, TEMPLATES_SCHEMA);
            if (_validationReport.Count > 0)
            {
                templatesValid = false;
                messages.Add("");
                messages.Add("=========================================");
                messages.Add("===================================== START =~= KeywordTemplateInfo.xml");
                messages.Add("=========================================");
                messages.Add("");
                messages.AddRange(KeywordTemplateInfo._validationReport);
                _validationReport.Clear();
            }

            if (__templates != null)
            {
                messages.Add("");
                messages.Add("=========================================");
                messages.Add("===================================== START =~= KeywordTemplateInfo.xml");
                messages.Add("=========================================");
                messages.Add("");

                bool _valid;
                List<string> names = new List<string>();
                foreach (KeywordTemplateSection _templateSection in __templates.KeywordTemplateSections)
                {
                    if (names.Contains(_templateSection.Name))
                    {
                        messages.Add(string.Format("Error: Duplicate section named {0} found", _templateSection.Name));
                        messages.Add(string.Empty);
                        continue;
                    }
                    names.Add(_templateSection.Name);
                    if (!_templateSection.LoadRules())
                    {
                        templatesValid = false;
                        messages.Add(string.Format("Error: Invalid template for section named {0} found", _templateSection.Name));
                        messages.Add(string.Empty);
                        messages.AddRange(KeywordTemplateInfo._validationReport);
                        KeywordTemplateInfo._validationReport.Clear();
						continue;
                    }

                    _valid = false;
                    List<string> grammarRuleMessages = new List<string>();

					/* Check Grammar */
                    _templateSection.KeywordSyntaxRules.Validate(grammarRuleMessages);
                    if (grammarRuleMessages.Count > 0)
                    {
						templatesValid = false;
                        grammarRuleMessages.Sort();
                        ReportSectionName(_templateSection.Name, ref _valid);
                        AppendToValidationReport("");
                        AppendToValidationReport("Errors in Keyword Syntax (Keyword File Syntax) segment:");
                        AppendToValidationReport("");
                        grammarRuleMessages.ForEach(e => AppendToValidationReport(e));
                        grammarRuleMessages.Clear();
                    }

                    /* Check Menu Definitions */
                    _templateSection.MenuDefinitionRules.Validate(grammarRuleMessages);
                    if (grammarRuleMessages.Count > 0)
                    {
						templatesValid = false;
                        grammarRuleMessages.Sort();
                        ReportSectionName(_templateSection.Name, ref _valid);
                        AppendToValidationReport("");
                        AppendToValidationReport("Errors in Menu Definitions (Gui File Definitions) segment:");
                        AppendToValidationReport("");
                        grammarRuleMessages.ForEach(e => KeywordTemplateInfo.AppendToValidationReport(e));
                        grammarRuleMessages.Clear();
                    }

                    /* Check Generation Rules */
                    _templateSection.GenerationRules.Validate(grammarRuleMessages);
                    if (grammarRuleMessages.Count > 0)
                    {
						templatesValid = false;
                        grammarRuleMessages.Sort();
                        ReportSectionName(_templateSection.Name, ref _valid);
                        AppendToValidationReport("");
                        AppendToValidationReport("Errors in GenerationRules (Mappings) segment:");
                        AppendToValidationReport("");
                        grammarRuleMessages.ForEach(e => AppendToValidationReport(e));
                        grammarRuleMessages.Clear();
                    }

					if (KeywordTemplateInfo._validationReport.Count > 0)
                    {
                        messages.AddRange(KeywordTemplateInfo._validationReport);
                        KeywordTemplateInfo._validationReport.Clear();
                    }
                }
				if (templatesValid)
				{
					messages.Add("<<<<DONE - No Rule Violations>>>>");
				}
            }

            if (__constraints != null)
            {
                messages.Add("");
                messages.Add("=========================================");
                messages.Add("============ BEGIN CONSTRAINT DEFINITION CHECKS");
                messages.Add("=========================================");
                messages.Add("");

                if (__templates == null)
                {
                    valid = false;
                    messages.Add("Violation: Could not validate all constraints because of previous error in template definitions.");
                }
                else
                {
                    List<string> keywordTypes = new List<string>();
					foreach (KeywordFileSectionSyntax _esection in __templates.KeywordTemplateSections.Select(e => e.KeywordSyntaxRules).Where(e => e != null))
					{
						foreach (KeywordSyntax _keyword in _esection.KeywordSyntax)
						{
							foreach (KeywordLineSyntax _kwLine in _keyword.AllLinesSyntax.Where(e => e.KeywordValueDefinition != null))
							{
								foreach (KeywordValueDefinition _kwVal in _kwLine.KeywordValueDefinition)
								{
									if (!keywordTypes.Contains(_kwVal.Type))
									{
										keywordTypes.Add(_kwVal.Type);
									}
								}
							}
						}
					}

                    foreach (ConstraintList _cl in __constraints.ConstraintList)
                    {
                        foreach (Constraint _constraint in _cl.Constraint)
                        {
                            foreach (Test _test in _constraint.Test.Where(e => e.Type == TestType.Defined))
                            {
                                if (!keywordTypes.Contains(_test.Value))
                                {
									AppendToValidationReport(
										"Violation: No Keyword Terms of type=\"{0}\" found in Keyword Syntax for Constraint \"{1}\"",
										_test.Value,
										_cl.Name);
                                }
                            }
                        }
                    }

                    HashSet<string> definedConstraints = new HashSet<string>(
                                __templates.KeywordTemplateSections.Where(k => k.KeywordSyntaxRules != null)
                                .Select(k => k.KeywordSyntaxRules)
                                .Aggregate(new HashSet<string>(), (e, k) =>
                                    {
                                        e.UnionWith(k.KeywordSyntax.Aggregate(new HashSet<string>(), (l, p) =>
                                            {
                                                l.UnionWith(p.AllLinesSyntax.Aggregate(new HashSet<string>(),
                                                    (m, q) =>
                                                    {
                                                        m.UnionWith(q.KeywordEntrySyntax.Where(f => f.HasConstraint).Select(f => f.ConstraintName));
                                                        return m;
                                                    }));
                                                return l;
                                            }));
                                        return e;
                                    }));
                    definedConstraints.Add("DATE");

                    foreach (string _unusedConstraint in __constraints.ConstraintList.Select(e => e.Name).Except(definedConstraints))
                    {
                        AppendToValidationReport("Warning: Constraint \"{0}\" is not used anywhere in Templates", _unusedConstraint);
                    }

 					if (KeywordTemplateInfo._validationReport.Count > 0)
					{
						valid = false;
                        messages.AddRange(KeywordTemplateInfo._validationReport);
						KeywordTemplateInfo._validationReport.Clear();
					}
                }
				if (valid)
				{
					messages.Add("<<<<DONE - No Rule Violations>>>>");
				}
            }

            return templatesValid && valid;
        }

        public KeywordFileSectionSyntax FindKeywordFileSectionSyntax(string sectionName)
        {
            if (!IsKnownSection(sectionName)) { return null; }
            return _knownSectionsByName[sectionName].KeywordSyntaxRules;
        }

        public GuiFileSectionDefinition FindSectionMenuDefs(string sectionName)
        {
            if (!IsKnownSection(sectionName)) { return null; }
            return _knownSectionsByName[sectionName].MenuDefinitionRules;
        }

        public GenerationRules FindGenerationRules(string sectionName)
        {
            if (!IsKnownSection(sectionName)) { return null; }
            return _knownSectionsByName[sectionName].GenerationRules;
        }

        public static ReadOnlyCollection<string> GetKnownKeywordsForSection(string sectionName)
        {
            if (!IsKnownSection(sectionName)) { return null; }
            return _knownSectionsByName[sectionName].KnownKeywordNames;
        }

		internal static void AppendToValidationReport(string message, params object[] parameters)
		{
			ReportMessage(message, parameters);
		}

        internal static T DeserializeFromXmlResource<T>(string xmlName, string schemaName) where T : class
        {
            T _deserializedXml = null;

			_deserializationIssuesDetected = false;
			_validatingXMLFile = GetFileNameFromResourseName(xmlName);
            
            Assembly assembly = Assembly.GetExecutingAssembly();
            Stream xmlStream = null;
            Stream schemaStream = null;
            XmlReader xmlReader = null;
            XmlReader schemaReader = null;
            XmlReaderSettings settings = null;

            try
            {
                xmlStream = assembly.GetManifestResourceStream(xmlName);
                if (schemaName != null)
                {
                    schemaStream = assembly.GetManifestResourceStream(schemaName);
                    if (schemaStream != null)
                    {
						schemaReader = XmlReader.Create(schemaStream);
						settings = new XmlReaderSettings();
						settings.ValidationType = ValidationType.Schema;
						settings.ValidationFlags = XmlSchemaValidationFlags.ReportValidationWarnings;
						settings.Schemas.Add(null, schemaReader);
						settings.ValidationEventHandler += OnRulesValidationEventHandler;
						xmlReader = XmlReader.Create(xmlStream, settings);
                    }
                }
                else
                {
                    xmlReader = XmlReader.Create(xmlStream);
                }
                if (xmlReader != null)
                {
					XmlSerializer _serializer = new XmlSerializer(typeof(T));
					_deserializedXml = _serializer.Deserialize(xmlReader) as T;
					if (_deserializationIssuesDetected)
					{
						_deserializedXml = null;
					}
                }
            }
            catch (Exception ex)
            {
                ReportException(string.Format("\r\n******* FATAL: Failed to load \"{0}\"", xmlName), ex);
            }
            finally
            {
				if (xmlReader != null) { xmlReader.Close(); }
				if (schemaReader != null) { schemaReader.Close(); }
                if (xmlStream != null)
                {
                    xmlStream.Close();
                    xmlStream.Dispose();
                }
                if (schemaStream != null)
                {
                    schemaStream.Close();
                    schemaStream.Dispose();
                }
                if (settings != null)
                {
					settings.ValidationEventHandler -= OnRulesValidationEventHandler;
                }
            }

            return _deserializedXml;
        }

        internal static bool CheckKeywordFileByTemplate(KeywordFileStorage KeywordFile, List<Issue> Issues)
        {
            bool valid = true;
            foreach (ExclusiveSection[] _exclusion in KeywordTemplates.KeywordTemplateExclusivity)
            {
                List<KeywordFileSectionStorage> foundSections = new List<KeywordFileSectionStorage>();
                bool allFound = true;
                for (int i = 0; i < _exclusion.Length; i++)
                {
                    ExclusiveSection _section = _exclusion[i];
                    KeywordFileSectionStorage _foundSection = KeywordFile.FindFirstFileSectionStorage(_section.Name);
                    allFound &= (_foundSection != null);
                    foundSections.Add(_foundSection);
                }
                if (allFound)
                {
                    StringBuilder _sb = new StringBuilder();
                    int _atLine = -1;
                    _sb.Append("Encountered mutually exclusive sections ");
                    for (int i = 0; i < foundSections.Count; i++)
                    {
                        KeywordFileSectionStorage _fsection = foundSections[i];
                        if (i < foundSections.Count() - 1)
                        {
                            _sb.Append("/");
                        }
                        else
                        {
                            _sb.Append(" in the same keyword file: "); // Ending
                        }
                        _sb.Append('$');
                        _sb.Append(_fsection.Name);
                        if (_atLine == -1)
                        {
                            _atLine = KeywordFile.FindLineForStorage(_fsection);
                        }
                    }
                    _sb.Append("; only one instance per keyword file is allowed.");
                    Issues.Add(new Issue(_sb.ToString(), IssueLevels.Error, _atLine));
                    valid = false;
                }
            }

            return valid;
        }

        internal static bool IsKnownSection(string sectionName)
        {
            return _knownSectionsByName.ContainsKey(sectionName);
        }

        private static string GetFileNameFromResourseName(string uri)
        {
            string _ext = Path.GetFileNameWithoutExtension(uri);
			return uri.Substring(_ext.LastIndexOf('.') + 1);
        }

        private static void ReportSectionName(string sectionName, ref bool sectionReported)
        {
            if (!sectionReported)
            {
                AppendToValidationReport("");
                AppendToValidationReport("Section: ${0}", sectionName);
                sectionReported = true;
            }
        }

		internal static void ReportMessage(string message, params object[] parameters)
		{
			if (_validationReport != null)
			{
				_validationReport.Add(string.Format(message, parameters));
			}
		}

		internal static void ReportException(string message, Exception e)
		{
			if (_validationReport != null)
			{
				_validationReport.Add(string.Format("\r\n{0}", message));
				while (e != null)
				{
					_validationReport.Add("  **** EXCEPTION *****");
					_validationReport.Add(string.Format("    Type: {0} - Message: {1}", e.GetType().Name, e.Message));
					_validationReport.Add(string.Format("    Stack Trace: {0}", e.StackTrace));
					e = e.InnerException;
				}
				_validationReport.Add("  **** EXCEPTION *****");
			}
		}
    }

    #endregion

}
