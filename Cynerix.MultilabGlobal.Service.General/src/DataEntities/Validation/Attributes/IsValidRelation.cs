using System;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities.Validation.Attributes
{
    /// <summary>
    /// A <see cref="System.Attribute"/> that validates a specific relation between 2 or more fields.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class IsValidRelation : Attribute
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="IsValidRelation"/> class.
        /// </summary>
        /// <param name="method">The method.</param>
        /// <param name="fieldName">Name of the field.</param>
        public IsValidRelation(EquationMethod method, string fieldName)
        {
            // Constructors that do not take a can-execute field leave BooleanCanExecuteFieldName
            // null and ExpectedCanExecuteFieldValue false.
            FieldName = fieldName;
            Method = method;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IsValidRelation"/> class.
        /// </summary>
        /// <param name="method">The method.</param>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="canExecuteFieldName">Name of the can execute field.</param>
        /// <param name="canExecuteExpectedValue">if set to <c>true</c> [can execute expected value].</param>
        public IsValidRelation(EquationMethod method, string fieldName, string canExecuteFieldName, bool canExecuteExpectedValue)
        {
            // BooleanCanExecuteFieldName names a boolean property, and
            // ExpectedCanExecuteFieldValue is the value it must hold for this relation to apply.
            FieldName = fieldName;
            Method = method;
            this.BooleanCanExecuteFieldName = canExecuteFieldName;
            this.ExpectedCanExecuteFieldValue = canExecuteExpectedValue;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IsValidRelation"/> class.
        /// </summary>
        /// <param name="method">The method.</param>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="fieldResourceKey">The field resource key.</param>
        /// <param name="canExecuteFieldName">Name of the can execute field.</param>
        /// <param name="canExecuteExpectedValue">if set to <c>true</c> [can execute expected value].</param>
        public IsValidRelation(EquationMethod method, string fieldName, string fieldResourceKey, string canExecuteFieldName, bool canExecuteExpectedValue = true)
        {
            // FieldResourceKey is stored next to FieldName. Omitting it elsewhere leaves it null.
            this.FieldName = fieldName;
            this.Method = method;
            this.FieldResourceKey = fieldResourceKey;
            this.BooleanCanExecuteFieldName = canExecuteFieldName;
            this.ExpectedCanExecuteFieldValue = canExecuteExpectedValue;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IsValidRelation"/> class.
        /// </summary>
        /// <param name="method">The method.</param>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="fieldResourceKey">The field resource key.</param>
        public IsValidRelation(EquationMethod method, string fieldName, string fieldResourceKey)
        {
            this.FieldName = fieldName;
            this.Method = method;
            this.FieldResourceKey = fieldResourceKey;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IsValidRelation"/> class.
        /// </summary>
        /// <param name="method">The method.</param>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="fieldCalculation">The field calculation.</param>
        /// <param name="fieldNames">The field names.</param>
        /// <param name="collectionValue">The collection value.</param>
        public IsValidRelation(EquationMethod method, string fieldName, FieldCalculation fieldCalculation, string[] fieldNames, CollectionValue collectionValue)
        {
            // In this form FieldNames lists the other fields. UsedFieldCalculator and
            // UsedCollectionValue say how their values are combined into the value compared by
            // Method. Because the enums default to Plus and Min, constructors that do not set them
            // still show those values.
            this.Method = method;
            this.FieldName = fieldName;
            this.UsedFieldCalculator = fieldCalculation;
            this.FieldNames = fieldNames;
            this.UsedCollectionValue = collectionValue;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IsValidRelation"/> class.
        /// </summary>
        /// <param name="method">The method.</param>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="fieldCalculation">The field calculation.</param>
        /// <param name="fieldNames">The field names.</param>
        /// <param name="collectionValue">The collection value.</param>
        /// <param name="fieldResourceKey">The field resource key.</param>
        public IsValidRelation(EquationMethod method, string fieldName, FieldCalculation fieldCalculation, string[] fieldNames, CollectionValue collectionValue, string fieldResourceKey)
        {
            // This is the same as the previous form with a resource key added.
            this.Method = method;
            this.FieldName = fieldName;
            this.UsedFieldCalculator = fieldCalculation;
            this.FieldNames = fieldNames;
            this.UsedCollectionValue = collectionValue;
            this.FieldResourceKey = fieldResourceKey;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IsValidRelation"/> class.
        /// </summary>
        /// <param name="method">The method.</param>
        /// <param name="fieldName">Name of the field.</param>
        /// <param name="fieldCalculation">The field calculation.</param>
        /// <param name="fieldNames">The field names.</param>
        /// <param name="collectionValue">The collection value.</param>
        /// <param name="fieldResourceKey">The field resource key.</param>
        /// <param name="canExecuteFieldName">Name of the can execute field.</param>
        /// <param name="canExecuteExpectedValue">if set to <c>true</c> [can execute expected value].</param>
        public IsValidRelation(EquationMethod method, string fieldName, FieldCalculation fieldCalculation, string[] fieldNames, CollectionValue collectionValue, string fieldResourceKey, string canExecuteFieldName, bool canExecuteExpectedValue)
        {
            // This is the fullest form: a calculated or collection comparison that also depends on
            // a can-execute flag. Because AllowMultiple is true, several of these attributes can
            // be placed on one member.
            this.Method = method;
            this.FieldName = fieldName;
            this.UsedFieldCalculator = fieldCalculation;
            this.FieldNames = fieldNames;
            this.UsedCollectionValue = collectionValue;
            this.FieldResourceKey = fieldResourceKey;
            this.BooleanCanExecuteFieldName = canExecuteFieldName;
            this.ExpectedCanExecuteFieldValue = canExecuteExpectedValue;
        }

        #endregion Constructors

        #region Fields

        /// <summary>
        /// The equation method on how to validate.
        /// </summary>
        public EquationMethod Method;

        /// <summary>
        /// The field name of the current property.
        /// </summary>
        public string FieldName;
       
        /// <summary>
        /// The field resource key.
        /// </summary>
        public string FieldResourceKey;

        /// <summary>
        /// The field name of the Boolean can execute property.
        /// </summary>
        public string BooleanCanExecuteFieldName;

        /// <summary>
        /// The expected value of the can execute boolean field.
        /// </summary>
        public bool ExpectedCanExecuteFieldValue;

        /// <summary>
        /// The field names of the other fields which needs to be evaluated against eachother.
        /// </summary>
        public string[] FieldNames;

        /// <summary>
        /// The used collection value which must be compared against the current property value.
        /// </summary>
        public CollectionValue UsedCollectionValue;

        /// <summary>
        /// The used calculation that must be executed to from the selected fields.
        /// </summary>
        public FieldCalculation UsedFieldCalculator;

        #endregion Fields 

        #region Enums

        /// <summary>
        /// Enums all the methods available for validation.
        /// </summary>
        public enum EquationMethod
        {
            /// <summary>
            /// The numbers must be equal to eachother
            /// </summary>
            EqualTo = 0,
            /// <summary>
            /// The property must be larger then the given fields.
            /// </summary>
            LargerThen,
            /// <summary>
            /// The property must be larger then or equal to the given fields.
            /// </summary>
            LargerThenOrEqualTo,
            /// <summary>
            /// The property must be smaller then the given fields.
            /// </summary>
            SmallerThen,
            /// <summary>
            /// The property must be smaller then or equal to the given fields.
            /// </summary>
            SmallerThenOrEqualTo
        }

        /// <summary>
        /// Enums all precalculated values of a collection of fields.
        /// </summary>
        public enum CollectionValue
        {
            /// <summary>
            /// The minimum value of a group of variables
            /// </summary>
            Min,
            /// <summary>
            /// The max value of a group of variables
            /// </summary>
            Max
        }

        /// <summary>
        /// Enums all the calculations that can be made between two or more numbers.
        /// </summary>
        public enum FieldCalculation
        {
            /// <summary>
            /// The field values must be added to one another.
            /// </summary>
            Plus,
            /// <summary>
            /// The field values must be subtracted from one another.
            /// </summary>
            Minus
        } 
        #endregion
    }
}
