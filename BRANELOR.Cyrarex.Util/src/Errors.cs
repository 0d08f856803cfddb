namespace BRANELOR.Cyrarex.Util.Resources
{
    /// <summary>
    /// Error messages shared by the application's parts.
    /// </summary>
    public static class Errors
    {
        public const string ERR_ANALYSIS_INTERACT_NULL_PROJECT = "An analysis job needs a project file.";
    }
}
