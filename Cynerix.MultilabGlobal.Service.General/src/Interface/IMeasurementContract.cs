using Cynerix.MultilabGlobal.Service.General.Argument;
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace Cynerix.MultilabGlobal.Service.General.Interface
{
	/// <summary>
	/// Methods defined in this interface are available to the clients.
	/// </summary>
	[ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(IMlgClientCallbackHandler), Namespace = ("urn:cynerix:draritor:multilab-global:schemas:contract"))]
	public interface IMeasurementContract
	{
		/// <summary>
		/// Register a client and specify its interests.
		/// </summary>
		/// <param name="uniqueClientGuid">The GUID of the client.</param>
		/// <param name="interests">The list of interests (channels to which the client listens).</param>
		[OperationContract(IsOneWay = true)]
		void Register(Guid uniqueClientGuid, List<string> interests);

		/// <summary>
		/// Unregister a client.
		/// </summary>
		[OperationContract(IsOneWay = true)]
		void UnRegister(Guid uniqueClientGuid);

		/// <summary>
		/// Executes an <see cref="MlgOperationArgumentBase"/> through the PLC API.
		/// </summary>
		/// <param name="operationArg">The object used to be sent directly to the PLC.</param>
		[OperationContract(IsOneWay = true)]
		void Execute(MlgOperationArgumentBase operationArg);
	}
}
