/*
 * Declares a three-step strategy contract, with each step given the same CeloxApplication instance
 * to act on.
 */
namespace Cynerix.MultilabGlobal.Service.CeloxApplication.BathLevelEmfStrategies
{
    using Cynerix.MultilabGlobal.Service.CeloxApplication.Application;

    internal interface IBathLevelEmfStrategy
    {
        void Initiate(CeloxApplication application);
        void Start(CeloxApplication application);
        void VerifyResults(CeloxApplication application);
    }
}
