/*
 * Changes the ADS-based component so that its install state and software version come from the
 * installed products list, matched against ProductName. The operational state and hardware version
 * are still read over ADS by the base class.
 */
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Hardware;
using Cynerix.MultilabGlobal.Service.General.Utils;

using System;
using System.Linq;
using System.ServiceProcess;
using Cynerix.iM2.Logging;


namespace Cynerix.MultilabGlobal.Service.Hardware.Components {  
  public abstract class TwinCatComponentBase : AdsComponentBase {
    protected abstract string ProductName { get; }

    protected override InstallState GetInstallState() {
      // Any installed product whose display name equals ProductName, ignoring case, counts as
      // installed.
      if (ProductManager.FindProducts().Any(x => String.Equals(ProductName, x.DisplayName, StringComparison.OrdinalIgnoreCase))) {
        return InstallState.Installed;
      }
      return InstallState.NotInstalled;
    }

    /// <summary>
    /// Prefers an exact display name match, then a case-insensitive one, then any name containing
    /// ProductName. If none is found, reading DisplayVersion throws and the catch returns an empty
    /// string.
    /// </summary>
    protected override string GetSoftwareVersion() {
      try {
        var products = ProductManager.FindProductsByDisplayName(ProductName);
        var product = products.FirstOrDefault(p => string.Equals(p.DisplayName, ProductName));
        if(product == null) {
  			  product = products.FirstOrDefault(p => string.Equals(p.DisplayName, ProductName, StringComparison.OrdinalIgnoreCase));
        }
        if(product == null) {
  			  product = products.FirstOrDefault(p => p.DisplayName.Contains(ProductName));
        }
				return product.DisplayVersion;
      }
      catch {
        return string.Empty;
      }
    }
  }
}
