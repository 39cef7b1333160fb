/*
 * Builds the product-compatibility task of a sensor lab package as a fixed, ordered list of items,
 * and gives those items a typed way back to their owning task. The order is: the TwinCAT check,
 * the make-unfinal steps, .NET 4 and SQL Express 2012 checks, firewall rules, disabled Windows
 * features, keyboard, password and timezone settings, then verification. The two
 * OSHelper.IsWindows10 checks each pick one of two item classes.
 */
using DeployAgent.App.SensorLab.Compatibility;
using DeployAgent.Utils;
using Cynerix.MultilabGlobal.Service.General.Utils;

namespace DeployAgent.App.SensorLab
{
    public class CompatibilityTask : SensorLabTask
	{
		public CompatibilityTask(SensorLabPackage package)
			: base(package, "Compatibility", "Product compatibility")
		{
			// Items run in insertion order and a failing item stops the rest. The OS-specific
			// variants are chosen once, when the task is built.
			TaskItems.Add(new CompatibilityWindowsTwinCatTaskItem(this));
			if (OSHelper.IsWindows10())
			{
				TaskItems.Add(new CompatibilityMakeUnfinalWin10TaskItem(this));
			}
			else
			{
				TaskItems.Add(new CompatibilityMakeUnfinalTaskItem(this));
			}
			// The end item is added on both OS branches, after whichever make-unfinal item was
			// chosen.
			TaskItems.Add(new CompatibilityMakeUnfinalEndTaskItem(this));
			TaskItems.Add(new CompatibilityVerifyDotnet4InstalledTaskItem(this));
			TaskItems.Add(new CompatibilityVerifySqlExpress2012InstalledTaskItem(this));
			TaskItems.Add(new CompatibilityAuthorizeSqlExpress2012FirewallTaskItem(this));
			TaskItems.Add(new CompatibilityAuthorizeModbusTCPFirewallTaskItem(this));
			TaskItems.Add(new CompatibilityAuthorizeEthernetIPFirewallTaskItem(this));
            TaskItems.Add(new CompatibilityDisableWindowsUpdateServiceTaskItem(this));
            TaskItems.Add(new CompatibilityDisableStickyKeysTaskItem(this));
            TaskItems.Add(new CompatibilityDisableWindowsErrorReportingTaskItem(this));
            TaskItems.Add(new CompatibilityInstallKeyboardLanguagesTaskItem(this));
            if (OSHelper.IsWindows10())
			{
				TaskItems.Add(new CompatibilityPasswordPolicyTaskItemWin10(this));
			}
			else
			{
				TaskItems.Add(new CompatibilityPasswordPolicyTaskItem(this));
			}
			TaskItems.Add(new CompatibilityTimezoneTaskItem(this));

			// Verification and validation come last, after every setting above has been applied.
			TaskItems.Add(new CompatibilityVerifyInstalledTaskItem(this));
			
			TaskItems.Add(new CompatibilityValidateInstallingTaskItem(this));
		}
	}

	public abstract class CompatibilityTaskItem : SensorLabTaskItem
	{
		protected CompatibilityTaskItem(CompatibilityTask task, string name, string description = null)
			: base(task, name, description)
		{
		}

		/// <summary>
		/// Because this property hides rather than overrides the base one, code that holds the item
		/// as a SensorLabTaskItem still sees the base-typed Task.
		/// </summary>
		public new CompatibilityTask Task
		{
			// The "as" cast returns null instead of throwing when the owner is not a
			// CompatibilityTask.
			get { return base.Task as CompatibilityTask; }
		}
	}
}
