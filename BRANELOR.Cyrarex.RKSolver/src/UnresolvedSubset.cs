/*
 * Holds only a subset's name; GetElements ignores seenSets and returns null, so callers must
 * handle a null result.
 */
using System.Collections.Generic;

namespace BRANELOR.Cyrarex.RKSolver
{
    public class UnresolvedSubset : SetBase
    {
        public UnresolvedSubset(string subSetName)
        {
            SetName = subSetName;
        }

        public override HashSet<int> GetElements(HashSet<string> seenSets)
        {
            return null;
        }
    }
}
