/*
 * Handler for signal-lamp operations that automation clients receive.
 */
using Cynerix.MultilabGlobal.Service.General.Argument;

namespace Cynerix.MultilabGlobal.Clients.Interfaces
{
  public interface IMlgClientOperationsAutomation
  {
    void SignalLampsReceived(MlgOperationArgumentBase operationarg);
  }
}
