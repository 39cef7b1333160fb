using System.Collections.Concurrent;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.SystemManagement;

namespace Cynerix.MultilabGlobal.Clients.Classes
{
  /// <summary>
  /// Latest state of the system components reported through the client manager; the cold
  /// junction state is kept per place.
  /// </summary>
  public class SystemComponentStateManager
  {
    private static readonly SystemComponentStateManager _current = new SystemComponentStateManager();
    private readonly ConcurrentDictionary<Places, SystemComponentState> _cjStates = new ConcurrentDictionary<Places, SystemComponentState>();

    public static SystemComponentStateManager Current
    {
      get { return _current; }
    }

    public void ProcessComponentStateChange(MlgOperationArgumentSystemComponentStateUpdate update)
    {
      var cjc = update?.Component as Service.General.SystemManagement.ActualComponents.CJC;
      if (cjc != null)
      {
        _cjStates[cjc.StronglyTypedAbstractComponent().Place] = cjc.State;
      }
    }

    /// <summary>
    /// Undefined until a state for the place has been reported.
    /// </summary>
    public SystemComponentState GetCjState(Places place)
    {
      SystemComponentState state;
      return _cjStates.TryGetValue(place, out state) ? state : SystemComponentState.Undefined;
    }
  }
}
