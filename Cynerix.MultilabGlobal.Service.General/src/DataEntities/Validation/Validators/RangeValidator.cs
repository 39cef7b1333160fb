/*
 * Checks a decimal property against one or more inclusive ranges and returns an error text, or an
 * empty string when the value passes. The ranges come either from two other properties of the same
 * instance, named on the attribute and read by reflection, or from the attribute's own Ranges
 * list. The value is accepted as soon as it falls inside any one range.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Cynerix.iM2.Localization;
using Cynerix.MultilabGlobal.Service.General.DataEntities.Validation.Attributes;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities.Validation.Validators
{
    public class RangeValidator
    {
        public string Validate(decimal? value, DataEntityBase instance, IsInRange attribute)
        {
            List<Tuple<decimal, decimal>> ranges = new List<Tuple<decimal, decimal>>();
            
            // When a minimum property is named, the maximum property must be named too; both
            // values are converted through their string form, so an int minimum of 10 and maximum
            // of 20 give the single range [10;20].
            if (!string.IsNullOrEmpty(attribute.MinimumFieldName))
            {
                decimal MinimumValue = decimal.MinusOne;
                decimal MaximumValue = decimal.MinusOne;
                
                //Minimalwert des Feldes holen
                MinimumValue = decimal.Parse(instance.GetType().GetProperty(attribute.MinimumFieldName).GetValue(instance, null).ToString());
                //Maximalwert des Feldes holen
                MaximumValue = decimal.Parse(instance.GetType().GetProperty(attribute.MaximumFieldName).GetValue(instance, null).ToString());
                ranges.Add(new Tuple<decimal, decimal>(MinimumValue, MaximumValue));
            }
            else
            {
                ranges = attribute.Ranges;
            }
        
            // A null value fails unless AllowZeros is set, and in either case skips the range
            // loop.
            bool isNotValid = !value.HasValue && !attribute.AllowZeros;

            if (!isNotValid && value.HasValue)
            {
                foreach (Tuple<decimal, decimal> range in ranges)
                {
                    // A range whose minimum exceeds its maximum never matches; for value 5 and
                    // ranges [0;0] and [10;255] both checks fail, while 12 stops the loop at the
                    // second range.
                    isNotValid = IsNotInRange(value.Value, range.Item1, range.Item2, attribute.AllowZeros);

                    if (!isNotValid)
                        break;
                }
            }

            if (isNotValid)
            {
                if (!string.IsNullOrEmpty(attribute.ErrorMessage))
                    return attribute.ErrorMessage;

                StringBuilder rangesText = new StringBuilder();

                // Builds text such as "[0;0], [10;255]" and trims the trailing comma and space
                // before it fills the localized message.
                ranges.ForEach(r => rangesText.AppendFormat("[{0};{1}], ", r.Item1, r.Item2));
                //Entferne das letzte Komma im String
                rangesText.Remove(rangesText.Length - 2, 2);

                //Wenn der Tag in den Ressourcen nicht gefunden wird nutze einen anderen Text der sich nicht einheitlich in die Sprachdatei einfügt.
                try
                {
                    return string.Format(LocalizationManager.GetTranslatedText("InRange")/*should be in range{0}*/, rangesText.ToString());    
                }
                catch 
                {
                    // Reached when formatting the InRange text throws, so a second resource key is
                    // tried with the same ranges text.
                    return string.Format(LocalizationManager.GetTranslatedText("ValueMustBeBetweenAnd")/*Value must be between {0}!*/, rangesText.ToString());    
                }

            }

            return "";
        }

        private bool IsNotInRange<T>(T Value, T MinValue, T MaxValue, bool allowZeros) where T : IComparable<T>
        {
            return (MinValue.CompareTo(MaxValue) > 0 || (Value.CompareTo(MinValue) < 0 || Value.CompareTo(MaxValue) > 0));
        }
    }
}
