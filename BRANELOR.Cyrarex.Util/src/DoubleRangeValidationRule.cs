/*
 * Checks that text entered in a binding parses as a double and lies within optional lower and
 * upper bounds. Each bound can be inclusive or exclusive. On failure it returns a message built
 * from localized resource fragments.
 */
using System;
using System.Windows.Controls;
using System.Globalization;

namespace BRANELOR.Cyrarex.Util
{
    public class DoubleRangeValidationRule : ValidationRuleEx
    {
        double min, max;

        /// <summary>
        /// A bound is checked only once its setter has run. IncludeMin and IncludeMax default to
        /// false, so a bound that has been set is exclusive unless stated otherwise.
        /// </summary>
        bool minSet, maxSet, includeMin, includeMax;

        public DoubleRangeValidationRule()
            : base()
        {
            minSet = false;
            maxSet = false;
        }

        public double Min
        {
            get { return min; }
            set { min = value; minSet = true; }
        }

        public double Max
        {
            get { return max; }
            set { max = value; maxSet = true; }
        }

        public bool IncludeMin
        {
            get { return includeMin; }
            set { includeMin = value; }
        }

        public bool IncludeMax
        {
            get { return includeMax; }
            set { includeMax = value; }
        }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            ResolveBoundValue(ref value);
            // A value that is not a string after resolving also lands here, because `as` yields
            // null, so it is treated as blank.
            if (string.IsNullOrEmpty(value as string))
            {
                if (AllowBlank)
                {
                    return ValidationResult.ValidResult;
                }
                return new ValidationResult(false, UtilResources.ENTER_NUMBER());
            }

            double d = 0.0;

            try
            {
                if (((string)value).Length > 0)
                    d = BRANELORDoubleParser.Parse((String)value);
            }
            catch (Exception e)
            {
                return new ValidationResult(false,
                    String.Format(UtilResources.ILLEGAL_CHARACTERS_OR(),e.Message));
            }

            string errorMsg = string.Empty;
            if (minSet){
                // With Min=0 and IncludeMin=false, d=0 fails through the equality test. With
                // IncludeMin=true, d=0 passes and only d<0 fails.
                if (d < Min || (!IncludeMin && d == Min)){
                    errorMsg += UtilResources.MUST_BE_GREATER_THAN()+(IncludeMin?UtilResources.OR_EQUAL_TO():string.Empty)+Min;
                }
            }
            if (maxSet){
                if (d > Max || (!IncludeMax && d == Max))
                {
                    // AND is put in front only when the min check already added text, so a failure
                    // on both bounds reads as one sentence. Both can fail only when Min is greater
                    // than Max.
                    errorMsg += (errorMsg.Length == 0 ? string.Empty : UtilResources.AND()) + UtilResources.MUST_BE_LESS_THAN() +
                        (IncludeMax?UtilResources.OR_EQUAL_TO():string.Empty) + Max;
                }
            }
            if (errorMsg.Length == 0)
            {
                return ValidationResult.ValidResult;
            }
            // The joined bound messages are placed into the VALUE_ENTERED format. With no bound
            // failing, errorMsg stays empty and the value is valid.
            return new ValidationResult(false, String.Format(UtilResources.VALUE_ENTERED(),errorMsg));
        }
    }
}
