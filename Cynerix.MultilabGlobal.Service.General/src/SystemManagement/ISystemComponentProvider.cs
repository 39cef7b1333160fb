namespace Cynerix.MultilabGlobal.Service.General.SystemManagement
{
    /// <summary>
    /// An actual component that stands for an abstract component of type T; see
    /// ISystemComponentProviderExtension.StronglyTypedAbstractComponent.
    /// </summary>
    public interface ISystemComponentProvider<T> where T : AbstractSystemComponent
    {
    }
}
