/*
 * Three recorder phases, numbered 0 to 2 in declared order.
 */
namespace Cynerix.MultilabGlobal.Service.General.State
{
  public enum MeasurementRecorderState
  {
    PreBuffering,
    Recording,
    PostBuffering
  }
}
