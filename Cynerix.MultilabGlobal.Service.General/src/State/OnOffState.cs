/*
 * Four output states; On is 0, so a default value reads as On.
 */
namespace Cynerix.MultilabGlobal.Service.General.State
{
  public enum OnOffState
  {
    On,
    Off,
    UnChanged,
    Blinking
  }
}
