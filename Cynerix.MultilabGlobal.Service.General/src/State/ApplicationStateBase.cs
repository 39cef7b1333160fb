namespace Cynerix.MultilabGlobal.Service.General.State
{
    /// <summary>
    /// ApplicationStateBase base class
    /// </summary>
    public abstract class ApplicationStateBase
    {
    }
}
