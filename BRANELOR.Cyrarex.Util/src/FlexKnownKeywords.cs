namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// Names of the keyword-file sections and entries of the visual objects of a model (colours,
    /// seabeds, guide surfaces). Each name is its own value; the keyword templates of 008
    /// (BRANELOR.Cyrarex.Core) must use the same names.
    /// </summary>
    public static class FlexKnownKeywords
    {
        public const string ALPHA = "ALPHA";
        public const string ANGLE = "ANGLE";
        public const string BLADE = "BLADE";
        public const string BLUE = "BLUE";
        public const string COLORS = "COLORS";
        public const string DIST = "DIST";
        public const string ELEMENT_SIZE = "ELEMENT_SIZE";
        public const string FLOATER = "FLOATER";
        public const string FSI_ANGLE = "FSI_ANGLE";
        public const string FSI_ELEMENT_SIZE = "FSI_ELEMENT_SIZE";
        public const string FSI_NAME = "FSI_NAME";
        public const string FSI_TRS_X = "FSI_TRS_X";
        public const string FSI_TRS_Y = "FSI_TRS_Y";
        public const string FSI_TRS_Z = "FSI_TRS_Z";
        public const string FSI_X_MAX = "FSI_X_MAX";
        public const string FSI_X_MIN = "FSI_X_MIN";
        public const string FSI_Y_MAX = "FSI_Y_MAX";
        public const string FSI_Y_MIN = "FSI_Y_MIN";
        public const string FSI_Z_MAX = "FSI_Z_MAX";
        public const string FSI_Z_MIN = "FSI_Z_MIN";
        public const string GAUGE_FLOW = "GAUGE_FLOW";
        public const string GAUGE_WAVE = "GAUGE_WAVE";
        public const string GREEN = "GREEN";
        public const string GUIDE_SURFACES = "GUIDE_SURFACES";
        public const string HEIGHT = "HEIGHT";
        public const string MESH = "MESH";
        public const string MOORING_MESH = "MOORING_MESH";
        public const string RED = "RED";
        public const string REDSTR = "REDSTR";
        public const string SEAB_DEPTH = "SEAB_DEPTH";
        public const string SEAB_DIST = "SEAB_DIST";
        public const string SET_COLOUR = "SET_COLOUR";
        public const string TAG = "TAG";
        public const string TOWER = "TOWER";
        public const string TRS_X = "TRS_X";
        public const string TRS_Y = "TRS_Y";
        public const string TRS_Z = "TRS_Z";
        public const string VORTEX_INDUCED_MOTION = "VORTEX_INDUCED_MOTION";
        public const string WAKE_ALIGNMENT = "WAKE_ALIGNMENT";
        public const string WATERDEPTH = "WATERDEPTH";
        public const string WITH_COLORS = "WITH_COLORS";
        public const string X_MAX = "X_MAX";
        public const string X_MIN = "X_MIN";
        public const string Y_MAX = "Y_MAX";
        public const string Y_MIN = "Y_MIN";
        public const string Z_MAX = "Z_MAX";
        public const string Z_MIN = "Z_MIN";
    }
}
