using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Cynerix.iM2.Level2.WPF.Common.Helpers
{
    public static class ValidationHelper
    {
        /// <summary>
        /// Walks the visual tree from parent and re-runs the ValidationRules of every Binding on
        /// each element against the property's current value. Failing bindings are marked invalid
        /// so the UI shows the error. Returns false if any rule anywhere fails.
        /// </summary>
        public static Boolean IsValid(DependencyObject parent)
        {
            var isValid = true;

            // Only locally set values are enumerated; a binding is stored as a local value, so
            // each bound property appears here.
            LocalValueEnumerator localValues = parent.GetLocalValueEnumerator();
            while (localValues.MoveNext())
            {
                LocalValueEntry entry = localValues.Current;
                if (BindingOperations.IsDataBound(parent, entry.Property))
                {
                    Binding binding = BindingOperations.GetBinding(parent, entry.Property);
                    // Multi and priority bindings count as data bound but are not a Binding, so
                    // GetBinding yields null and they are skipped.
                    if (binding == null)
                    {
                        continue;
                    }

                    foreach (ValidationRule rule in binding.ValidationRules)
                    {
                        // The rule gets no culture, so culture-sensitive rules see null.
                        ValidationResult result = rule.Validate(parent.GetValue(entry.Property), null);
                        if (!result.IsValid)
                        {
                            BindingExpression expression = BindingOperations.GetBindingExpression(parent, entry.Property);
                            Validation.MarkInvalid(expression, new ValidationError(rule, expression, result.ErrorContent, null));
                            isValid = false;
                        }
                    }
                }
            }

            // Children are always visited, even after a failure, so every invalid field in the
            // tree gets marked rather than only the first.
            for (var i = 0; i != VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                if (!IsValid(VisualTreeHelper.GetChild(parent, i)))
                {
                    isValid = false;
                }
            }

            return isValid;
        }
    }
}
