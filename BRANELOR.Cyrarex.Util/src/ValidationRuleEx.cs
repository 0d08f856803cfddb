using System.Windows.Controls;
using System.Windows.Data;

namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// Base of the range validation rules: blank input may be allowed, and a rule that runs after
    /// the binding updated its source gets the bound value instead of the binding.
    /// </summary>
    public abstract class ValidationRuleEx : ValidationRule
    {
        protected ValidationRuleEx()
            : base()
        {
        }

        /// <summary>
        /// When true, empty input is valid.
        /// </summary>
        public bool AllowBlank { get; set; }

        /// <summary>
        /// Replaces a BindingExpression (passed for the UpdatedValue and CommittedValue steps) by
        /// the value of its source property, as text.
        /// </summary>
        protected void ResolveBoundValue(ref object value)
        {
            var expression = value as BindingExpression;
            if (expression == null)
                return;
            object source = expression.ResolvedSource;
            string property = expression.ResolvedSourcePropertyName;
            if (source == null || property == null)
            {
                value = null;
                return;
            }
            var info = source.GetType().GetProperty(property);
            object bound = info == null ? null : info.GetValue(source, null);
            value = bound == null ? null : System.Convert.ToString(bound, NumberHandlerCulture.Culture);
        }
    }
}
