/*
 * Lance position outcomes; IsValid is 0, so an unset field reads valid.
 */
namespace Cynerix.MultilabGlobal.Service.General.State
{
  public enum LancePositionState
  {
    IsValid,
    NoEvaluation,
    Error
  }
}
