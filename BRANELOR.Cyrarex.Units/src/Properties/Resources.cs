namespace BRANELOR.Cyrarex.Units.Properties
{
    /// <summary>
    /// The texts of the units library: keyword-file extensions, the names of the embedded unit
    /// definitions and the lines of the validation report.
    /// </summary>
    internal static class Resources
    {
        // Keyword-file extensions (lower case, with the dot) of each unit system.
        internal static string XMLNone { get { return ".keyx"; } }
        internal static string XMLMetric { get { return ".keyxm"; } }
        internal static string XMLImperial { get { return ".keyxi"; } }

        // Embedded resources holding the unit definitions and their schema.
        internal static string XMLFILE { get { return "BRANELOR.Cyrarex.Units.Dimensions.xml"; } }
        internal static string DimensionValidatorEmbededResourceFileName { get { return "BRANELOR.Cyrarex.Units.Schemas.UnitsSchema.xsd"; } }

        // Schema validation messages.
        internal static string XML2StrSE { get { return "Schema error"; } }
        internal static string XML2StrW { get { return "Schema warning"; } }
        internal static string XML2StrF { get { return " in Dimensions.xml"; } }
        internal static string XML2StrL { get { return ", line "; } }
        internal static string XML2StrC { get { return ", column "; } }
        internal static string XML2StrM { get { return ": "; } }

        // Validation report.
        internal static string ARUSDvdsArasm { get { return "==============================================================================="; } }
        internal static string ArUsvdsArrpt { get { return "=    -- Validating unit definitions (Dimensions.xml)                          ="; } }
        internal static string ARUSDVDSplsrv100 { get { return "-------------------------------------------------------------------------------"; } }
        internal static string ARUSDVDSStr0 { get { return "Dimension '{0}': invalid Description - {1}"; } }
        internal static string ArUSDVDSTPf { get { return "Dimension '{0}': MetricToImperial is 1 but the metric suffix is not a ratio of one unit to itself"; } }
        internal static string ARUSDVDSSTcm { get { return "Dimension '{0}', common unit: {1}"; } }
        internal static string ARUSDVDSSTmbm { get { return "Dimension '{0}', metric base unit: {1}"; } }
        internal static string ARUSDVDSSTibm { get { return "Dimension '{0}', imperial base unit: {1}"; } }
        internal static string ARUSDvdsSTcsm { get { return "Dimension '{0}', common scaled unit: {1}"; } }
        internal static string ARUSDVDSSTmsm { get { return "Dimension '{0}', metric scaled unit: {1}"; } }
        internal static string ARUSDVDSSTismm { get { return "Dimension '{0}', imperial scaled unit: {1}"; } }
        internal static string ARUSDVDSStrsvlf { get { return "All unit definitions are valid."; } }
        internal static string ARUSDVDSLXDE0 { get { return "The unit definitions could not be loaded."; } }
        internal static string ARUSDVDSType3 { get { return "{0}{1}: {2}"; } }
        internal static string ARUSDVDSType4 { get { return "{0}Stack trace:"; } }
        internal static string ARUSDVDSType5 { get { return "{0}{1}"; } }
        internal static string ARUSDVDSType1 { get { return "    "; } }
        internal static string ARUSDVDSSTCMN0 { get { return "the value is missing"; } }
        internal static string ARUSDVDSSTAE { get { return "the value is empty"; } }
        internal static string ARUSDVDSSTHWpP { get { return "the value starts with white space"; } }
        internal static string ARUSDVDSSTHWaP { get { return "the value ends with white space"; } }
        internal static string ArgUsDimLoadnull0 { get { return "messages"; } }
    }
}
