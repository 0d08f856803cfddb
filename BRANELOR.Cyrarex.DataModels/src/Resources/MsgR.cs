/*
 * Holds the fixed English messages that the managed folder model reports when a sub-item is
 * invalid, missing or would contain its own folder.
 */
namespace OffshoreTubularStress.Localize.Strings
{
    /// <summary>
    /// Messages of the managed folder model.
    /// </summary>
    internal static class MsgR
    {
        public const string MANAGED_FOLDER_INVALID_SUBITEM = "The sub-item name is not valid.";
        public const string MANAGED_FOLDER_INVALID_FOLDER_OR_SUBITEM = "A folder cannot hold itself or a folder above it.";
        public const string MANAGED_FOLDER_SUBITEM_DOES_NOT_EXIST = "The sub-item does not exist.";
        /// <summary>
        /// Same text as MANAGED_FOLDER_INVALID_SUBITEM, so the message alone does not tell the two
        /// cases apart.
        /// </summary>
        public const string MANAGED_FOLDER_SUBITEM_NAME_INVALID = "The sub-item name is not valid.";
    }
}
