/*
 * Dialog window for PDF printing, whose view model is built from the search model and also serves
 * as its data context.
 */
using System.Windows;
using Cynerix.MultilabGlobal.Wpf.Client.Model;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Printing
{
    /// <summary>
    /// Interaktionslogik für PrintPdfWindow.xaml
    /// </summary>
    public partial class PrintPdfWindow : Window
    {
        public PrintPdfWindow(ModelSearch searchModel)
        {
            InitializeComponent();

            this.DataContext = this.ViewModel = new ViewModelPrintPdf(searchModel);

            // When the view model raises Closed, its result becomes DialogResult unless one is
            // already set, which closes the dialog.
            this.ViewModel.Closed += (r) =>
            {
                if (!DialogResult.HasValue) DialogResult = r;
            };
        }

        public ViewModelPrintPdf ViewModel { get; set; }
    }
}
