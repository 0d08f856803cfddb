namespace BRANELOR.Cyrarex.Units
{
    using BRANELOR.Cyrarex.Units.Properties;
    using BRANELOR.Cyrarex.Util;
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;


    [GeneratedCode("xsd", "2.0.50727.3038")]
    [SerializableAttribute()]
    [DebuggerDisplayAttribute("Dimension {Description}")]
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.branelor.com/2009/schemas/Units")]
    [XmlRootAttribute(Namespace = "http://www.branelor.com/2009/schemas/Units", IsNullable = false)]
    public class Dimension
    {

        private DualSystem _asDualSystem;
        private SingleSystem _asSingleSystem;
        private object itemField;

        private DimensionType typeField;

        private string descriptionField;

        public Dimension()
        {
        }

        public bool IsDualSystem
        {
            get
            {
                return _asDualSystem != null;
            }
        }

        public bool IsSingleSystem
        {
            get
            {
                return _asSingleSystem != null;
            }
        }

        public Metric BaseMetric
        {
            get
            {
                if (_asDualSystem == null)
                    return null;
                else
                    return _asDualSystem.Metric;
            }
        }

        public Imperial BaseImperial
        {
            get
            {
                if (_asDualSystem == null)
                    return null;
                else
                    return _asDualSystem.Imperial;
            }
        }

        public Common BaseCommon
        {
            get
            {
                if (_asSingleSystem == null)
                    return null;
                else
                    return _asSingleSystem.Common;
            }
        }

        public double MetricToImperial
        {
            get
            {
                if (_asDualSystem == null)
                    return 1.0;
                else
                    return _asDualSystem.MetricToImperial;
            }
        }

        public MetricScaled[] MetricScaled
        {
            get
            {
                if (_asDualSystem == null)
                    return null;
                else
                    return _asDualSystem.MetricScaled;
            }
        }

        public ImperialScaled[] ImperialScaled
        {
            get
            {
                if (_asDualSystem == null)
                    return null;
                else
                    return _asDualSystem.ImperialScaled;
            }
        }

        public CommonScaled[] CommonScaled
        {
            get
            {
                if (_asSingleSystem == null)
                    return null;
                else
                    return _asSingleSystem.CommonScaled;
            }
        }

        internal void Initialize()
        {
            _asDualSystem = Item as DualSystem;
            _asSingleSystem = Item as SingleSystem;

            if (BaseMetric != null)
                BaseMetric.Initialize();
            if (BaseImperial != null)
                BaseImperial.Initialize();
            if (BaseCommon != null)
                BaseCommon.Initialize();

            if (MetricScaled != null)
            {
                MetricScaled.AsParallel<MetricScaled>().ForAll(c =>
                    {
                        c.Initialize();
                    }
                );
            }

            if (ImperialScaled != null)
            {
                ImperialScaled.AsParallel<ImperialScaled>().ForAll(c =>
                    {
                        c.Initialize();
                    }
                );
            }

            if (CommonScaled != null)
            {
                CommonScaled.AsParallel<CommonScaled>().ForAll(c =>
                    {
                        c.Initialize();
                    }
                );
            }
        }

        public UnitBase GetUnitByName(string name)
        {
            if (IsDualSystem)
            {
                if (BaseMetric != null)
                {
                    if (string.Equals(BaseMetric.Name, name, StringComparison.OrdinalIgnoreCase))
                        return BaseMetric;
                }

                if (BaseImperial != null)
                {
                    if (string.Equals(BaseImperial.Name, name, StringComparison.OrdinalIgnoreCase))
                        return BaseImperial;
                }

                if (MetricScaled != null)
                {
                    foreach (MetricScaled metricScaled in MetricScaled)
                    {
                        if (metricScaled != null && string.Equals(metricScaled.GetName(), name, StringComparison.OrdinalIgnoreCase))
                            return metricScaled;
                    }
                }

                if (ImperialScaled != null)
                {
                    foreach (ImperialScaled imperialScaled in ImperialScaled)
                    {
                        if (imperialScaled != null && string.Equals(imperialScaled.GetName(), name, StringComparison.OrdinalIgnoreCase))
                            return imperialScaled;
                    }
                }
            }
            else if (IsSingleSystem)
            {
                if (BaseCommon != null)
                {
                    if (string.Equals(BaseCommon.Name, name, StringComparison.OrdinalIgnoreCase))
                        return BaseCommon;
                }

                if (CommonScaled != null)
                {
                    foreach (CommonScaled commonScaled in CommonScaled)
                    {
                        if (commonScaled != null && string.Equals(commonScaled.GetName(), name, StringComparison.OrdinalIgnoreCase))
                            return commonScaled;
                    }
                }
            }

            return null;
        }

        public UnitBase GetUnitByCleanSuffix(string cleanedSuffix)
        {
            try
            {
                Tuple<Dimension, UnitBase> dimension = Dimensions.Instance.GetDimensionAndUnitByCleanSuffix(cleanedSuffix);
                if (dimension != null && dimension.Item1 == this)
                    return dimension.Item2;
                return SearchUnitByCleanSuffix(cleanedSuffix);
            }
            catch
            { }
            return null;
        }

        public UnitBase SearchUnitByCleanSuffix(string cleanedSuffix)
        {
            if (IsDualSystem)
            {
                if (BaseMetric != null)
                {
                    if (BaseMetric.MatchesSuffix(cleanedSuffix, true) == true)
                        return BaseMetric;
                }

                if (BaseImperial != null)
                {
                    if (BaseImperial.MatchesSuffix(cleanedSuffix, true) == true)
                        return BaseImperial;
                }

                if (MetricScaled != null)
                {
                    foreach (MetricScaled metricScaled in MetricScaled)
                    {
                        if (metricScaled != null && metricScaled.MatchesSuffix(cleanedSuffix, true) == true)
                            return metricScaled;
                    }
                }

                if (ImperialScaled != null)
                {
                    foreach (ImperialScaled imperialScaled in ImperialScaled)
                    {
                        if (imperialScaled != null && imperialScaled.MatchesSuffix(cleanedSuffix, true) == true)
                            return imperialScaled;
                    }
                }
            }
            else if (IsSingleSystem)
            {
                if (BaseCommon != null)
                {
                    if (BaseCommon.MatchesSuffix(cleanedSuffix, true) == true)
                        return BaseCommon;
                }

                if (CommonScaled != null)
                {
                    foreach (CommonScaled commonScaled in CommonScaled)
                    {
                        if (commonScaled != null && commonScaled.MatchesSuffix(cleanedSuffix, true) == true)
                            return commonScaled;
                    }
                }
            }

            return null;
        }

        public string GetDefaultSuffix(UnitSystem system)
        {
            if (_asDualSystem != null)
            {
                if (system == UnitSystem.Metric)
                {
                    if (BaseMetric == null)
                        return string.Empty;
                    else
                        return BaseMetric.Suffix;
                }
                else if (system == UnitSystem.Imperial)
                {
                    if (BaseImperial == null)
                        return string.Empty;
                    else
                        return BaseImperial.Suffix;
                }
            }
            else if (_asSingleSystem != null)
            {
                if (BaseCommon == null)
                    return string.Empty;
                else
                    return BaseCommon.Suffix;
            }

            return null;
        }

        public bool GetConversionFactorByName(UnitSystem system, string unitName, out double conversionFactor)
        {
            conversionFactor = 1.0;

            UnitBase unitBase = GetUnitByName(unitName);
            if (unitBase == null)
                return false;

            return GetConversionFactor(system, unitBase, out conversionFactor);
        }

        internal bool GetConversionFactorByCleanSuffix(UnitSystem system, string cleanSuffix, out double conversionFactor)
        {
            conversionFactor = 1.0;

            UnitBase unitBase = GetUnitByCleanSuffix(cleanSuffix);
            if (unitBase == null)
                return false;

            return GetConversionFactor(system, unitBase, out conversionFactor);
        }

        public bool GetConversionFactor(UnitSystem system, UnitBase ub, out double conversionFactor)
        {
            conversionFactor = 1.0;

            UnitSystem ubSystem = ub.GetUnitSystem();
            if (ubSystem == system || ubSystem == UnitSystem.None)
            {
                conversionFactor = ub.GetScaleToBase();
                return true;
            }
            else if (ubSystem == UnitSystem.Metric && system == UnitSystem.Imperial)
            {
                conversionFactor = ub.GetScaleToBase() * MetricToImperial;
                return true;
            }
            else if (ubSystem == UnitSystem.Imperial && system == UnitSystem.Metric)
            {
                conversionFactor = ub.GetScaleToBase() / MetricToImperial;
                return true;
            }

            return false;
        }

        internal double GetConversionFactorBetween(UnitBase ub0, UnitBase ub1)
        {
            double conversionFactor = 1.0;

            UnitSystem ub0Sys = ub0.GetUnitSystem();
            UnitSystem ub1Sys = ub1.GetUnitSystem();
            if (ub0Sys == ub1Sys)
            {
                conversionFactor = ub0.GetScaleToBase() / ub1.GetScaleToBase();
            }
            else if (ub0Sys == UnitSystem.Metric && ub1Sys == UnitSystem.Imperial)
            {
                conversionFactor = (ub0.GetScaleToBase() * MetricToImperial) / ub1.GetScaleToBase();
            }
            else if (ub0Sys == UnitSystem.Imperial && ub1Sys == UnitSystem.Metric)
            {
                conversionFactor = ub0.GetScaleToBase() / (ub1.GetScaleToBase() * MetricToImperial);
            }

            return conversionFactor;
        }

        [XmlElement("SingleSystem", typeof(SingleSystem))]
        [XmlElement("DualSystem", typeof(DualSystem))]
        public object Item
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

        [XmlAttribute]
        public DimensionType Type
        {
            get
            {
                return this.typeField;
            }
            set
            {
                this.typeField = value;
            }
        }

        [XmlAttribute]
        public string Description
        {
            get
            {
                return this.descriptionField;
            }
            set
            {
                this.descriptionField = value;
            }
        }
    }

    [GeneratedCode("xsd", "2.0.50727.3038")]
    [SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.branelor.com/2009/schemas/Units")]
    [XmlRootAttribute(Namespace = "http://www.branelor.com/2009/schemas/Units", IsNullable = false)]
    public class Dimensions
    {
        private const string XML_FILE_NAME = "BRANELOR.Cyrarex.Units.Dimensions.xml";
        private const string SCHEMA_FILE_NAME = "BRANELOR.Cyrarex.Units.Schemas.UnitsSchema.xsd";

        private static Dimensions _instance;

        private static Dictionary<UnitSystem, string> _defaultExtension;
        private static List<string> _validationReport;

        private Dimension[] dimensionField;

        private Dictionary<string, Tuple<Dimension, UnitBase>> _suffixCache;
        private Mutex _cacheMutex;

        static Dimensions()
        {
            _defaultExtension = new Dictionary<UnitSystem, string>();
            _defaultExtension[UnitSystem.None] = Resources.XMLNone;
            _defaultExtension[UnitSystem.Metric] = Resources.XMLMetric;
            _defaultExtension[UnitSystem.Imperial] = Resources.XMLImperial;
        }

        public Dimensions()
        {
            _suffixCache = new Dictionary<string, Tuple<Dimension, UnitBase>>(StringComparer.OrdinalIgnoreCase);
            _cacheMutex = new Mutex();
        }

        public static Dimensions Instance
        {
            get
            {
                if (_instance == null)
                    _instance = LoadFromXML();
                return _instance;
            }
        }

        private static void OnRulesValidationEventHandler(object sender, ValidationEventArgs args)
        {
            StringBuilder sb = new StringBuilder();
            if (args.Severity == XmlSeverityType.Error)
                sb.Append(Resources.SchemaError);
            else
                sb.Append(Resources.SchemaWarning);

            sb.Append(Resources.SchemaInDimensionsFile);
            sb.Append(Resources.SchemaLineLabel);
            sb.Append(args.Exception.LineNumber);
            sb.Append(Resources.SchemaColumnLabel);
            sb.Append(args.Exception.LinePosition);
            sb.Append(Resources.SchemaMessageSeparator);
            sb.Append(args.Message);

            AppendToValidationReport(sb.ToString());
        }

        public Dimension this[DimensionType type]
        {
            get
            {
                try
                {
                    return Dimension.FirstOrDefault<Dimension>(c => c.Type == type);
                }
                catch
                { }
                return null;
            }
        }

        public bool HasDefinition(DimensionType type)
        {
            Dimension dimension = this[type];
            return dimension != null;
        }

        public bool GetConversion(UnitSystem system, string strValue, DimensionType dimension, out double dblValue)
        {
            dblValue = 0;

            Dimension dimensionDef = this[dimension];
            if (dimensionDef == null)
                return false;

            double baseValue;
            string cleanSuffix;
            if (GetNumberAndSuffix(strValue, out baseValue, out cleanSuffix) == false)
                return false;

            double conversionFactor = 1.0;
            if (dimensionDef.GetConversionFactorByCleanSuffix(system, cleanSuffix, out conversionFactor) == false)
                return false;

            dblValue = baseValue * conversionFactor;
            return true;
        }

        public bool ConvertToBase(UnitSystem system, string strValue, out double dblValue)
        {
            dblValue = 0;

            double baseValue;
            string suffix;
            if (GetNumberAndSuffix(strValue, out baseValue, out suffix) == false)
                return false;

            double conversionFactor = 1.0;

            Tuple<Dimension, UnitBase> dimension = GetDimensionAndUnitByCleanSuffix(suffix);
            if (dimension == null)
                return false;

            Dimension dim = dimension.Item1;
            UnitBase ub = dimension.Item2;

            if (dim.GetConversionFactor(system, ub, out conversionFactor) == false)
                return false;

            dblValue = baseValue * conversionFactor;

            return true;
        }

        public Tuple<Dimension, UnitBase> GetDimensionAndUnitByCleanSuffix(string suffix)
        {
            bool releaseMutex = false;
            try
            {
                if (_cacheMutex.WaitOne() == true)
                {
                    releaseMutex = true;
                    if (_suffixCache.ContainsKey(suffix) == true)
                        return _suffixCache[suffix];

                    foreach (Dimension dimension in Dimension)
                    {
                        UnitBase unitBase = dimension.SearchUnitByCleanSuffix(suffix);
                        if (unitBase != null)
                        {
                            Tuple<Dimension, UnitBase> r = new Tuple<Dimension, UnitBase>(dimension, unitBase);
                            _suffixCache.Add(suffix, r);
                            return r;
                        }
                    }
                }
            }
            catch
            {
            }
            finally
            {
                if (releaseMutex == true)
                {
                    _cacheMutex.ReleaseMutex();
                }
            }

            return null;
        }

        public bool GetConversionFactor(string suffix0, string suffix1, out double factor)
        {
            factor = 1.0;

            suffix0 = Dimensions.CleanSuffix(suffix0);
            suffix1 = Dimensions.CleanSuffix(suffix1);

            if (suffix0 == suffix1)
                return true;

            Tuple<Dimension, UnitBase> dim0 = GetDimensionAndUnitByCleanSuffix(suffix0);
            if (dim0 == null || dim0.Item1 == null)
                return false;

            Dimension dimension = dim0.Item1;
            UnitBase ub0 = dim0.Item2;
            UnitBase ub1 = dimension.GetUnitByCleanSuffix(suffix1);

            if (ub0 == null || ub1 == null)
                return false;

            factor = dim0.Item1.GetConversionFactorBetween(ub0, ub1);

            return true;
        }

        public static UnitSystem UnitSystemFromFileName(string fileName)
        {
            try
            {
                string extension = Path.GetExtension(fileName).ToLower();
                if (string.Equals(extension, _defaultExtension[UnitSystem.None]))
                    return UnitSystem.None;
                else if (string.Equals(extension, _defaultExtension[UnitSystem.Metric]))
                    return UnitSystem.Metric;
                else if (string.Equals(extension, _defaultExtension[UnitSystem.Imperial]))
                    return UnitSystem.Imperial;
            }
            catch
            { }

            return UnitSystem.None;
        }

        public static string FileExtensionFromUnitSystem(UnitSystem unitSystem)
        {
            return _defaultExtension[unitSystem];
        }

        public static string CleanSuffix(string suffix)
        {
            char[] chars = suffix.Trim().ToCharArray();
            return CleanSuffix(chars, chars.Length, 0);
        }

        public static bool ValidateDefinitions(List<string> messages)
        {
            if (messages == null)
                throw new ArgumentNullException(Resources.MessagesParameterName);

            messages.Add(string.Empty);
            messages.Add(Resources.ReportBorder);
            messages.Add(Resources.ReportTitle);
            messages.Add(Resources.ReportBorder);
            messages.Add(string.Empty);

            _validationReport = new List<string>();

            Dimensions dimensions = LoadFromXML();
            if (dimensions != null)
            {
                string errMessage;
                foreach (Dimension d in dimensions.Dimension)
                {
                    string sType = GetDimensionTypeAsString(d.Type);

                    if (IsValidateAttributeValue(d.Description, out errMessage) == false)
                        AppendToValidationReport(Resources.InvalidDescription, sType, errMessage);

                    if (d.IsDualSystem == true && d.MetricToImperial == 1.0)
                    {
                        string[] suffixParts = d.BaseMetric.Suffix.Split('/');
                        if (suffixParts.Length != 2 || suffixParts[0] != suffixParts[1])
                            AppendToValidationReport(Resources.MetricToImperialOneWithoutUnitRatio, sType);
                    }

                    if (d.BaseCommon != null)
                    {
                        string[] messageList = d.BaseCommon.Validate();
                        foreach (string message in messageList)
                            AppendToValidationReport(Resources.CommonUnitError, sType, message);
                    }

                    if (d.BaseMetric != null)
                    {
                        string[] messageList = d.BaseMetric.Validate();
                        foreach (string message in messageList)
                            AppendToValidationReport(Resources.MetricBaseUnitError, sType, message);
                    }

                    if (d.BaseImperial != null)
                    {
                        string[] messageList = d.BaseImperial.Validate();
                        foreach (string message in messageList)
                            AppendToValidationReport(Resources.ImperialBaseUnitError, sType, message);
                    }

                    if (d.CommonScaled != null)
                    {
                        foreach (CommonScaled cs in d.CommonScaled)
                        {
                            string[] messageList = cs.Validate();
                            foreach (string message in messageList)
                                AppendToValidationReport(Resources.CommonScaledUnitError, sType, message);
                        }
                    }

                    if (d.MetricScaled != null)
                    {
                        foreach (MetricScaled ms in d.MetricScaled)
                        {
                            string[] messageList = ms.Validate();
                            foreach (string message in messageList)
                                AppendToValidationReport(Resources.MetricScaledUnitError, sType, message);
                        }
                    }

                    if (d.ImperialScaled != null)
                    {
                        foreach (ImperialScaled _is in d.ImperialScaled)
                        {
                            string[] messageList = _is.Validate();
                            foreach (string message in messageList)
                                AppendToValidationReport(Resources.ImperialScaledUnitError, sType, message);
                        }
                    }
                }
            }

            if (_validationReport.Count > 0)
            {
                messages.AddRange(_validationReport);
                return false;
            }

            messages.Add(Resources.AllDefinitionsValid);
            return true;
        }

        internal static void AppendToValidationReport(string message, params object[] parameters)
        {
            if (_validationReport != null)
            {
                _validationReport.Add(string.Format(message, parameters));
            }
        }

        private static Dimensions LoadFromXML()
        {
            Dimensions dimensions = null;

            Assembly assembly = Assembly.GetExecutingAssembly();

            Stream xmlStream = null;
            Stream xsdStream = null;
            XmlReader schemaReader = null;
            XmlReader dimensionsReader = null;
            XmlReaderSettings readerSettings = null;

            try
            {
                xmlStream = assembly.GetManifestResourceStream(Resources.XMLFILE);
                xsdStream = assembly.GetManifestResourceStream(Resources.DimensionValidatorEmbededResourceFileName);

                schemaReader = XmlReader.Create(xsdStream);

                readerSettings = new XmlReaderSettings();
                readerSettings.ValidationType = ValidationType.Schema;
                readerSettings.ValidationFlags = XmlSchemaValidationFlags.ReportValidationWarnings;
                readerSettings.Schemas.Add(null, schemaReader);
                readerSettings.ValidationEventHandler += new ValidationEventHandler(OnRulesValidationEventHandler);

                dimensionsReader = XmlReader.Create(xmlStream, readerSettings);

                string previousCurrentDirectory = Environment.CurrentDirectory;
                Environment.CurrentDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

                XmlSerializer dimensionsTreeNodeXmlSerializer = new XmlSerializer(typeof(Dimensions));
                dimensions = (Dimensions)dimensionsTreeNodeXmlSerializer.Deserialize(dimensionsReader);
                dimensions.Dimension.AsParallel<Dimension>().ForAll(c =>
                {
                    c.Initialize();
                });

                Environment.CurrentDirectory = previousCurrentDirectory;
            }
            catch (Exception ex)
            {
                AppendToValidationReport(Resources.DefinitionsNotLoaded);
                AppendToValidationReport(Resources.ReportSeparator);
                string indent = string.Empty;
                while (ex != null)
                {
                    AppendToValidationReport(Resources.ExceptionLine, indent, ex.GetType().Name, ex.Message);
                    AppendToValidationReport(Resources.StackTraceHeading, indent);
                    string[] stackTraceLines = ex.StackTrace.Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string line in stackTraceLines)
                    {
                        AppendToValidationReport(Resources.StackTraceLine, indent, line);
                    }
                    ex = ex.InnerException;
                    indent += Resources.ExceptionIndent;
                }
                AppendToValidationReport(Resources.ReportSeparator);
            }
            finally
            {
                if (dimensionsReader != null)
                {
                    dimensionsReader.Close();
                }

                if (schemaReader != null)
                {
                    schemaReader.Close();
                }

                if (xmlStream != null)
                {
                    xmlStream.Close();
                    xmlStream.Dispose();
                }

                if (xsdStream != null)
                {
                    xsdStream.Close();
                    xsdStream.Dispose();
                }

                if (readerSettings != null)
                {
                    readerSettings.ValidationEventHandler -= new ValidationEventHandler(OnRulesValidationEventHandler);
                }
            }

            return dimensions;
        }

        private static bool GetNumberAndSuffix(string strValue, out double baseNumber, out string cleanSuffix)
        {
            baseNumber = 0;
            cleanSuffix = string.Empty;

            char[] chars = strValue.TrimStart(new char[] { '<', ' ', '\t' }).TrimEnd(new char[] { '>', ' ', '\t' }).ToCharArray();
            int numChars = chars.GetLength(0);

            int breakLoc = -1;
            bool exponent = false;
            for (int ii = 0; ii < numChars; ii += 1)
            {
                if (IsNumChar(chars[ii]) == false)
                {
                    if (exponent == false)
                    {
                        if (chars[ii] == 'e' || chars[ii] == 'E')
                        {
                            if (ii < numChars - 1)
                            {
                                if (IsNumChar(chars[ii + 1]))
                                {
                                    exponent = true;
                                    continue;
                                }
                            }
                        }
                    }

                    breakLoc = ii;
                    break;
                }
            }

            // "<unit>" without a number stands for one of that unit.
            if (breakLoc == 0 && strValue.TrimStart().StartsWith("<"))
                baseNumber = 1.0;
            else if (breakLoc < 1)
                return false;
            else if (BRANELORDoubleParser.TryParse(new string(chars, 0, breakLoc), out baseNumber) == false)
                return false;

            cleanSuffix = CleanSuffix(chars, numChars, breakLoc);

            return true;
        }

        private static string CleanSuffix(char[] chars, int numChars, int breakLoc)
        {
            StringBuilder sb = new StringBuilder();

            bool bIsAlpha = false;
            bool bAppendSpace = false;
            for (int ii = breakLoc; ii < numChars; ii += 1)
            {
                if (Char.IsWhiteSpace(chars[ii]))
                {
                    if (!bAppendSpace && bIsAlpha)
                        bAppendSpace = true;
                    bIsAlpha = false;
                    continue;
                }
                else if (Char.IsLetter(chars[ii]))
                {
                    if (bAppendSpace == true)
                        sb.Append(' ');
                    sb.Append(chars[ii]);
                    bAppendSpace = false;
                    bIsAlpha = true;
                    continue;
                }
                else if (Char.IsDigit(chars[ii]) && ii > 0 && chars[ii - 1] == '^')
                {
                    sb.Append(chars[ii]);
                    bAppendSpace = false;
                    bIsAlpha = true;
                    continue;
                }
                sb.Append(chars[ii]);
                bAppendSpace = false;
                bIsAlpha = false;
            }

            return sb.ToString();
        }

        private static bool IsNumChar(char c)
        {
            return Char.IsNumber(c) || c == '.' || c == '-' || c == '+';
        }

        internal static bool IsValidateAttributeValue(string value, out string message)
        {
            message = null;

            if (value == null)
            {
                message = Resources.ValueMissing;
            }
            else if (value.Trim().Length == 0)
            {
                message = Resources.ValueEmpty;
            }
            else if (value.TrimStart(null).Length != value.Length)
            {
                message = Resources.ValueStartsWithWhiteSpace;
            }
            else if (value.TrimEnd(null).Length != value.Length)
            {
                message = Resources.ValueEndsWithWhiteSpace;
            }

            return message == null;
        }

        internal static bool IsValidRegex(string value, out string message)
        {
            message = null;

            try
            {
                Regex regex = new Regex(value);
            }
            catch (Exception ex)
            {
                message = ex.Message;
            }

            return message == null;
        }

        public static string GetDimensionTypeAsString(DimensionType value)
        {
            string enumString = value.ToString();
            MemberInfo[] memberInfo = value.GetType().GetMember(enumString);

            if ((memberInfo != null) && (memberInfo.Length > 0))
            {
                XmlEnumAttribute[] attributes = (XmlEnumAttribute[])memberInfo[0].GetCustomAttributes(typeof(XmlEnumAttribute), false);
                if ((attributes != null) && (attributes.Length > 0))
                    return attributes[0].Name;
            }

            return enumString;
        }

        [XmlElement("Dimension")]
        public Dimension[] Dimension
        {
            get
            {
                return this.dimensionField;
            }
            set
            {
                this.dimensionField = value;
            }
        }
    }
}
