/*
 * Holds a directive name and whether the directive takes a value; only the constructor sets them.
 */
using BRANELOR.Cyrarex.Core;

namespace BRANELOR.Cyrarex.DataModels
{
    public class DirectiveDefinition
    {
        public DirectiveDefinition(string name, bool hasValue)
        {
            Name = name;
            HasValue = hasValue;
        }
        public string Name { get; private set; }

        public bool HasValue { get; private set; }
    }
}
