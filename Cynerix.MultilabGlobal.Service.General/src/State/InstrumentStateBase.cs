namespace Cynerix.MultilabGlobal.Service.General.State
{
    /// <summary>
    /// InstrumentStateBase base class
    /// </summary>
    public abstract class InstrumentStateBase
    {
    }
}
