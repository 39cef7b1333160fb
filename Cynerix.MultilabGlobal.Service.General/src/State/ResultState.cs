/*
 * Result outcomes numbered 1 to 4, with Unkown at -1; 0 has no name.
 */
using System;

namespace Cynerix.MultilabGlobal.Service.General.State
{
  [Serializable]
  public enum ResultState
  {
    Valid = 1,
    ConditionNotSatisfied = 2,
    Error = 3,
    NoCalculation = 4,
    Unkown = -1
  }
}
