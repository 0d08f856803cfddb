namespace BRANELOR.Cyrarex.RKSolver
{
    /// <summary>
    /// Base class for SetDef set
    /// </summary>
    public abstract class SetBase : SetItem
    {
        private string _setName;
        private string _cleanSetName;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="SetBase"/> class.
        /// </summary>
        protected SetBase()
        {
        }

        /// <summary>
        /// Gets or sets the name of the set.
        /// </summary>
        /// <value>The name of the set.</value>
        public string SetName
        {
            get { return _setName; }
            protected set
            {
                _setName = value;
                // The cleaned name is kept alongside the raw one so name comparisons need not
                // re-clean it each time.
                _cleanSetName = CleanSetName(_setName);
            }
        }

        /// <summary>
        /// Does a standard clean of the input string to remove leading and trailing 
        /// blanks along with making it uppcase.
        /// </summary>
        /// <param name="Input"></param>
        /// <returns></returns>
        public static string CleanSetName(string Input)
        {
            // Strips spaces, commas, tabs and newlines from both ends and uppercases, so " abc,\t"
            // and "ABC" compare equal. Throws on null input.
            return Input.Trim(new char[] { ' ', ',', '\t', '\n' }).ToUpper();
        }

        /// <summary>
        /// Case insensitive comparison.
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool SameName(SetBase other)
        {
            // Compares cleaned names, so this ignores case and the trimmed separators; other must
            // not be null.
            return _cleanSetName == other._cleanSetName;
        }

        /// <summary>
        /// Case insensitive comparison.
        /// </summary>
        /// <param name="setName"></param>
        /// <returns></returns>
        internal bool SameName(string setName)
        {
            return _cleanSetName == CleanSetName(setName);
        }

    }
}
