/*
 * Pairs a client GUID with the callback handler that the manager delivers operations to.
 */
using System;

using Cynerix.MultilabGlobal.Service.General.Interface;

namespace Cynerix.MultilabGlobal.Clients.Classes
{
  public class MlgClient
  {
    private IMlgClientCallbackHandler _clientInstance;
    public Guid UniqueClientGuid { get; set; }
    public IMlgClientCallbackHandler ClientInstance
    {
      get { return _clientInstance; }
      set { _clientInstance = value; }
    }
  }
}
