/*
 * Deletes the SerialMode row whose SerialModeId is 1 from the MLGDB database by running sqlcmd
 * against the local SQL Express instance, but only when IsSensorlabSteelHardware returns true.
 */
using DeployAgent.Logging;

namespace DeployAgent.App.SensorLab.SensorlabSteel
{
    public class RemoveSerialModeTtyFromHardwareTaskItem : SensorlabSteelTaskItem
    {
        public RemoveSerialModeTtyFromHardwareTaskItem(SensorlabSteelTask task) : base(task, "Remove SerialMode TTY", "Remove the serial mode TTY in case of Sensorlab Steel hardware")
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
                MonitorProcess("sqlcmd.exe", "-S localhost\\sqlexpress -U mlgdb_user -P YOUR_DB_PASSWORD -Q \"USE [MLGDB] delete from SerialMode where SerialModeId = 1\"");
            }
            catch (System.Exception ex)
            {
                // Any exception from the sqlcmd run is logged at high priority and swallowed, so
                // the deployment carries on with the row still present.
                Logger.Instance.Log("Failure removing 'SerialMode TTY' option from database: " + ex.Message, Priority.High, Severity.Error);
            }
        }
    }
}
