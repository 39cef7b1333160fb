/*
 * Decides the touch screen driver state from files on disk alone. It counts as installed when a
 * known driver executable exists, as operational exactly when installed, and as in use whatever
 * the settings hold.
 */
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Hardware;
using HardwareComponent = Cynerix.MultilabGlobal.Service.General.Hardware.HardwareComponent;
using System.IO;

namespace Cynerix.MultilabGlobal.Service.Hardware.Components {  
  [HardwareComponentDirective(Type = HardwareComponentType.TouchScreenDriver)]
  public class TouchscreenComponent : HardwareComponent {
    /// <summary>
    /// Installed when any of the three known touch driver executables exists.
    /// </summary>
    protected override InstallState GetInstallState() {
      // The paths are checked on every call, and a driver installed outside these fixed locations
      // reports NotInstalled.
      return ( File.Exists(@"C:\Program Files\eGalaxTouch\xAuto4PtsCal.exe")
      || File.Exists(@"C:\Program Files\PenMount Windows Universal Driver\DMCCtrl.exe") || File.Exists(@"C:\Program Files\Touchkit\xAuto4PtsCal.exe")) 
        ? InstallState.Installed
        : InstallState.NotInstalled;
    }

    protected override OperationalState GetOperationalState() {
      // Operation mirrors installation; the driver process itself is not checked.
      if (GetInstallState() != InstallState.Installed) return OperationalState.NotOperational;
      return OperationalState.Operational;
    }

    /// <summary>
    /// The settings are not read, so the driver counts as in use in every configuration.
    /// </summary>
    protected override bool GetInUse(SettingsDetails settings) {
      return true;
    }
  }
}
