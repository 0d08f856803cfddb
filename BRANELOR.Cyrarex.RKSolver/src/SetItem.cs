using System.Collections.Generic;

namespace BRANELOR.Cyrarex.RKSolver
{
    /// <summary>
    /// Base class of an individual item in a Set definiton. Items in a set
    /// can be individual elements, ranges of elements, individual labels,
    /// label ranges, or another subset
    /// </summary>
    public abstract class SetItem
    {
        /// <summary>
        /// Gets the set of elements in each of the items defined.
        /// </summary>
        /// <param name="seenSets">Sets already seen (for recursion)</param>
        /// <returns></returns>
        public abstract HashSet<int> GetElements(HashSet<string> seenSets);
    }
}
