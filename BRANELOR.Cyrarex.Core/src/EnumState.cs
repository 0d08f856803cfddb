using System;
using BRANELOR.Cyrarex.Util;

namespace BRANELOR.Cyrarex.Core
{
    /// <summary>
    /// Gives the text an enum value stands for in the menus (its Description).
    /// </summary>
    internal sealed class EnumState
    {
        internal string GetItemDescription(Enum value)
        {
            return value.GetEnumDescription();
        }
    }
}
