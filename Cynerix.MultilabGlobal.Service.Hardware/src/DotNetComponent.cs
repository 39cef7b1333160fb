/*
 * Describes the .NET runtime as a component that is always installed and in use. It is operational
 * only on a runtime whose major version is at least 4, and its software version is the full
 * Environment.Version string.
 */
using System;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Hardware;
using HardwareComponent = Cynerix.MultilabGlobal.Service.General.Hardware.HardwareComponent;

namespace Cynerix.MultilabGlobal.Service.Hardware.Components {  
  [HardwareComponentDirective(Type = HardwareComponentType.DotNetFramework)]
  public class DotNetComponent : HardwareComponent {
    protected override InstallState GetInstallState() {
      return InstallState.Installed;
    }

    protected override OperationalState GetOperationalState() {
      // For example, version 4.0.30319.42000 has major version 4 and is therefore Operational.
      return (Environment.Version.Major < 4) ? OperationalState.NotSupported : OperationalState.Operational;
    }

    protected override bool GetInUse(SettingsDetails settings) {
      return true;
    }

    protected override string GetSoftwareVersion() {
      return Environment.Version.ToString();
    }
  }
}
