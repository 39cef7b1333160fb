using System.Windows.Controls;
using Cynerix.MultilabGlobal.Wpf.Client.View.Base;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;

namespace Cynerix.MultilabGlobal.Wpf.Client.View.Mockup
{
    /// <summary>
    /// Interaction logic for PageParameterList.xaml
    /// </summary>
    public partial class PageParameterList : Page, IPageBase
    {
        /// <summary>
        /// The owner model is passed to the view model as is; this page keeps no reference to it.
        /// </summary>
        public PageParameterList(object ownerModel)
        {
            InitializeComponent();
            DataContext = new ViewModelParameterList(ownerModel);
        }

        #region Implementation of IPage

        /// <summary>
        /// Occurs when [on page close].
        /// </summary>
        public event OnPageClosed On_PageClose;

        /// <summary>
        /// Closes the page.
        /// </summary>
        /// <param name="pageDialogResult"></param>
        public void ClosePage(bool pageDialogResult)
        {
            // The result is set before the event is raised, so subscribers read the final value.
            PageDialogResult = pageDialogResult;
            On_PageClose(this);
        }

        /// <summary>
        /// Used to notice the PageBase that this content is finished and needs to close
        /// </summary>
        public bool PageDialogResult { get; set; }
        #endregion
    }
}
