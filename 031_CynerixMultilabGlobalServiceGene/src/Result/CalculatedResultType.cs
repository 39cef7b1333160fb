using System;

namespace Cynerix.MultilabGlobal.Service.General.Result
{
  /// <summary>
  /// Implicit values 0 to 3 in declaration order. The type is serializable, so do not reorder.
  /// </summary>
  [Serializable]
  public enum CalculatedResultType
  {
    Oxygen,
    Carbon,
    Aluminium,
    UserDefined
  }
}
