using Cynerix.MultilabGlobal.Service.General.Argument;
using System.ServiceModel;

namespace Cynerix.MultilabGlobal.Service.General.Interface
{
	/// <summary>
	/// Methods defined in this interface are available in the service.
	/// </summary>
	public interface IMlgClientCallbackHandler
	{
		/// <summary>
		/// Executes the received operation object.
		/// </summary>
		[OperationContract(IsOneWay = true)]
		void Excecute(MlgOperationArgumentBase operationArgument);
	}
}
