namespace BRANELOR.Cyrarex.Resources
{
    /// <summary>
    /// Messages of the menu models.
    /// </summary>
    internal static class DataModels_Resources
    {
        public const string InitChildDataModel_NonEmptyTable = "The rows of a menu can only be built into an empty table.";
    }
}
