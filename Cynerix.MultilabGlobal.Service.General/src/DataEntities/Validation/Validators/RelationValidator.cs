/*
 * Checks a numeric property against another property of the same entity with a comparison such as
 * smaller-than, and returns a localized error text or an empty string. The check can be switched
 * on by a boolean property of the instance that must hold an expected value; the compare value is
 * either the named property itself or a sum or difference built from a set of other properties by
 * CalculateCompareValue. Any exception along the way is logged and treated as passing, so a
 * misnamed property yields no error text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cynerix.iM2.Localization;
using Cynerix.MultilabGlobal.Service.General.DataEntities.Validation.Attributes;
using Cynerix.iM2.Logging;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities.Validation.Validators
{
    public class RelationValidator
    {
        public string Validate(object Value, DataEntityBase instance, IsValidRelation att)
        {
            string error = "";

            try
            {
                // The relation is checked only when no switch property is named or that boolean
                // property equals ExpectedCanExecuteFieldValue; a non-bool switch property throws
                // and ends in the catch below.
                if (string.IsNullOrEmpty(att.BooleanCanExecuteFieldName) ||
                   (bool)(instance.GetType().GetProperty(att.BooleanCanExecuteFieldName).GetValue(instance, null)) == att.ExpectedCanExecuteFieldValue)
                {
                    // Without a FieldName there is nothing to compare against and the result stays
                    // empty.
                    if (!string.IsNullOrEmpty(att.FieldName))
                    {
                        string value = string.Empty;

                        // wenn keine eigenen FieldNames gesetzt sind, kann davon ausgegangen werden das wir mit dem FieldName auskommen
                        if (att.FieldNames == null)
                        {
                            value = instance.GetType().GetProperty(att.FieldName).GetValue(instance, null).ToString();
                        }
                        else
                        {
                            value = CalculateCompareValue(att, instance);
                        }

                        // Both sides are converted through their string form, so Value 40 with
                        // SmallerThen and a compare value of 50 passes, while 60 produces the
                        // error.
                        if (!Compare(att.Method, decimal.Parse(Value.ToString()), decimal.Parse(value)))
                        {
                            try
                            {
                                error = string.Format(LocalizationManager.GetTranslatedText("RelationValidation")/*{0} should be {1} !*/,
                                                      LocalizationManager.GetTranslatedText(att.Method.ToString()),
                                                      LocalizationManager.GetTranslatedText(string.IsNullOrEmpty(att.FieldResourceKey) ? att.FieldName : att.FieldResourceKey));
                            }
                            catch 
                            {
                                // Used when the RelationValidation text cannot be formatted; this
                                // fallback names FieldName and does not use FieldResourceKey.
                                error = string.Format(LocalizationManager.GetTranslatedText("ValueMustBe")/*{0} {1}!*/,
                                      LocalizationManager.GetTranslatedText(att.Method.ToString()),
                                      LocalizationManager.GetTranslatedText(att.FieldName));   
                            }                            
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                MlgLogger.Instance.WriteLogEntryAssync(ex, " Validate(Object Value, DataEntityBase instance, IsValidRelation att) ", System.Diagnostics.TraceEventType.Error, Cynerix.iM2.Logging.PriorityFilter.DataEntities);
                // A failed check is logged asynchronously and reported as valid.
                error = "";
            }
            return error;
        }

        /// <summary>
        /// Combines the compared field with the largest or smallest FieldNames value: with field
        /// 100, values 20 and 30 and Max, Minus gives "70"; otherwise a calculation whose numeric
        /// value is zero gives the sum "130", and any other calculation returns "0.0".
        /// </summary>
        private string CalculateCompareValue(IsValidRelation att, DataEntityBase instance)
        {
            string value = "0.0";

            // Felder holen und in eine Collection stellen
            List<decimal> fields = new List<decimal>();
            // Every listed property must exist and hold a value parseable as decimal; Max and Min
            // throw on an empty FieldNames list, which the catch in Validate turns into a pass.
            foreach (var fieldN in att.FieldNames)
            {
                // wir nehmen an das nur decimale Werte im Spiel sind
                fields.Add(decimal.Parse(instance.GetType().GetProperty(fieldN).GetValue(instance, null).ToString()));
            }

            decimal currentFieldValue = decimal.Parse(instance.GetType().GetProperty(att.FieldName).GetValue(instance, null).ToString());

            decimal valueForCalc = default(decimal);

            // den Wert für die Berechnung ermitteln
            if (att.UsedCollectionValue == IsValidRelation.CollectionValue.Max)
            {
                valueForCalc = fields.Max();
            }
            else
            {
                valueForCalc = fields.Min();
            }

            // abhängig in der UsedFieldCalculator Berechnung den Wert für die Berechnung aufbereiten
            if (att.UsedFieldCalculator == IsValidRelation.FieldCalculation.Minus)
            {
                value = (currentFieldValue - valueForCalc).ToString();
            }
            else if (att.UsedFieldCalculator == 0)
            {
                value = (currentFieldValue + valueForCalc).ToString();
            }

            return value;
        }

        private bool Compare(IsValidRelation.EquationMethod method, decimal value, decimal compareValue)
        {
            // Starts as true so a method not listed in the switch lets the value pass.
            bool result = true;

            switch (method)
            {
                case IsValidRelation.EquationMethod.EqualTo:
                    result = value == compareValue;
                    break;
                case IsValidRelation.EquationMethod.LargerThen:
                    result = value > compareValue;
                    break;
                case IsValidRelation.EquationMethod.LargerThenOrEqualTo:
                    result = value >= compareValue;
                    break;
                case IsValidRelation.EquationMethod.SmallerThen:
                    result = value < compareValue;
                    break;
                case IsValidRelation.EquationMethod.SmallerThenOrEqualTo:
                    result = value <= compareValue;
                    break;
                
            }
            return result;
        }
    }
}
