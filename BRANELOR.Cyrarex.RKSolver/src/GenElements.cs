using System.Collections.Generic;

namespace BRANELOR.Cyrarex.RKSolver
{
    /// <summary>
    /// A general set item, that uses explicit beginning and ending element ids along with a increment
    /// </summary>
    public class GenElements : SetItem
    {
        private int start;
        private int end;
        private int incr;

        public GenElements(int start, int end, int incr)
            : base()
        {
            this.start = start;
            this.end = end;
            this.incr = incr;
        }

        public int StartElement
        {
            get { return this.start; }
        }

        public int EndElement
        {
            get { return this.end; }
        }

        public int Increment
        {
            get { return this.incr; }
        }

        /// <summary>
        /// seenSets is not used by this method.
        /// </summary>
        public override HashSet<int> GetElements(HashSet<string> seenSets)
        {
            // Build a list of elements to return
            HashSet<int> ret = new HashSet<int>();

            // Determine if we are counting up or counting down..incr can be less than, greater than, or equal to 0
            bool countDown = incr < 0;

            // If we can't get anywhere, return empty set
            if (incr == 0 || (countDown && end > start) || (!countDown && end < start))
            {
                return ret;
            }

            // Add elements to ret...we check for exceeding our range first as new elements will be undefined because loading
            // will fail...simple safeguard...probably unnecessary
            int i = start;
            // The end element is included only when start plus a whole number of steps lands on
            // it, e.g. start 1, end 10, step 4 gives 1, 5, 9.
            while (countDown ? i >= end : i <= end)
            {
                ret.Add(i);
                // Adding incr near int.MaxValue or int.MinValue can overflow and wrap around.
                i += incr;
            }
            return ret;
        }
    }
}
