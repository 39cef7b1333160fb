namespace Cynerix.iM2.Hardware.Anybus.ObjectModel
{
    /// <summary>
    /// Represents an object that holds instances.
    /// </summary>
    internal interface IObjectBase : IInstanceBase
    {
        /// <summary>
        /// Gets the id of the object.
        /// </summary>
        ObjectId ObjectId { get; }

        /// <summary>
        /// Gets an instance of the object.
        /// </summary>
        /// <param name="instanceId">The id of the instance.</param>
        /// <returns>The instance.</returns>
        IInstanceBase GetInstance(ushort instanceId);

        /// <summary>
        /// Determines whether the object holds the instance.
        /// </summary>
        /// <param name="commandInstanceId">The id of the instance.</param>
        /// <returns><c>true</c> if the instance exists.</returns>
        bool HasInstance(ushort commandInstanceId);
    }

    /// <summary>
    /// Represents an object that holds instances of a specific type.
    /// </summary>
    /// <typeparam name="TInstance">The type of the instances.</typeparam>
    internal interface IObjectBase<TInstance> : IObjectBase where TInstance : IInstanceBase
    {
        /// <summary>
        /// Gets an instance of the object.
        /// </summary>
        /// <param name="instanceId">The id of the instance.</param>
        /// <returns>The instance.</returns>
        new TInstance GetInstance(ushort instanceId);
    }
}
