/*
 * Provides the base for level-2 senders. Send packs its arguments into a tuple and queues them on
 * a per-instance WorkerThread, where the overridable ExecuteSend does the actual output; its
 * ActionResult comes back through QueueUserWorkItemSynced. The other virtual hooks return
 * NotApplicable or Done by default, so a subclass overrides only the events it handles. ShouldSend
 * is a helper that subclasses can call to decide, from the output settings and the place's
 * telegram state, whether a telegram goes out, and to log the reasons when it does not.
 */
using Cynerix.MultilabGlobal.Ads.EventsArgs;
using Cynerix.MultilabGlobal.Service.General;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.iM2.Logging;
using Cynerix.MultilabGlobal.Telegrams.Data;
using System.Dynamic;
using System;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Service.General.Place;
using System.Text;
using Cynerix.MultilabGlobal.Clients.Classes;
using Cynerix.MultilabGlobal.Service.General.Enums;

namespace Cynerix.MultilabGlobal.Clients.InternalClients
{
    public abstract class MlgClientLevel2SenderBase
    {
        /// <summary>
        /// Created and started in the constructor; StopAll clears the sends still queued on it.
        /// </summary>
        private WorkerThread _sendThread;

        public MlgClientLevel2SenderBase()
        {
            // The thread name combines the concrete type name with a new GUID, so two instances of
            // the same sender get distinct names.
            _sendThread = new WorkerThread(GetType().Name + Guid.NewGuid().ToString());
            _sendThread.EmptyQueueOnDisposal = true;
            _sendThread.Start();
        }

        public enum ActionResult { Done, Failed, NotApplicable }

        public virtual ActionResult ConfigPort(MlgOperationArgumentOutputSettings conf)
        {
            return ActionResult.NotApplicable;
        }

        public virtual ActionResult SettingsConfigured()
        {
            return ActionResult.Done;
        }

        public virtual ActionResult SettingsConfiguring()
        {
            return ActionResult.Done;
        }

        public ActionResult Send(Places place, TelegramData data, CommunicationType requestedCommunicationType, string requestedTelegramString = null, ExpandoObject AdditionalData = null)
        {
            // The queued delegate takes a single state object, so the five arguments travel as one
            // Tuple; the lambda reads Item1 to Item5 back through dynamic and passes them to
            // ExecuteSend in the same order.
            var param = new Tuple<Places, TelegramData, CommunicationType, string, ExpandoObject>(place, data, requestedCommunicationType, requestedTelegramString, AdditionalData);
            return _sendThread.QueueUserWorkItemSynced<ActionResult>(state => ExecuteSend(((dynamic)state).Item1, ((dynamic)state).Item2, ((dynamic)state).Item3, ((dynamic)state).Item4, ((dynamic)state).Item5), param);
        }

        /// <summary>
        /// Runs on the worker thread and is called only from the delegate queued by Send;
        /// subclasses override it to write the telegram.
        /// </summary>
        protected virtual ActionResult ExecuteSend(Places place, TelegramData data, CommunicationType requestedCommunicationType, string requestedTelegramString = null, ExpandoObject AdditionalData = null)
        {
            return ActionResult.NotApplicable;
        }

        /// <summary>
        /// Discards sends still waiting in the queue through Clear; an override that does not call
        /// this base method keeps them.
        /// </summary>
        public virtual ActionResult StopAll()
        {
            if (_sendThread != null)
                _sendThread.Clear();

            return ActionResult.NotApplicable;
        }

        public virtual ActionResult OnProbeDetected(MlgOperationArgumentProbeDetected arg)
        {
            return ActionResult.NotApplicable;
        }

        public virtual ActionResult OnTwincatRestarted(MlgOperationArgumentTwincatRestarted arg)
        {
            return ActionResult.NotApplicable;
        }

        public virtual ActionResult MeasurementStatusChanged(MlgOperationArgumentMeasurement arg)
        {
            return ActionResult.NotApplicable;
        }

        public virtual ActionResult HandleCustomArgument(MlgOperationArgumentBase arg)
        {
            return ActionResult.NotApplicable;
        }

        /// <summary>
        /// Sending requires the configured place to equal the given place and at least one enabled
        /// trigger to match the current state; AfterEvaluation also matches calculationsDone, so
        /// with AfterCalculation off and AfterEvaluation on, a calculationsDone state still yields
        /// true.
        /// </summary>
        protected bool ShouldSend(Places place, MlgOperationArgumentOutputSettings settings, TelegramData data, CommunicationType communicationType)
        {
            bool toSend = false;
            StringBuilder message = new StringBuilder();

            var state = data[place].State;
            // Checkmate measurements are blocked unless the settings allow them; this veto is
            // applied only after the trigger check.
            bool suppressCheckmate = data[place].IsCheckmateMeasurement && !settings.OnCheckMate;
            bool placeCorrect = settings.Place == place;
            bool onSample = settings.OnSample && state == Telegrams.Data.StateEnum.sampleAvailable;
            bool onCalcDone = settings.AfterCalculation && state == Telegrams.Data.StateEnum.calculationsDone;
            bool onEval = settings.AfterEvaluation && (state == Telegrams.Data.StateEnum.evaluationFound || state == Telegrams.Data.StateEnum.calculationsDone);
            bool onStatus = settings.OnStatusChange && state == Telegrams.Data.StateEnum.statusAvailable;

            toSend = placeCorrect && (onSample || onCalcDone || onEval || onStatus);

            // The action log entry is written only when the telegram would otherwise have gone
            // out, so a suppressed checkmate that matched no trigger leaves no action log entry.
            if (toSend && suppressCheckmate)
            {
                string suppressionMessage = "The telegram has not been sent. Checkmate measurements are suppressed.";
                MlgClientManager.Instance.Execute(new MlgOperationArgumentLevel2ActionLog(communicationType, suppressionMessage));
            }

            toSend = toSend && !suppressCheckmate;

            if (!toSend)
            {
                if (suppressCheckmate)
                    message.AppendLine("checkmate measurement is suppressed");

                if (!placeCorrect)
                    message.AppendLine("settings are not configured for current place");

                // Trigger flags and state are listed only when neither checkmate suppression nor a
                // wrong place already explains the negative result.
                if (!suppressCheckmate && placeCorrect)
                {
                    message.AppendLine("state = " + state.ToString() );
                    message.AppendLine("onSample = " + settings.OnSample.ToString());
                    message.AppendLine("onCalculationsDone = " + settings.AfterCalculation.ToString());
                    message.AppendLine("onEvaluation = " + settings.AfterEvaluation.ToString());
                    message.AppendLine("onStatus = " + settings.OnStatusChange.ToString());
                }
            }

            string msg =  GetType().Name + ": should send = " + toSend;

            if (!toSend)
                msg += Environment.NewLine + message.ToString();

            LogHelper.Log(msg, System.Diagnostics.TraceEventType.Verbose, PriorityFilter.SubResult13);

            return toSend;
        }
    }
}
