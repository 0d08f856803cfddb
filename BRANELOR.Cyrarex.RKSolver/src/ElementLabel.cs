using System.Collections.Generic;
using System.Linq;

namespace BRANELOR.Cyrarex.RKSolver
{
    /// <summary>
    /// A set item that names a single element by label.
    /// </summary>
    public class ElementLabel : LabeledSetItem
    {
        private string _elementLabel;

        public ElementLabel(string label)
        {
            // The label is cleaned once here, so lookups use the cleaned form.
            _elementLabel = this.CleanLabel(label);
        }

        public override string[] Labels
        {
            get { return new string[] { _elementLabel }; }
        }

        /// <summary>
        /// Always returns an empty set. Resolution by label is done through ToResolvedSetItem
        /// instead.
        /// </summary>
        public override HashSet<int> GetElements(HashSet<string> seenSets)
        {
            // no point to this. if caller passed us an element we don't know about,
            // it's probably a result of the case when you import an fcl file coming
            // from adams to get nodal displacement in Dyndisptool. the fcls from
            // adams all have element sets in this format.

            return new HashSet<int>();
        }

        public override SetItem ToResolvedSetItem(IDictionary<string, int> elementLabels)
        {
            // Returns null when the label is not among the known element labels, and the caller
            // must handle that case.
            if (elementLabels.ContainsKey(_elementLabel))
            {
                return new SetElement(elementLabels[_elementLabel]);
            }

            return null;
        }
    }
}
