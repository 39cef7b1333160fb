/*
 * Holds the process-wide message box and on-screen keyboard providers behind properties guarded by
 * a lock on the Providers type. When its field is null, each getter lazily installs a default: the
 * WinForms message box or the no-op keyboard. Setting null therefore restores the default on the
 * next read.
 */
using Cynerix.MultilabGlobal.Service.General.Providers.Implementation;

namespace Cynerix.MultilabGlobal.Service.General.Providers
{
    public static class Providers
    {
        private static IMsgBoxProvider _msgBoxProvider;
        public static IMsgBoxProvider MsgBoxProvider
        {
            get
            {
                lock (typeof(Providers))
                {
                    // The null check, creation and assignment all happen inside the lock, so
                    // concurrent first reads share one instance.
                    return _msgBoxProvider ?? (_msgBoxProvider = new WinFormsMsgBoxProvider());
                }
            }
            set
            {
                lock (typeof (Providers))
                {
                    _msgBoxProvider = value;
                }
            }
        }

        private static IOskProvider _oskProvider;
        public static IOskProvider OskProvider
        {
            get
            {
                lock (typeof (Providers))
                {
                    return _oskProvider ?? (_oskProvider = new NullOskProvider());
                }
            }
            set
            {
                lock (typeof (Providers))
                {
                    _oskProvider = value;
                }
            }
        }
    }
}
