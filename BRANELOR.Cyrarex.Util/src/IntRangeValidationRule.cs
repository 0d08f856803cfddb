/*
 * WPF validation rule that parses the bound text as an int and checks it against an optional lower
 * bound, an optional upper bound and an optional even or odd requirement. Bounds are excluded
 * unless IncludeMin or IncludeMax is set, and every failed check adds a clause to one combined
 * message.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace BRANELOR.Cyrarex.Util
{
    public class IntRangeValidationRule : ValidationRuleEx
    {
        /// <summary>
        /// min and max only take effect once their setters have run; minSet and maxSet record that,
        /// since 0 is itself a usable bound.
        /// </summary>
        int min;
        int max;
        bool minSet;
        bool maxSet;
        bool evenOnly;

        bool oddOnly;

        /// <summary>
        /// Exclusive by default: with Min = 5 and IncludeMin false, 5 is rejected and 6 passes.
        /// </summary>
        bool includeMin = false;

        bool includeMax = false;

        public IntRangeValidationRule()
            : base()
        {
            minSet = false;
            maxSet = false;
            EvenOnly = false;
            OddOnly = false;
        }

        /// <summary>
        /// If both EvenOnly and OddOnly are true, every value fails.
        /// </summary>
        public bool EvenOnly
        {
            get { return evenOnly; }
            set { evenOnly = value; }
        }

        public bool OddOnly
        {
            get { return oddOnly; }
            set { oddOnly = value; }
        }

        public int Min
        {
            get { return min; }
            set
            {
                min = value;
                minSet = true;
            }
        }

        public int Max
        {
            get { return max; }
            set
            {
                max = value;
                maxSet = true;
            }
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
            // value is passed by reference, so the checks below use whatever the base helper
            // leaves in it.
            ResolveBoundValue(ref value);

            // A non-string value also lands here, because the as cast yields null; it is then
            // valid only when AllowBlank is set.
            if ((value as string) == null || string.IsNullOrEmpty(value as string))
            {
                if (AllowBlank)
                {
                    return ValidationResult.ValidResult;
                }

                return new ValidationResult(false, MOM.Resource.MSG_0007);

            }

            int nValue = 0;

            try
            {
                if (((string)value).Length > 0)
                {
                    // int.Parse uses the current culture rather than cultureInfo; text such as
                    // "12a" or "3000000000" throws and ends in the catch below.
                    nValue = int.Parse((string)value);
                }
            }
            catch (Exception e)
            {
                return new ValidationResult(false, e.Message + HiddenStrings.Lookup(1661406859));
            }

            string error = string.Empty;

            if (minSet)
            {
                // Example: Min = 10 with IncludeMin false rejects 9 and 10; with IncludeMin true,
                // only 9 is rejected.
                if (nValue < Min || (!IncludeMin && nValue == Min))
                {
                    error += HiddenStrings.Lookup(1661404691) + (IncludeMin ? HiddenStrings.Lookup(1661404725) : string.Empty) + Min;
                }
            }

            if (maxSet)
            {
                if (nValue > Max || (!IncludeMax && nValue == Max))
                {
                    // The first clause gets one looked-up lead-in and later clauses get another,
                    // so several failures read as one message.
                    error += (error.Length == 0 ? HiddenStrings.Lookup(1661404755) : HiddenStrings.Lookup(1661404742)) + HiddenStrings.Lookup(1661404775) + (IncludeMax ? HiddenStrings.Lookup(1661404725) : string.Empty) + Max;
                }
            }

            // For negative numbers % 2 gives -1, so -3 still counts as odd, because only a
            // non-zero remainder is tested.
            if (EvenOnly && (nValue % 2 != 0))
            {
                error += (error.Length == 0 ? HiddenStrings.Lookup(1661404755) : HiddenStrings.Lookup(1661404742)) + HiddenStrings.Lookup(1661406890);
            }

            if (OddOnly && (nValue % 2 == 0))
            {
                error += (error.Length == 0 ? HiddenStrings.Lookup(1661404755) : HiddenStrings.Lookup(1661404742)) + HiddenStrings.Lookup(1661406912);
            }

            if (error.Length == 0)
            {
                return ValidationResult.ValidResult;
            }

            // The combined clauses get a looked-up suffix before being returned as a single
            // failure.
            return new ValidationResult(false, error + HiddenStrings.Lookup(1661403193));
        }
    }
}
