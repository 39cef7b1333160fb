/*
 * Contract for types that set up an InterceptionSink through Configurate.
 */
using Cynerix.MultilabGlobal.Service.General.Aspects.Interception;

namespace Cynerix.MultilabGlobal.Service.General.Aspects
{
    public interface IInterceptorConfigurator
    {
        void Configurate( InterceptionSink sink );
    }
}
