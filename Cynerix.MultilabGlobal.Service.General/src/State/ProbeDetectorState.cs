/*
 * NoProbe is 0, so an unset detector state reads as no probe.
 */
namespace Cynerix.MultilabGlobal.Service.General.State
{
  public enum ProbeDetectorState
  {
    NoProbe,
    Probe
  }
}
