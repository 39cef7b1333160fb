namespace Cynerix.MultilabGlobal.Wpf.Client.View.Base
{
    public delegate void OnPageClosed(object sender);

    /// <summary>
    /// A page shown like a dialog: ClosePage sets PageDialogResult and raises On_PageClose.
    /// </summary>
    public interface IPageBase
    {
        event OnPageClosed On_PageClose;

        bool PageDialogResult { get; set; }

        void ClosePage(bool pageDialogResult);
    }
}
