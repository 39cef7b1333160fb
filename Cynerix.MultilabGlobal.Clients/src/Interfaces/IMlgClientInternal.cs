namespace Cynerix.MultilabGlobal.Clients.Interfaces
{
  /// <summary>
  /// Marks a client that runs inside the service; the client manager calls it directly instead
  /// of through a queued remote channel.
  /// </summary>
  public interface IMlgClientInternal
  {
  }
}
