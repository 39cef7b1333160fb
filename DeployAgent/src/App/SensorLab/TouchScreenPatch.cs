/*
 * Package named SensorLab that starts with no tasks, so unless tasks are added through Tasks,
 * running it only raises start and stop events.
 */
namespace DeployAgent.App.SensorLab
{
    public sealed class TouchScreenPatch : DeployAgent.Core.Package
    {
        public TouchScreenPatch()
            : base("SensorLab", "Installing touch screen patch on iM² Sensor Lab™")
        {
        }
    }
}
