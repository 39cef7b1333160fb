using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Hardware;
using System.IO;

namespace Cynerix.MultilabGlobal.Service.Hardware.Components {  
  [HardwareComponentDirective(Type = HardwareComponentType.Touchscreen)]
  public class TouchscreenComponent : HardwareComponent {
    /// <summary>
    /// Installed when any of the three known touch driver executables exists.
    /// </summary>
    protected override InstallState GetInstallState() {
      return ( File.Exists(@"C:\Program Files\eGalaxTouch\xAuto4PtsCal.exe")
      || File.Exists(@"C:\Program Files\PenMount Windows Universal Driver\DMCCtrl.exe") || File.Exists(@"C:\Program Files\Touchkit\xAuto4PtsCal.exe")) 
        ? InstallState.Ok
        : InstallState.NotFound;
    }

    protected override OperationalState GetOperationalState() {
      // Operation mirrors installation; the driver process itself is not checked.
      if (GetInstallState() != InstallState.Ok) return OperationalState.Ko;
      return OperationalState.Ok;
    }

    protected override bool GetInUse(SettingsDetails settings) {
      return true;
    }
  }
}
