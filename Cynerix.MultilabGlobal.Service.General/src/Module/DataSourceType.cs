/*
 * Names eleven data source kinds; Default is 0 and Unknown is 1.
 */
namespace Cynerix.MultilabGlobal.Service.General.Module
{
  public enum DataSourceType
  {
    Default,
    Unknown,
    Wired,
    QubeT,
    WirelessSteel,
    QubeO,
    QubeL,
    QubeE,
    RedModule,
    GreyModule,
    AmbientQube
  }
}
