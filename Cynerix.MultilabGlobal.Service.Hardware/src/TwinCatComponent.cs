/*
 * Reports on the TwinCAT runtime. Installation comes from the installed product list through the
 * base class, matched on ProductName. The software version comes from the system manager
 * executable and falls back to that product list. Operation follows the TwinCAT system service,
 * and the component is always in use.
 */
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Hardware;
using Cynerix.iM2.Logging;

using System;
using System.Diagnostics;
using System.ServiceProcess;


namespace Cynerix.MultilabGlobal.Service.Hardware.Components {
  [HardwareComponentDirective(Type = HardwareComponentType.TwinCat)]
  public class TwinCatComponent : TwinCatComponentBase {
    protected override string ProductName { get { return "TwinCAT"; } }

    protected override string GetSoftwareVersion() {
      try {
        // The spaces are removed after the commas are replaced, so a ProductVersion of "2, 11, 0,
        // 2248" becomes "2.11.0.2248". A missing file, or a null version, throws and falls back to
        // the base lookup.
        return FileVersionInfo.GetVersionInfo(@"C:\TwinCAT\Io\TCatSysManager.exe").ProductVersion.Replace(',', '.').Replace(" ", "");
      } catch {
        return base.GetSoftwareVersion();
      }
    }

    protected override OperationalState GetOperationalState() {
      try {
        var tcatService = new ServiceController("TwinCAT System Service");
        // Only Running counts as Ok; a missing service throws and is logged as Ko.
        return tcatService.Status == ServiceControllerStatus.Running
          ? OperationalState.Operational
          : OperationalState.NotOperational;
      } catch(Exception ex) {
				MlgLogger.Instance.WriteLogEntryAssync(ex,
                                                   "failure checking operationability of TwinCAT",
                                                   TraceEventType.Warning,  PriorityFilter.Error | PriorityFilter.Logfile);
				return OperationalState.NotOperational;
      }
    }

    protected override bool GetInUse(SettingsDetails settings) {
      return true;
    }
  }
}
