// <summary>Implements the MathParser.EqValue</summary>

namespace BRANELOR.Cyrarex.MathsParser
{
    using System.Globalization;
    using BRANELOR.Cyrarex.Util;

    /// <summary>
    /// The result of evaluating an expression: a number, a string or a logical value. Setting a
    /// value sets its type; each value can also be read as the other kinds.
    /// </summary>
    public class EqValue
    {
        private double _doubleValue;
        private string _stringValue;
        private bool _booleanValue;

        /// <summary>
        /// Gets the type of the value held.
        /// </summary>
        public ElementType Type { get; private set; }

        /// <summary>
        /// Gets or sets the value as a number. A string reads as the number it holds (NaN if none),
        /// a logical value as 1 or 0.
        /// </summary>
        public double DoubleValue
        {
            get
            {
                switch (Type)
                {
                    case ElementType.numerical:
                        return _doubleValue;
                    case ElementType.logical:
                        return _booleanValue ? 1.0 : 0.0;
                    case ElementType.stringconst:
                        double d;
                        return BRANELORDoubleParser.TryParse(_stringValue, out d) ? d : double.NaN;
                    default:
                        return double.NaN;
                }
            }

            set
            {
                _doubleValue = value;
                Type = ElementType.numerical;
            }
        }

        /// <summary>
        /// Gets or sets the value as text. A number reads as invariant-culture text, a logical
        /// value as "true" or "false".
        /// </summary>
        public string StringValue
        {
            get
            {
                switch (Type)
                {
                    case ElementType.stringconst:
                        return _stringValue;
                    case ElementType.numerical:
                        return _doubleValue.ToString(CultureInfo.InvariantCulture);
                    case ElementType.logical:
                        return _booleanValue ? "true" : "false";
                    default:
                        return string.Empty;
                }
            }

            set
            {
                _stringValue = value;
                Type = ElementType.stringconst;
            }
        }

        /// <summary>
        /// Gets or sets the value as a logical value. A number reads as true when it is not 0.
        /// </summary>
        public bool BooleanValue
        {
            get
            {
                switch (Type)
                {
                    case ElementType.logical:
                        return _booleanValue;
                    case ElementType.numerical:
                        return _doubleValue != 0.0;
                    default:
                        return false;
                }
            }

            set
            {
                _booleanValue = value;
                Type = ElementType.logical;
            }
        }

        public override string ToString()
        {
            return StringValue;
        }
    }
}
