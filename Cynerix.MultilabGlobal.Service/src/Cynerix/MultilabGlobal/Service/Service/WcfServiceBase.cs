/*
 * Abstract base class whose instances are context-bound objects, marked Interceptable with
 * InterceptionConfigurator as its configurator type.
 */
using System;
using Cynerix.MultilabGlobal.Service.General.Aspects;
using Cynerix.MultilabGlobal.Service.General.Aspects.Interception;


namespace Cynerix.MultilabGlobal.Service.Service
{
    [Interceptable(typeof (InterceptionConfigurator))]
    public abstract class WcfServiceBase : ContextBoundObject
    {
        #region Construction

        /// <summary>
        /// Protected and empty, so only derived classes construct it and it adds no setup.
        /// </summary>
        protected WcfServiceBase()
        {
        }

        #endregion

    }
}
