/*
 * Deletes every PlaceInputPreset row with PortNumber 6 from the MLGDB database by running sqlcmd
 * against the local SQL Express instance, but only when IsSensorlabSteelHardware returns true.
 */
using DeployAgent.Logging;

namespace DeployAgent.App.SensorLab.SensorlabSteel
{
    public class RemoveSerialWirelessCardFromHardwareTaskItem : SensorlabSteelTaskItem
    {
        public RemoveSerialWirelessCardFromHardwareTaskItem(SensorlabSteelTask task) : base(task, "Remove SerialWirelessCard2", "Remove the serial wireless card 2 in case of Sensorlab Steel hardware")
        {
        }

        public override bool ShouldRun()
        {
            return IsSensorlabSteelHardware();
        }
        public override void Execute()
        {
            try
            {
                MonitorProcess("sqlcmd.exe", "-S localhost\\sqlexpress -U mlgdb_user -P YOUR_DB_PASSWORD -Q \"USE [MLGDB] DELETE FROM PlaceInputPreset WHERE PortNumber = 6\"");
            }
            catch (System.Exception ex)
            {
                // Failures are logged at high priority and not rethrown, so a failed delete leaves
                // the presets in place without stopping the deployment.
                Logger.Instance.Log("Failure removing 'Wireless via Wireless 2' option from database: " + ex.Message, Priority.High, Severity.Error);
            }
        }
    }
}
