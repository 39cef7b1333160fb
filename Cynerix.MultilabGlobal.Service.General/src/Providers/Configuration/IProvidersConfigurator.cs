namespace Cynerix.MultilabGlobal.Service.General.Providers.Configuration
{
  /// <summary>
  /// Single entry point meant to set up all providers before they are used.
  /// </summary>
  public interface IProvidersConfigurator
  {
    /// <summary>
    /// Configurates all providers
    /// </summary>
    void Configurate();
  }
}
