namespace BRANELOR.Cyrarex.RKSolver
{
    /// <summary>
    /// The texts of the solver library: the list separator of the line generation report and the
    /// messages and names of the mesh spacer and the segmented-cable modeller.
    /// </summary>
    internal static class Resources
    {
        /// <summary>Goes between the labels of one report line.</summary>
        internal const string DEFAULT_LIST_SEPARATOR = ", ";

        internal static class Strings
        {
            // {0} is the part, {1} the line.
            internal static string MeshSpacerDialogPartLengthIncorrect { get { return "Part '{0}' of line '{1}': the length must be greater than zero"; } }
            internal static string MeshSpacerDialogPartFewerThan2Nodes { get { return "Part '{0}' of line '{1}': at least one element (two nodes) is needed"; } }
            internal static string MeshSpacerDialogPartNegativeStart { get { return "Part '{0}' of line '{1}': the start lies before the start of the line"; } }
            internal static string MeshSpacerDialogPartPastEnd { get { return "Part '{0}' of line '{1}': the end lies past the end of the line"; } }
            internal static string MeshSpacerDialogPartCannotRefine { get { return "Part '{0}' of line '{1}': the spacing cannot be refined"; } }

            internal static string UntitledComment { get { return "Untitled"; } }
            internal static string RefineMergeMarkSet { get { return "REFINE_MERGE_MARK"; } }
        }
    }
}
