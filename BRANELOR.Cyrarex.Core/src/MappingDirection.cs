namespace BRANELOR.Cyrarex.Core
{
    /// <summary>
    /// types of where a keyword is mapped
    /// </summary>
    public enum MappingDirection
    {
        /// <summary>
        /// it's a map generation
        /// </summary>
        Generation,

        /// <summary>
        /// it's a import map, i.e, converting a menu generated file into a batch file
        /// </summary>
        Import
    }
}
