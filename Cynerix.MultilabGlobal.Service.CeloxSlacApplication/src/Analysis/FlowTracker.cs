/*
 * Base for the trackers that each fill one part of a shared Flow from incoming samples; the Flow
 * is fixed at construction.
 */
using Cynerix.MultilabGlobal.Service.General.Component;
using Cynerix.MultilabGlobal.Service.General.Exception;
using Cynerix.MultilabGlobal.Service.General.Sample;

namespace Cynerix.MultilabGlobal.Service.CeloxSlacApplication.Analysis
{
    internal abstract class FlowTracker : ComponentBase
    {
        #region Properties

        public Flow Flow { get; private set; }

        #endregion

        #region Constructor

        protected FlowTracker(Flow flow) : base()
        {
            Flow = flow;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Throws NotProperlyInitializedException when the tracker was constructed with a null
        /// Flow.
        /// </summary>
        protected override void Initialize()
        {
            if (null == Flow)
            {
                throw new NotProperlyInitializedException("Flow must be set");
            }
        }

        #endregion
    }
}
