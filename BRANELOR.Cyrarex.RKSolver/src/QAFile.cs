namespace BRANELOR.ProfileFile
{
    /// <summary>
    /// Names shared by the solver's files: the extensions of the motions database and the
    /// brackets that mark a label in a set definition.
    /// </summary>
    internal static class QAFile
    {
        /// <summary>Extension (no dot) of a motions database.</summary>
        internal const string dbStringExtenstion = "dbm";

        /// <summary>Extension (no dot) of a motions database written by the 64-bit solver.</summary>
        internal const string dbStringExtenstion64 = "dbm64";

        internal const string LabelOpen = "[";
        internal const string LabelClose = "]";
    }
}
