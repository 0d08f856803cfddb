namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// Messages of the validation rules.
    /// </summary>
    internal static class UtilResources
    {
        internal static string ENTER_NUMBER() { return "Please enter a number."; }

        internal static string ILLEGAL_CHARACTERS_OR() { return "Illegal characters or {0}"; }

        internal static string MUST_BE_GREATER_THAN() { return "must be greater than "; }

        internal static string OR_EQUAL_TO() { return "or equal to "; }

        internal static string MUST_BE_LESS_THAN() { return "must be less than "; }

        internal static string AND() { return " and "; }

        internal static string VALUE_ENTERED() { return "The value entered {0}."; }
    }
}
