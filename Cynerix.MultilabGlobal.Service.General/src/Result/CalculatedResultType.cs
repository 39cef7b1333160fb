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
    UserDefined,
    /// <summary>A calculated value the user overwrote; the export puts it before the calculated one.</summary>
    OVERWRITTEN = 4
  }
}
