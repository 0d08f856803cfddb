/*
 * Holds the fixed English messages of the data models as compile-time constants: some are whole
 * texts, some take a {0} placeholder for string.Format, and some are pieces meant to be joined
 * around a path or sentence.
 */
namespace BRANELOR.Cyrarex.DataModels
{
    /// <summary>
    /// Messages of the data models (file items, keyword files, unit columns).
    /// </summary>
    internal static class Strings
    {
        /// <summary>
        /// FileNameNotExist1 and FileNameNotExist2 go on either side of a path: with "a.key" the
        /// joined text reads "The file or folder 'a.key' does not exist."
        /// </summary>
        public const string FileNameNotExist1 = "The file or folder '";
        public const string FileNameNotExist2 = "' does not exist.";
        public const string FileNameNotAbsolute = "The path must be absolute.";
        /// <summary>
        /// ArguementException1 and ArguementException2 wrap a path the same way, giving "The path
        /// 'a.key' is not a valid file or folder name."
        /// </summary>
        public const string ArguementException1 = "The path '";
        public const string ArguementException2 = "' is not a valid file or folder name.";
        /// <summary>
        /// {0} is the name already in use.
        /// </summary>
        public const string CannotRenameItemDueToInUsePath = "Cannot rename: '{0}' is already in use.";
        /// <summary>
        /// Starts with a space so it can be appended directly after another message.
        /// </summary>
        public const string DealWithinExplorer = " Please deal with it in the file explorer.";
        public const string DialogTitleError = "Error";
        public const string CannotRenameItemDueToException = "Cannot rename the item: ";
        public const string ImpossibleToDeleteReadOnlyItem = "'{0}' is read-only and cannot be deleted.";
        /// <summary>
        /// The delete prompt is built from pieces: the item name follows this text, ItsContent is
        /// added for an item with content, and InAdditionTo ends the sentence before the
        /// recycle-bin or permanent-delete note.
        /// </summary>
        public const string YouAreGoingToDelete = "You are going to delete ";
        public const string ItsContent = " and its content";
        public const string InAdditionTo = ". ";
        public const string SendItToRecyclingBin = "It will be sent to the recycle bin.";
        public const string DeleteItPermanently = "It will be deleted permanently.";
        public const string CannotLoadFileFormat = "Cannot load the file '{0}'.";
        public const string ErrorDuringLoadFormat = "Error while loading the file '{0}'.";
        public const string CannotConnectToNullMsg = "Cannot connect to a null file item.";
        public const string UnitsColumnDataModel_Description = "Units";
        /// <summary>
        /// {0} is the unit description, such as the one in UnitsColumnDataModel_Description.
        /// </summary>
        public const string UnitsColumnDataModel_NoConversionDesc = "{0} (no conversion)";
        public const string UnitsColumnDataModel_OptionalConversionDesc = "{0} (optional conversion)";
    }
}
