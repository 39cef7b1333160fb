/*
 * States stored as short, numbered implicitly from Invalid at 0 to Maxstates at 17, which equals
 * the number of states before it.
 */
namespace Cynerix.MultilabGlobal.Service.General.Enums
{
   public enum AdsState:short
    {
        Invalid,
        Idle,
        Reset,
        Init,
        Start,
        Run,
        Stop,
        SaveConfig,
        LoadConfig,
        PowerFailure,
        PowerGood,
        Error,
        Shutdown,
        Suspend,
        Resume,
        Config,
        Reconfig,
        Maxstates,
    }
}
