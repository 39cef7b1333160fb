/*
 * Tells wired from wireless places; Wired is 0, the default value.
 */
namespace Cynerix.MultilabGlobal.Service.General.Place
{
  public enum PlaceType
  {
    Wired,
    Wireless
  }
}
