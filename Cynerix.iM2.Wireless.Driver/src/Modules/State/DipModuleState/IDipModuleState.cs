/*
 * Declares the accept, reject and soft-restart operations of a dip module state.
 */
namespace Cynerix.iM2.Wireless.Driver.Modules.State.DipModuleState
{
    internal interface IDipModuleState
    {
        void Accept();
        void Reject();
        void SoftRestart();
    }
}
