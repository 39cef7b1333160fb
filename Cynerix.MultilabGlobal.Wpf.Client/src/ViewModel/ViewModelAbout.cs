using System.Reflection;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel.Base;

namespace Cynerix.MultilabGlobal.Wpf.Client.ViewModel
{
    /// <summary>The about page: the client's version and the service's.</summary>
    public class ViewModelAbout : ViewModelBase
    {
        public ViewModelAbout()
        {
            // The executing assembly is the client's, so this is its four-part version, e.g.
            // 1.2.3.4.
            ClientVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            ServerVersion = Utils.GetServerDisplayVersion();
        }

        public string ClientVersion { get; private set; }

        public string ServerVersion { get; private set; }
    }
}
