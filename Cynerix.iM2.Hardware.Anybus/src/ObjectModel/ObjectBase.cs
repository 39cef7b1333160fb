/*
 * Base class for objects that are also their own instance 0 and hold a table of their instances.
 * The constructor registers the object under key 0, and subclasses add further instances in their
 * own constructors. HasInstance and both GetInstance overloads read that table. A missing id makes
 * GetInstance throw KeyNotFoundException, so callers check HasInstance first, as ModuleObjects
 * does.
 */
using System.Collections.Generic;
using Cynerix.iM2.Hardware.Anybus.Message;

namespace Cynerix.iM2.Hardware.Anybus.ObjectModel
{
    /// <inheritdoc cref="IObjectBase{TInstance}" />
    internal abstract class ObjectBase<TInstance> : InstanceBase, IObjectBase<TInstance> where TInstance : IInstanceBase
    {
        #region Implementation of IObjectBase

        /// <inheritdoc />
        public ObjectId ObjectId { get; }

        /// <inheritdoc />
        IInstanceBase IObjectBase.GetInstance(ushort instanceId) =>
            Instances[instanceId];
        #endregion

        /// <summary>
        /// Defines all valid instances.
        /// </summary>
        /// <value>The instance collection.</value>
        protected Dictionary<ushort, IInstanceBase> Instances { get; }

        /// <summary>
        /// Parent is passed as null because a constructor initializer cannot refer to this, so it
        /// is set in the body right after.
        /// </summary>
        protected ObjectBase(ObjectId objectId) : base(instanceId: 0, parent: null)
        {
            Parent = this;
            ObjectId = objectId;
            // InstanceId is 0 from the base call. Adding the self entry means every object's table
            // has at least one key.
            Instances = new Dictionary<ushort, IInstanceBase> { { InstanceId, this } };
        }

        /// <inheritdoc />
        public bool HasInstance(ushort instanceId) => Instances.ContainsKey(instanceId);

        /// <inheritdoc />
        public TInstance GetInstance(ushort instanceId) =>
            (TInstance)Instances[instanceId];
    }
}
