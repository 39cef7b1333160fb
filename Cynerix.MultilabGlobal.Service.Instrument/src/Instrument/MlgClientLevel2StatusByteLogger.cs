using System;
using System.Diagnostics;
using System.IO;
using Cynerix.iM2.Logging;
using Cynerix.MultilabGlobal.Clients.Classes;
using Cynerix.MultilabGlobal.Clients.Classes.Base;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.PreviewFeatures;

namespace Cynerix.MultilabGlobal.Service.Instrument.Instrument
{
    /// <summary>
    /// While the preview feature LogLevel2StatusByteChanges is on, writes every status word change
    /// sent to Level 2 as a row of Log/Level2StatusBytes.csv beside the service binaries.
    /// </summary>
    public class MlgClientLevel2StatusByteLogger : MlgClientInternal
    {
        /// <summary>
        /// Static, so every instance in the process writes the header and rows one at a time.
        /// </summary>
        private static readonly object FileLock = new object();

        public static string LogFile => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log", "Level2StatusBytes.csv");

        protected override void FillDelegate()
        {
            base.FillDelegate();

            // The handler receives all operations; RegisterInterest limits them to status word
            // changes, and HandleArgument still checks the type.
            this.MlgClientOperationsAll += new Operation(HandleArgument);
            this.RegisterInterest(typeof(MlgOperationArgumentStatusWordChanged));
        }

        private void HandleArgument(MlgOperationArgumentBase arg)
        {
            var status = arg as MlgOperationArgumentStatusWordChanged;
            // The feature is checked on every message, so switching it takes effect without a
            // restart.
            if (status == null || !PreviewFeatureManager.IsFeatureEnabled(Features.LogLevel2StatusByteChanges))
            {
                return;
            }

            try
            {
                lock (FileLock)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(LogFile));
                    // The header is written only when the file is new. The existence check and the
                    // write are inside the same lock.
                    if (!File.Exists(LogFile))
                    {
                        File.AppendAllText(LogFile, "Time;Place;StatusWord;ErrorByte;EvaluationByteChannel0;EvaluationByteChannel1;BathLevelEmfStatus;QuikTapStatus" + Environment.NewLine);
                    }

                    // Semicolon-separated. StatusWord is written as hyphenated hex pairs, for
                    // example bytes 1 and 160 give "01-A0". Each single byte is written as two hex
                    // digits, for example 10 gives "0A".
                    File.AppendAllText(LogFile, string.Join(";", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"), status.Place,
                        status.StatusWord == null ? string.Empty : BitConverter.ToString(status.StatusWord), status.ErrorByte.ToString("X2"),
                        status.EvaluationByteChannel0.ToString("X2"), status.EvaluationByteChannel1.ToString("X2"),
                        status.BathLevelEmfStatus.ToString("X2"), status.QuikTapStatus.ToString("X2")) + Environment.NewLine);
                }
            }
            catch (Exception e)
            {
                // A write failure is only logged as a warning, so message handling goes on.
                SyncLogger.LogError("MlgClientLevel2StatusByteLogger writing " + LogFile + " FAILED: " + e.Message, TraceEventType.Warning);
            }
        }
    }
}
