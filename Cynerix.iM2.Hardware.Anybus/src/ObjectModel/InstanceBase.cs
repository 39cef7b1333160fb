using Cynerix.iM2.Hardware.Anybus.Message;

namespace Cynerix.iM2.Hardware.Anybus.ObjectModel
{
    /// <summary>
    /// Represents the baseclass for all instances, to provide some functionality.
    /// </summary>
    internal abstract class InstanceBase : IInstanceBase
    {
        /// <summary>
        /// Gets the parent.
        /// </summary>
        public IObjectBase Parent { get; protected set; }

        /// <summary>
        /// Gets the instance identifier.
        /// </summary>
        public ushort InstanceId { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="InstanceBase" /> class.
        /// </summary>
        /// <param name="instanceId">The instance identifier.</param>
        /// <param name="parent">The parent.</param>
        protected InstanceBase(ushort instanceId, IObjectBase parent)
        {
            InstanceId = instanceId;
            Parent = parent;
        }

        /// <summary>
        /// Creates an object command for an instance.
        /// </summary>
        /// <param name="commandCode">The command code.</param>
        /// <param name="commandExtension">The command extension.</param>
        /// <returns>
        /// An object command.
        /// </returns>
        private ObjectCommand CreateObjectCommand(byte commandCode, ushort commandExtension)
        {
            return new ObjectCommand(Parent.ObjectId, InstanceId, commandCode, commandExtension);
        }

        private ObjectMessage CreateObjectMessage(byte commandCode, ushort commandExtension, ObjectMessageType type, byte[] data = null)
        {
            return new ObjectMessage(CreateObjectCommand(commandCode, commandExtension), type, false, data);
        }

        /// <summary>
        /// Builds a request message with no error flag. The data is optional.
        /// </summary>
        protected ObjectMessage CreateCommand(byte commandCode, ushort commandExtension, byte[] data = null)
        {
            return CreateObjectMessage(commandCode, commandExtension, ObjectMessageType.Command, data);
        }

        protected ObjectMessage CreateResponse(byte commandCode, ushort commandExtension, byte[] data = null)
        {
            return CreateObjectMessage(commandCode, commandExtension, ObjectMessageType.Response, data);
        }

        /// <summary>
        /// Gets the response message on a specific Get_ Command. This is only valid for object instances, which have a 1:1 relation to their value. E.g. the "Ip-Address" instance has one instance id and response to the "Get_Attribute" command.
        /// </summary>
        /// <param name="commandCode">The command code of the response.</param>
        /// <param name="commandExtension">The command extension of the response.</param>
        /// <param name="msgData">The message data.</param>
        /// <returns>The response message.</returns>
        public virtual IObjectMessage GetResponse(byte commandCode, ushort commandExtension, byte[] msgData)
        {
            var command = new ObjectCommand(Parent.ObjectId, InstanceId, commandCode, commandExtension);
            return new ObjectMessage(command, ObjectMessageType.Response, false, null);
        }

        protected ObjectMessage CreateNotSupportedResponse(byte commandCode, ushort commandExtension)
        {
            // Unsupported commands are reported as the InvalidCmdExt0 error.
            return CreateErrorResponse(commandCode, commandExtension, CommandErrorCode.InvalidCmdExt0);
        }

        protected ObjectMessage CreateErrorResponse(byte commandCode, ushort commandExtension, CommandErrorCode error)
        {
            // The error response carries the error code as its only data byte, with the error flag
            // set.
            return new ObjectMessage(CreateObjectCommand(commandCode, commandExtension), ObjectMessageType.Response, true, new byte[] { (byte)error });
        }
    }
}
