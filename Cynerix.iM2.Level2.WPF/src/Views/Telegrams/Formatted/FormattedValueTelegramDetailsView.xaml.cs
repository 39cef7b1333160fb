namespace Cynerix.iM2.Level2.WPF.Views.Telegrams.Formatted
{
    using Cynerix.iM2.Level2.Configuration.RegisterTelegrams;
    using Cynerix.iM2.Level2.WPF.Common.Helpers;
    using Cynerix.iM2.Level2.WPF.ValidationRules;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Threading;

    /// <summary>
    /// Interaction logic for FormattedValueTelegramDetailsView.xaml
    /// </summary>
    public partial class FormattedValueTelegramDetailsView : UserControl
    {
        #region Members

        /// <summary>
        /// Counter to check if validation errors are existing.
        /// </summary>
        private int _numberOfValidationErrors;

        #endregion

        #region Public Members

        /// <summary>
        /// Initializes a new instance of the <see cref="FormattedValueTelegramDetailsView"/> class.
        /// </summary>
        public FormattedValueTelegramDetailsView()
        {
            this.InitializeComponent();

            this.DataContextChanged += this.TelegramParserView_DataContextChanged;
        }

        #endregion

        #region Private Members

        /// <summary>
        /// Occurs when the view's data context changed.
        /// </summary>
        /// <param name="sender">Sender of event.</param>
        /// <param name="e">The event arguments.</param>
        private void TelegramParserView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The rules depend on the current telegram and data source, so they are refreshed
            // whenever a new view model arrives.
            if (this.DataContext != null && this.DataContext is FormattedValueTelegramDetailsViewModel)
            {
                this.UpdateNameValidationRules();
                this.UpdateDefinitionValidationRules();
            }
        }

        /// <summary>
        /// Performs a runtime check about inserting telegram-unique-name validation rules to the Name-TextBox.
        /// </summary>
        private void UpdateNameValidationRules()
        {
            var viewModel = (FormattedValueTelegramDetailsViewModel)this.DataContext;
            var expression = BindingOperations.GetBindingExpressionBase(this.TextBoxName, TextBox.TextProperty);
            if (expression is BindingExpression)
            {
                var bindingExpression = (BindingExpression)expression;

                var binding = bindingExpression.ParentBinding;
                // The rule is added only once per binding, so repeated data context changes do not
                // stack duplicate rules. Its Current still points to the telegram from the first
                // attach.
                if (binding.ValidationRules.OfType<TelegramUniqueNameValidationRule>().Count() == 0)
                {
                    var validationRule = new TelegramUniqueNameValidationRule
                    {
                        DataSource = viewModel.DataSource,
                        Current = viewModel.Telegram
                    };

                    binding.ValidationRules.Add(validationRule);
                }
            }

            // UpdateTarget re-reads the bound value so the newly added rule takes part in the
            // displayed state. If the binding expression were missing, this line would throw.
            expression.UpdateTarget();
        }

        /// <summary>
        /// Performs a runtime check about inserting the Telegram-Definition validation rule to the Telegram-ParserRule-TextBox.
        /// </summary>
        private void UpdateDefinitionValidationRules()
        {
            var viewModel = (FormattedValueTelegramDetailsViewModel)this.DataContext;
            var expression = BindingOperations.GetBindingExpressionBase(this.TextBoxTelegramDefinition, TextBox.TextProperty);
            if (expression is BindingExpression)
            {
                var bindingExpression = (BindingExpression)expression;

                var binding = bindingExpression.ParentBinding;
                if (binding.ValidationRules.OfType<FormattedStringValidationRule>().Count() == 0)
                {
                    var validationRule = new FormattedStringValidationRule()
                    {
                        Parameters = ((DataLayer.Parsers.FormattedValue.FormattedValueTelegramParser)viewModel.Telegram.Parser).Properties
                    };

                    binding.ValidationRules.Add(validationRule);
                }
            }

            expression.UpdateTarget();
        }

        /// <summary>
        /// Event handler when validation error occurs
        /// Count the number of errors and if any exist inform the view model.
        /// </summary>
        /// <param name="sender">Sender of event.</param>
        /// <param name="e">The event arguments.</param>
        private void This_Error(object sender, ValidationErrorEventArgs e)
        {
            if (e.Action == ValidationErrorEventAction.Added)
            {
                this._numberOfValidationErrors++;
            }
            else
            {
                this._numberOfValidationErrors--;
            }

            if (this.DataContext != null && this.DataContext is FormattedValueTelegramDetailsViewModel)
            {
                ((FormattedValueTelegramDetailsViewModel)this.DataContext).HasValidationErrors = this._numberOfValidationErrors > 0;
            }
        }

        /// <summary>
        /// Event handler when the control is loaded.
        /// </summary>
        /// <param name="sender">Sender of event.</param>
        /// <param name="e">The event arguments.</param>
        private void This_Loaded(object sender, RoutedEventArgs e)
        {
            // Render available options
            this.PopulateAvailableResults();

            // Render control character buttons
            this.LoadControlCharactersComponents();

            // Return when hosted in the Visual Studio designer, where no application is available.
            if (Application.Current == null)
            {
                return;
            }

            this.Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    // Initially validate all validation rules
                    ValidationHelper.IsValid(this);

                    // Initially set focus to the name text box
                    this.TextBoxName.Focus();

                    // Initially force to update all command bindings
                    BindingHelper.UpdateCommandBindings();
                }),
                DispatcherPriority.Background);
        }

        /// <summary>
        /// Builds and renderes all available parser properties.
        /// </summary>
        private void PopulateAvailableResults()
        {
            if (this.DataContext != null && this.DataContext is FormattedValueTelegramDetailsViewModel)
            {
                var telegram = (FormattedValueTelegramDetailsViewModel)this.DataContext;
                var parser = telegram.Telegram.Parser as DataLayer.Parsers.FormattedValue.FormattedValueTelegramParser;
                if (parser != null)
                {
                    if (parser.Properties != null)
                    {
                        foreach (var property in parser.Properties)
                        {
                            var button = new Button();
                            button.Style = Application.Current.Resources["Level2ButtonStyle"] as Style;
                            button.Content = property;
                            button.Tag = property;
                            button.MinWidth = 80;
                            button.Margin = new Thickness(2, 2, 0, 0);
                            button.Click += this.ResultButtonClickHandler;

                            this.WrapPanelResults.Children.Add(button);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Occurs when the placeholder button was clicked.
        /// </summary>
        /// <param name="sender">Sender of event.</param>
        /// <param name="e">The event arguments.</param>
        private void ResultButtonClickHandler(object sender, RoutedEventArgs e)
        {
            var textBox = this.TextBoxTelegramDefinition;
            // The caret position is read before Focus and before any text is replaced, because
            // both can move the caret.
            int startIndex = textBox.CaretIndex;

            // Give focus to the TextBoxTelegramDefinition, if the control character buttons are pressed (Focus would be directed to the control character button otherwise)
            this.TextBoxTelegramDefinition.Focus();

            // If there is a selection within the TextBox, remove it first, the new value will be inserted instead
            if (textBox.SelectionLength > 0)
            {
                // Removing the selection at the caret assumes that the caret sits at the start of
                // the selection.
                textBox.Text = textBox.Text.Remove(startIndex, textBox.SelectionLength);
            }

            var text = ((Button)sender).Tag.ToString();
            // The tag is inserted wrapped in brackets. For example, tag "Weight" inserted at index
            // 3 adds "[Weight]", which is 8 characters long.
            textBox.Text = textBox.Text.Insert(startIndex, string.Format("[{0}]", text));
            // The caret moves past the inserted text: start + the tag length + 2 for the brackets.
            // For "Weight" at 3, that gives 3 + 6 + 2 = 11.
            textBox.CaretIndex = (startIndex + textBox.SelectedText.Length) + text.Length + 2;
            textBox.SelectionLength = 0;

            // Scrolling to the caret's line keeps the insertion visible in the multi-line,
            // wrapping definition box.
            int row = textBox.GetLineIndexFromCharacterIndex(textBox.CaretIndex);
            textBox.ScrollToLine(row);
        }


        /// <summary>
        /// Renders all available control characters as buttons.
        /// </summary>
        private void LoadControlCharactersComponents()
        {
            foreach (Utils.ControlCharacter controlCharacter in Utils.ControlCharacter.Collection)
            {
                var button = new Button()
                {
                    Style = Application.Current.Resources["Level2ButtonStyle"] as Style,
                    Content = controlCharacter.Value.ToString(),
                    Tag = string.Format("{0}{1}", "CC:", controlCharacter.Value),
                    ToolTip = controlCharacter.Description,
                    MinWidth = 50,
                    Padding = new Thickness(),
                    Margin = new Thickness(2, 2, 0, 0)
                };

                button.Click += this.ResultButtonClickHandler;

                this.ControlCharsContainer.Children.Add(button);
            }
        }

        #endregion
    }
}
