namespace BRANELOR.Cyrarex.Units {
    using System.Collections.Generic;
    using System.Text.RegularExpressions;

    public abstract class UnitBase {
        #region Members
        private Regex suffixAliasRegex;
        #endregion

        #region Constructors
        /// <summary>Indicates that, by default, this class is abstract and must be
        /// overridden by other classes that inherit this one.</summary>        
        protected UnitBase() {}
        #endregion

        #region UnitBase Members
        /// <summary> Gets the name of the unit. </summary>
        /// <returns> The name of the unit. </returns>
        public abstract string GetName();

        /// <summary> Gets the default suffix for the unit. </summary>
        /// <returns> The default suffix of the unit. </returns>
        public abstract string GetDefaultSuffix();

        /// <summary> Gets the suffix aliases for the unit. </summary>
        /// <returns> The suffix aliases of the unit. </returns>
        public abstract string GetSuffixAliases();

        /// <summary> Gets the unit system for the unit. </summary>
        /// <returns> The unit system of the unit. </returns>
        public abstract UnitSystem GetUnitSystem();

        /// <summary> Gets the scale to base for the unit. </summary>
        /// <returns> The scale to base of the unit. </returns>
        public abstract double GetScaleToBase();

        /// <summary>Method for initializing the unit. This method shall be called before any other methods on
        /// a unit can be called or will return undefined values.</summary>
        public void Initialize() {
            // The aliases string is used as a regular expression pattern, anchored at the start
            // and allowing only trailing non-word characters. It is grouped so that ^ and $ anchor
            // every alternative, e.g. "kN|kilonewtons?".
            string aliases = GetSuffixAliases();
            // Null, empty or whitespace aliases leave the regex null, so alias matching never
            // succeeds for this unit.
            if (!string.IsNullOrWhiteSpace(aliases)) {
                this.suffixAliasRegex = new Regex(string.Format(@"^(?:{0})\W*$", aliases),
                    RegexOptions.IgnoreCase | RegexOptions.Compiled);
            }
        }

        /// <summary>Checks whether the given string matches the default suffix or the suffix aliases for the unit.</summary>
        /// <param name="suffix">String to match with the unit.</param>
        /// <param name="useAliases">Inidcates whether the check should match against suffix aliases.</param>
        /// <returns>Returns true if the string matches the suffix or the suffix aliases.</returns>
        internal bool MatchesSuffix(string suffix, bool useAliases) {
            // The default suffix is compared ordinally ignoring case, so "KN" matches "kN"; a null
            // suffix matches only a null default suffix.
            if (string.Equals(GetDefaultSuffix(), suffix, System.StringComparison.OrdinalIgnoreCase))
                return true;

            // Aliases are tried only when requested and only after Initialize has built the regex;
            // IsMatch throws on a null suffix.
            if (useAliases && this.suffixAliasRegex != null && this.suffixAliasRegex.IsMatch(suffix))
                return true;

            return false;
        }

        /// <summary>Returns a array of validation errors found in this unit.</summary>
        /// <returns>Returns a array of validation errors found in this unit.</returns>
        internal string[] Validate() {
            // Each check reuses message as the text from the failed check.
            string message;
            List<string> validationErrors = new List<string>();
            if (!Dimensions.IsValidateAttributeValue(GetName(), out message))
                validationErrors.Add(string.Format("Invalid Unit Name - {0}", message));
            if (!Dimensions.IsValidateAttributeValue(GetDefaultSuffix(), out message))
                validationErrors.Add(string.Format("Invalid Unit Suffix - {0}", message));
            // Null aliases are allowed and skip both alias checks; an empty string is still
            // checked.
            if (GetSuffixAliases() != null) {
                // The pattern check runs only when the attribute value check passes, so one alias
                // yields at most one error.
                if (!Dimensions.IsValidateAttributeValue(GetSuffixAliases(), out message))
                    validationErrors.Add(string.Format("Invalid Unit Alias - {0}", message));
                else if (!Dimensions.IsValidRegex(GetSuffixAliases(), out message))
                    validationErrors.Add(string.Format("Invalid Unit Alias - {0}", message));
            }
            // An empty array means the unit has no validation errors.
            return validationErrors.ToArray();
        }
        #endregion
    }
}
