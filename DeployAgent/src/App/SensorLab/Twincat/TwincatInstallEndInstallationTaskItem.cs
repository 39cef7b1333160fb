/*
 * Named step that ends the TwinCAT installation; the virtual COM driver item calls
 * RebootAndContinue with this name, and Execute does nothing.
 */
namespace DeployAgent.App.SensorLab.Twincat
{
    public class TwincatInstallEndInstallationTaskItem : TwincatTaskItem
    {
        internal const string NAME = "Twincat installation end";

        public TwincatInstallEndInstallationTaskItem(TwincatTask task) : base(task, NAME, "Ending TwinCAT installation") { }

        public override void Execute()
        {
        }
    }
}
