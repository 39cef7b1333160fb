/*
 * Holds fixed install paths of three touchscreen driver tools; the last two share one executable
 * name in different folders.
 */
namespace Cynerix.MultilabGlobal.Service.General.Utils
{
  public static class TouchScreenDrivers
  {
    public const string PATH_TOUCHSCREEN_DRIVER_DMCCTRL = @"C:\Program Files\PenMount Windows Universal Driver\DMCCtrl.exe";
    public const string PATH_TOUCHSCREEN_DRIVER_AUTO4PTSCAL = @"C:\Program Files\eGalaxTouch\xAuto4PtsCal.exe";
    public const string PATH_TOUCHSCREEN_DRIVER_TOUCHKIT = @"C:\Program Files\Touchkit\xAuto4PtsCal.exe";
  }
}
