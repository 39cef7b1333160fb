using System;

namespace Cynerix.MultilabGlobal.Service.General.Probe
{
  /// <summary>
  /// Celox starts at 1, giving Temperature 2, CeloxSlac 3, Ddl 4 and Taptip 5. Unknown is pinned to
  /// 0 and NoProbe to 6, so EconOCarb follows as 7.
  /// </summary>
  [Serializable]
  public enum ProbeType 
  {
    Celox = 1,
    Temperature,
    CeloxSlac,
    Ddl,
    Taptip, 
    /// <summary>
    /// Unknown is 0, so an unset ProbeType field reads as Unknown.
    /// </summary>
    Unknown = 0,
    NoProbe = 6,
    /// <summary>
    /// A member added after EconOCarb would take 8 implicitly. Inserting one above it would shift
    /// EconOCarb.
    /// </summary>
    EconOCarb,
    /// <summary>The type a QuikTap start forces when no probe was detected.</summary>
    SoftwareTrigger = 8
  }
}
