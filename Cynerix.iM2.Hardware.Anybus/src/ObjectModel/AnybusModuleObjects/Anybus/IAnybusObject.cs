namespace Cynerix.iM2.Hardware.Anybus.ObjectModel.AnybusModuleObjects.Anybus
{
    /// <summary>
    /// Represents the Anybus object of the module.
    /// </summary>
    internal interface IAnybusObject : IObjectBase<IAnybusInstance>
    {
        /// <summary>
        /// Gets the instance of the Anybus object.
        /// </summary>
        /// <returns>The instance.</returns>
        IAnybusInstance GetInstance();
    }
}
