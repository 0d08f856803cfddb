/*
 * Set item holding one element number; GetElements returns a new one-item set and ignores
 * seenSets, because a single number cannot lead to recursion.
 */
using System.Collections.Generic;

namespace BRANELOR.Cyrarex.RKSolver
{
    /// <summary>
    /// Set element number
    /// </summary>
    public class SetElement : SetItem
    {
        private int _elemNum;

        public SetElement(int elemNum)
        {
            _elemNum = elemNum;
        }

        public int Element
        {
            get { return _elemNum; }
        }

        public override HashSet<int> GetElements(HashSet<string> seenSets)
        {
            return new HashSet<int>() { _elemNum };
        }
    }
}
