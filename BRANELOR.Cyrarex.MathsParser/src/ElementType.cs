// <summary>Implements the MathParser.ElementType</summary>

namespace BRANELOR.Cyrarex.MathsParser
{
    using System.ComponentModel;

    /// <summary>
    /// The type of value an element yields. The descriptions name the type in error messages.
    /// </summary>
    public enum ElementType
    {
        [Description("unresolved value")]
        unresolved,

        [Description("number")]
        numerical,

        [Description("logical value")]
        logical,

        [Description("string")]
        stringconst,

        [Description("value of any type")]
        anyeval
    }
}
