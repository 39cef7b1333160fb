/*
 * Models an editable formula record with a unit, display name, name, precision, application type
 * and expression text, and each setter raises a property-change notification so bound views
 * refresh. Assigning Expression rebuilds the TestParameters list with one entry per name parsed
 * from the text and blanks TestResult, so test values belong to the current expression only. The
 * nested TestParameter holds a key and a required numeric value for one such name. Both
 * constructors go through the same setters, so the notifications and the parameter rebuild also
 * run during construction.
 */
using System;
using System.Collections.ObjectModel;

using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Expressions.Extensions;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.Service.General.DataEntities.Validation.Attributes;
using Cynerix.MultilabGlobal.Service.General.Enums;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    public class ApplicationFormula : DataEntityBase
    {
        #region Private Fields
        private bool _isSelected;
        private string _unit;
        private string _displayName;
        private string _name;
        private int _precision;
        private ApplicationFormulaType _application;
        private string _expression;
        private EvaluationFamily _evaluationFamily;
        private bool _IsDefault = false;
        private int _EvaluationTypeId;
        private bool _deleted;
        private bool _edited;
        /// <summary>
        /// Initialized at declaration, which runs before either constructor body, so the Expression
        /// setter called from a constructor always finds a list to clear and fill.
        /// </summary>
        private ObservableCollection<TestParameter> _testParams = new ObservableCollection<TestParameter>();
        private String _testResult;
        #endregion Private Fields

        public ApplicationFormula()
        {
            // Every text field starts as an empty string rather than null, so the Expression
            // setter below parses an empty string. Precision starts at 2.
            Unit = "";
            DisplayName = "";
            Name = "";
            Precision = 2;
            Expression = "";
            // OldName keeps the name as it was at construction; later Name assignments leave it
            // unchanged.
            OldName = Name;

            this.AddIgnoredProperty("IsSelected"); // this property is only for the UI handling of the master grid info item
        }
        // another constructor for the copy-function
        public ApplicationFormula(ApplicationFormula source)
        {

            // Only the descriptive fields are copied. EvaluationFamily, EvaluationTypeId, Deleted,
            // Edited and the parameter values are not carried over, so the copy has
            // EvaluationTypeId 0 and therefore an editable name.
            Unit = source.Unit;
            DisplayName = source.DisplayName;
            Name = source.Name;
            Precision = source.Precision;
            Application = source.Application;
            Expression = source.Expression;
            // Must come after the Expression assignment: that setter blanks TestResult, so a
            // message set earlier would be lost. The TestParameters rebuilt by the setter start
            // with Value 0, not the source's values.
            TestResult = "no result calculated";
            OldName = Name;

            this.AddIgnoredProperty("IsSelected"); // this property is only for the UI handling of the master grid info item
        }

        #region Public Properties
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        public string OldName
        {
            get;
            set;
        }

        [IsRequired("Unit required")]
        public string Unit
        {
            get { return _unit; }
            set
            {
                _unit = value;
                OnPropertyChanged("Unit");
            }
        }

        [IsRequired("Display name required")]
        public string DisplayName
        {
            get { return _displayName; }
            set
            {
                _displayName = value;
                OnPropertyChanged("DisplayName");
            }
        }

        [IsRequired("Name required")]
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        [IsRequired("Precision required")]
        public int Precision
        {
            get { return _precision; }
            set
            {
                _precision = value;
                OnPropertyChanged("Precision");
            }
        }
        public ApplicationFormulaType Application
        {
            get { return _application; }
            set
            {
                _application = value;
                OnPropertyChanged("Application");
            }
        }
        public string Expression
        {
            get
            {
                return _expression;
            }

            set
            {
                _expression = value;
                OnPropertyChanged("Expression");
                // The whole list is replaced on every assignment, even when the text is unchanged,
                // so values typed into earlier parameters are discarded whenever Expression is
                // set.
                if (TestParameters.Count > 0)
                {
                    TestParameters.Clear();
                }

                TestResult = "";
                // One TestParameter per parsed name, in the order the parser yields them. For
                // example, if the parser returns a and b, the list gets two entries keyed a and b,
                // each with Value 0.
                foreach (var item in _expression.ParseExpressionParameters())
                {
                    TestParameters.Add(new TestParameter() { Key = item });
                }
                // Raised once after the loop because the list was changed in place rather than
                // replaced, so listeners bound to the property itself learn of the new contents.
                OnPropertyChanged("TestParameters");
            }
        }

        public EvaluationFamily EvaluationFamily
        {
            get { return _evaluationFamily; }
            set
            {
                _evaluationFamily = value;
                OnPropertyChanged("EvaluationFamily");
            }
        }

        /// <summary>
        /// Computed on each read from EvaluationFamily: true for Calculated or Evaluated, false for
        /// any other family.
        /// </summary>
        public bool IsDefault
        {
            get
            {
                return EvaluationFamily == EvaluationFamily.Calculated || EvaluationFamily == EvaluationFamily.Evaluated;
            }
        }

        public int EvaluationTypeId
        {
            get { return _EvaluationTypeId; }
            set
            {
                _EvaluationTypeId = value;
                OnPropertyChanged("FormulaId");
            }
        }
        /// <summary>
        /// True only while EvaluationTypeId is 0, the int default, so an instance built by either
        /// constructor stays editable until an id is assigned.
        /// </summary>
        public bool NameIsEditable
        {
            get
            {
                return _EvaluationTypeId == 0;
            }
        }
        #endregion Public Properties


        public bool Deleted
        {
            get { return _deleted; }
            set
            {
                _deleted = value;
                OnPropertyChanged("Deleted");
            }
        }
        
        public bool Edited
        {
            get { return _edited; }
            set
            {
                _edited = value;
                OnPropertyChanged("Edited");
            }
        }

        #region Test
        public ObservableCollection<TestParameter> TestParameters
        {
            get { return _testParams; }
            set
            {
                _testParams = value;
                OnPropertyChanged("TestParameters");
            }
        }

        public String TestResult
        {
            get { return _testResult; }
            set
            {
                _testResult = value;
                OnPropertyChanged("TestResult");
            }
        }

        public void CalculateTestResult()
        {
            TestResult = "the result";
        }
        #endregion Test
        /// <summary>
        /// Holds one parameter name found in Expression (Key) and the number entered for it
        /// (Value); the Expression setter creates these with only Key set.
        /// </summary>
        public class TestParameter : DataEntityBase
        {
            private string _key;

            public string Key
            {
                get { return _key; }
                set
                {
                    _key = value;
                    OnPropertyChanged("Key");
                }
            }

            private double _value;
            [IsRequired("Please provide parameter value")]
            public double Value
            {
                get
                {
                    return _value;
                }

                set
                {
                    _value = value;
                    OnPropertyChanged("Value");
                }
            }
        }
    }
}
