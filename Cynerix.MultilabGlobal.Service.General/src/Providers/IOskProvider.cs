using System.Windows;
using System.Windows.Forms;

namespace Cynerix.MultilabGlobal.Service.General.Providers
{
  /// <summary>
  /// Callers choose the overload matching their UI stack. The WinForms Form and WPF Window
  /// overloads are kept separate because the two types share no common base here.
  /// </summary>
  public interface IOskProvider
  {      
    /// <summary>
    /// Shows the OSK
    /// </summary>
    void Show();

    /// <summary>
    /// Shows the OSK for a special WinForms form
    /// </summary>
    /// <param name="form">WinForms form</param>
    void Show(Form form);

    /// <summary>
    /// Shows the OSK for a special WPF window
    /// </summary>
    /// <param name="window">WPF window</param>
    void Show(Window window);        

    /// <summary>
    /// Hides the OSK
    /// </summary>
    void Hide();             
  }
}
