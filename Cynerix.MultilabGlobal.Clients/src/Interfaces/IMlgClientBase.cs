using System;
using System.Collections.Generic;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.Interface;

namespace Cynerix.MultilabGlobal.Clients.Interfaces
{
  /// <summary>
  /// A client of the measurement service: registers itself with its interests and sends
  /// operation arguments to the service.
  /// </summary>
  public interface IMlgClientBase
  {
    event Action ConnectionLost;
    void Register();
    void Unregister();
    void Execute(MlgOperationArgumentBase operationArgument);
    Guid UniqueClientGuid { get; }
    List<string> ClientInterests { get; }
    IMeasurementContract ServiceConnection { get; }
  }
}
