/*
 * Handlers for error operations that client classes take from the service.
 */
using Cynerix.MultilabGlobal.Service.General.Argument;

namespace Cynerix.MultilabGlobal.Clients.Interfaces
{
  public interface IMlgClientOperationsAll
  {
    void ErrorRequested(MlgOperationArgumentBase operationarg);
    void ErrorReceived(MlgOperationArgumentBase operationarg);
  }
}
