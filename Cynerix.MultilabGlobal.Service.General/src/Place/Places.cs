namespace Cynerix.MultilabGlobal.Service.General.Place
{
  /// <summary>
  /// Place1 and Place2 are 0 and 1. Value 3 is unassigned, so a cast from it gives an unnamed
  /// value.
  /// </summary>
  public enum Places : int
  {
    Place1 = 0,
    Place2 = 1,
    /// <summary>
    /// Every place (a Level2 request that names no single place).
    /// </summary>
    All = 2,
    /// <summary>
    /// Undefined is fixed at 4 rather than following Place2. Keep it when adding places.
    /// </summary>
    Undefined = 4,
    Simulation = 255 // Simulation does not exist on devices, add this due to simulator mode
  }
}
