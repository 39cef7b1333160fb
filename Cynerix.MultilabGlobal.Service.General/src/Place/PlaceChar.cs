/*
 * Maps place letters A and B to 0 and 1, with -1 for none.
 */
namespace Cynerix.MultilabGlobal.Service.General.Place
{
  public enum PlaceChar
  {
    NoWirelessChar = -1,
    A,
    B
  }
}
