/*
 * Run mode: simulator is 0 and so the default, running 1.
 */
namespace Cynerix.MultilabGlobal.Service.General.Enums
{
    public enum RunMode
    {
        SimulatorMode = 0,
        RunningMode = 1
    }
}
