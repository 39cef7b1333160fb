/*
 * Two component states; Active is 0, so an unset value reads Active.
 */
namespace Cynerix.MultilabGlobal.Service.General.State
{
  public enum ComponentState
  {
    Active,
    Inactive
  }
}
