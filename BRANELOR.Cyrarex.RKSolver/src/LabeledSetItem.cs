/*
 * Base for set items whose endpoints are labels: it supplies label listing, resolution to id-based
 * items and brace stripping.
 */
using System;
using System.Collections.Generic;

namespace BRANELOR.Cyrarex.RKSolver
{
    public abstract class LabeledSetItem : SetItem
    {
        public new abstract SetItem ToResolvedSetItem(IDictionary<string, int> elementLabels);

        public abstract string[] Labels { get; }

        /// <summary>
        /// Trims whitespace, then braces, so " {A}" becomes A.
        /// </summary>
        protected string CleanLabel(string label)
        {
            // Start with a clean label
            return label.Trim().TrimStart(new char[] { '{' }).TrimEnd(new char[] { '}' });
        }
    }
}
