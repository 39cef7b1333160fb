/*
 * Base class for client models that captures a synchronization context when the model is created,
 * then runs an overridable initialization hook from its constructor.
 */
using Cynerix.iM2.Localization;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Threading;

namespace Cynerix.MultilabGlobal.Wpf.Client.Model.Base
{
    public class ModelBase : DataEntityBase
    {
        private SynchronizationContext _context;

        public SynchronizationContext Context
        {
            get { return _context; }
        }

        protected virtual void InitializeModel()
        {
            
        }

        public ModelBase()
        {
            // Without a current context on the creating thread, a new dispatcher context is
            // created instead, so Context is never null.
            _context = SynchronizationContext.Current ?? new DispatcherSynchronizationContext();
            // Runs before any derived constructor body, so overrides see only field initializer
            // values.
            InitializeModel();
        }
    }
}
