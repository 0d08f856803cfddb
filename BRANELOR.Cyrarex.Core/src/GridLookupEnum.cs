using System.ComponentModel;

namespace BRANELOR.Cyrarex.Core
{
    /// <summary>
    /// Whether a grid takes its values from a look-up; the descriptions are the menu option values.
    /// </summary>
    internal enum GridLookupEnum
    {
        [Description("Disabled")]
        Disabled,

        [Description("Enabled")]
        Enabled
    }
}
