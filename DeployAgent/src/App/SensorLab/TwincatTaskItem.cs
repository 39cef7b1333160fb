/*
 * Base class for TwinCAT task items that exposes the typed owning task and a helper that picks the
 * installer folder for the running OS.
 */
using System.IO;
using DeployAgent.Utils;
using Cynerix.MultilabGlobal.Service.General.Utils;

namespace DeployAgent.App.SensorLab
{
    public abstract class TwincatTaskItem : SensorLabTaskItem
    {
        protected TwincatTaskItem(TwincatTask task, string name, string description = null)
            : base(task, name, description)
        {
        }

        public new TwincatTask Task { get { return base.Task as TwincatTask; } }

        /// <summary>
        /// For example, on Windows 10 "a.bat" gives C:\MLG\Installers\TwinCAT\Win10\a.bat; every
        /// other OS uses the Win7 folder instead.
        /// </summary>
        internal string GetTwincatFile(string fileName)
        {
            string subFolder = OSHelper.IsWindows10() ? "Win10" : "Win7";
            return Path.Combine(SensorLabPackage.DIR_INSTALLERS, TwincatTask.FOLDER_TWINCAT, subFolder, fileName);
        }
    }
}
