/*
 * Sample temperature states: Valid 0, overrange 1, underrange -1, NoCJC 2.
 */
using System;

namespace Cynerix.MultilabGlobal.Service.General.State
{
  [Serializable]
  public enum TmpSampleState
  {
    Valid,
    TemperatureOverrange,
    TemperatureUnderrange = -1,
    NoCJC = 2
  }
}
