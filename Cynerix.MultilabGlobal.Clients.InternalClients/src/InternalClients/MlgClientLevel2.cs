/*
 * Receives operation arguments and pushes measurement results out to a set of output senders. Each
 * argument is first queued on an operation worker thread, which under a lock saves it into the
 * shared TelegramData, hands it to the registers client and takes a copy of the data. It then
 * queues the argument and that copy on a send worker thread. The send thread fans control
 * arguments (settings, stop, probe, restart, measurement state) out to every sender and, for
 * place-based results, calls Send on each sender. The senders are created once in FillDelegate,
 * chosen by configuration flags.
 */
using Cynerix.MultilabGlobal.Clients.Classes.Base;
using Cynerix.MultilabGlobal.Service.General;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.iM2.Logging;
using Cynerix.iM2.General.Utils;
using Cynerix.MultilabGlobal.Telegrams.Data;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Dynamic;
using System.Diagnostics;
using System.IO;
using System.Xml.Serialization;
using System.Threading;
using System.Timers;
using Microsoft.Win32;

namespace Cynerix.MultilabGlobal.Clients.InternalClients
{
	/// <summary>
	/// Every sender in _clients receives the same calls, so a sender added by an initializer is
	/// reached by Send, StopAll, ConfigPort and the settings hooks without further wiring.
	/// </summary>
	public class MlgClientLevel2 : MlgAssyncClientBase
	{
		/// <summary>
		/// Stays null unless the EnableModbusTcp flag is set and its construction succeeds, which
		/// is why every use checks for null.
		/// </summary>
		private MlgClientRegisters _registersClient;

		/// <summary>
		/// Accumulated state that each argument is saved into. It is read and written only inside
		/// lock(_dataLock) on the operation thread, and the send thread gets the result of Clone
		/// instead of this instance.
		/// </summary>
		protected TelegramData _data = new TelegramData();
		/// <summary>
		/// Filled only while FillDelegate runs InitializeClients, and iterated afterwards from the
		/// worker threads.
		/// </summary>
		private volatile List<MlgClientLevel2SenderBase> _clients = new List<MlgClientLevel2SenderBase>();
		/// <summary>
		/// Guards _data and the registers client's Consume, so arguments are applied one at a time.
		/// </summary>
		private object _dataLock = new object();

		/// <summary>
		/// Makes this class's part of Dispose run only once; base.Dispose is still called on every
		/// call.
		/// </summary>
		private volatile bool disposed = false;

		/// <summary>
		/// Sender calls run here, so the operation thread releases _dataLock as soon as an item is
		/// queued.
		/// </summary>
		WorkerThread _sendThread;

		WorkerThread _operationThread;

		/// <summary>
		/// The operation thread is disposed before the send thread because operation items queue
		/// work onto the send thread. StopAll then runs on the disposing thread itself.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (!this.disposed)
			{
				if (disposing)
				{
					if (_operationThread != null)
					{
						_operationThread.Dispose();
						_operationThread = null;
					}
					if (_sendThread != null)
					{
						_sendThread.Dispose();
						_sendThread = null;
					}
					StopAll();
				}
				disposed = true;
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Both worker threads are created and started before OperationHandler is subscribed, so
		/// _operationThread exists when the first argument arrives. The Guid suffix gives each
		/// instance distinct thread names.
		/// </summary>
		protected override void FillDelegate()
		{
			base.FillDelegate();

			_sendThread = new WorkerThread(this.GetType().Name + "send" + Guid.NewGuid().ToString());
			_sendThread.EmptyQueueOnDisposal = true;
			_sendThread.Start();

			_operationThread = new WorkerThread(this.GetType().Name + "operation" + Guid.NewGuid().ToString());
			_operationThread.EmptyQueueOnDisposal = true;
			_operationThread.Start();

			this.MlgClientOperationsAll += OperationHandler;

			// Fixed argument types handled by this client; each sender initializer adds its own
			// output-settings type.
			RegisterInterest(typeof(MlgOperationArgumentEvaluatedResult));
			RegisterInterest(typeof(MlgOperationArgumentCalculatedResult));
			RegisterInterest(typeof(MlgOperationArgumentMeasurement));
			RegisterInterest(typeof(MlgOperationArgumentStatusWordChanged));
			RegisterInterest(typeof(MlgOperationArgumentCheckmate));
			RegisterInterest(typeof(MlgOperationArgumentLevel2Stop));
			RegisterInterest(typeof(MlgOperationArgumentApplicationInfo));
			RegisterInterest(typeof(MlgOperationArgumentLanceInsulation));
			RegisterInterest(typeof(MlgOperationArgumentTelegramApplicationType));
			RegisterInterest(typeof(MlgOperationArgumentSimulateOutput));
			RegisterInterest(typeof(MlgOperationArgumentProbeDetected));
			RegisterInterest(typeof(MlgOperationArgumentTwincatRestarted));
			RegisterInterest(typeof(MlgOperationArgumentSamples));
			RegisterInterest(typeof(MlgOperationArgumentSettingsConfigured));
			RegisterInterest(typeof(MlgOperationArgumentSettingsConfiguring));
			RegisterInterest(typeof(MlgOperationArgumentRSSIReceived));
			RegisterInterest(typeof(MlgOperationArgumentBatteryStatus));
			RegisterInterest(typeof(MlgOperationArgumentCjcReceived));
			RegisterInterest(typeof(MlgOperationArgumentWirelessModuleState));
			RegisterInterest(typeof(MlgOperationArgumentQuikTapData));

			this.InitializeClients();
		}

		/// <summary>
		/// Returns as soon as the argument is queued; a null argument is ignored.
		/// </summary>
		protected void OperationHandler(MlgOperationArgumentBase _arg)
		{
			try
			{
				if (_arg == null)
				{
					return;
				}

				this._operationThread.QueueUserWorkItem((argState) =>
				{
					var arg = argState as MlgOperationArgumentBase;
					lock (_dataLock)
					{
						// A simulate-output argument bypasses _data and the registers client. It
						// builds a fresh TelegramData holding only the requested place, from the
						// XML string or from default Celsius test data, and sends it at once on
						// the operation thread while the lock is held.
						if (arg is MlgOperationArgumentSimulateOutput)
						{
							var simulateOutputArg = arg as MlgOperationArgumentSimulateOutput;
							var data = new TelegramData();
							if (!string.IsNullOrEmpty(simulateOutputArg.TelegramData))
							{
								XmlSerializer serializer = new XmlSerializer(typeof(TelegramDataPlace));
								using (StringReader reader = new StringReader(simulateOutputArg.TelegramData))
								{
									data[simulateOutputArg.Place] = serializer.Deserialize(reader) as TelegramDataPlace;
								}
							}
							else
							{
								data[simulateOutputArg.Place] = TelegramDataPlace.LoadDefaultTestData(TemperatureModeEnum.Celsius);
							}
							// The application type comes from the argument, and the data is never
							// marked as a checkmate measurement, whichever source it came from.
							data[simulateOutputArg.Place].TelegramAppType = simulateOutputArg.TelegramAppType;
							data[simulateOutputArg.Place].IsCheckmateMeasurement = false;
							this.Send(simulateOutputArg.Place, data, false, simulateOutputArg.OutputType, simulateOutputArg.TelegramString, simulateOutputArg.AdditionalData);
							return;
						}

						// Saved even when the argument will not be sent, so later sends carry
						// state from control and status arguments.
						this._data.Save(arg);

						if (this._registersClient != null)
						{
							this._registersClient.Consume(arg);
						}

						// Cloning is done only when the argument will be sent. Otherwise an empty
						// TelegramData is only a placeholder, because the send thread reads
						// sendDataClone only inside its own OnShouldSend branch.
						var dataClone = OnShouldSend(arg) ? this._data.Clone() as TelegramData : new TelegramData();
						var tuple = new Tuple<MlgOperationArgumentBase, TelegramData>(arg, dataClone);

						// The argument and its data copy travel together as the work item's state.
						this._sendThread.QueueUserWorkItem((state) =>
					   {
						   var sendTuple = state as Tuple<MlgOperationArgumentBase, TelegramData>;
						   var sendArg = sendTuple.Item1;
						   var sendDataClone = sendTuple.Item2;

						   try
						   {
							   // These checks are separate ifs rather than else-ifs, and all of
							   // them run before the send decision. The settings and stop handlers
							   // block until every sender has answered, while probe, restart and
							   // measurement notifications call the senders one after another on
							   // this thread.
							   if (sendArg is MlgOperationArgumentSettingsConfiguring)
							   {
								   this.SettingsConfiguring();
							   }

							   if (sendArg is MlgOperationArgumentOutputSettings)
							   {
								   var _settings = (MlgOperationArgumentOutputSettings)sendArg;
								   this.ConfigPort(_settings);
							   }

							   if (sendArg is MlgOperationArgumentSettingsConfigured)
							   {
								   this.SettingsConfigured();
							   }

							   if (sendArg is MlgOperationArgumentLevel2Stop)
							   {
								   StopAll();
							   }

							   if (sendArg is MlgOperationArgumentProbeDetected)
							   {
								   this.OnProbeDetected(sendArg as MlgOperationArgumentProbeDetected);
							   }

							   if (sendArg is MlgOperationArgumentTwincatRestarted)
							   {
								   this.OnTwincatRestarted(sendArg as MlgOperationArgumentTwincatRestarted);
							   }

							   // A measurement argument both notifies the senders here and, once
							   // its state is PostCalculationFinished, is sent below.
							   if (sendArg is MlgOperationArgumentMeasurement)
							   {
								   this.MeasurementStatusChanged(sendArg as MlgOperationArgumentMeasurement);
							   }

							   if (OnShouldSend(sendArg))
							   {
								   var _placeArgument = sendArg as MlgOperationArgumentPlaceBase;
								   if (_placeArgument != null)
								   {
									   // Only a final evaluated result or a successful measurement
									   // sets the trigger flag. Status words and samples are sent
									   // with it false; Send does not pass it on to the senders.
									   Send(_placeArgument.Place, sendDataClone, _placeArgument is MlgOperationArgumentEvaluatedResult
												 || (_placeArgument is MlgOperationArgumentMeasurement && ((MlgOperationArgumentMeasurement)_placeArgument).State == MeasurementState.PostCalculationFinished)
											   );
								   }
							   }
						   }
						   catch (Exception e)
						   {
							   // arg is the same object as sendArg, taken from the enclosing
							   // closure.
							   LogHelper.LogException(e, "failure handling operation " + arg.GetType().Name, TraceEventType.Error);
						   }
					   }, tuple);
					}
				}, _arg);
			}
			catch (Exception e)
			{
				// Covers only a failure to queue the item; _arg is non-null at this point.
				LogHelper.LogException(e, "failure handling operation " + _arg.GetType().Name, TraceEventType.Error);
			}
		}

		/// <summary>
		/// True only for a place-based argument that is an evaluated result, a status-word change,
		/// samples, or a measurement in PostCalculationFinished. For example, a measurement in any
		/// other state returns false, so it is neither cloned nor sent. It is called once on the
		/// operation thread to decide on cloning and again on the send thread to decide on sending.
		/// </summary>
		protected bool OnShouldSend(MlgOperationArgumentBase arg)
		{
			if (arg != null && arg is MlgOperationArgumentPlaceBase)
			{
				if (arg is MlgOperationArgumentEvaluatedResult
						 || arg is MlgOperationArgumentStatusWordChanged
					   || arg is MlgOperationArgumentSamples
						 || (arg is MlgOperationArgumentMeasurement && ((MlgOperationArgumentMeasurement)arg).State == MeasurementState.PostCalculationFinished)
				)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Runs the action on every sender in parallel on the thread pool and blocks until all have
		/// finished. It returns true only if at least one sender reports Done and none reports
		/// Failed. A sender that throws adds no response, so it counts as neither. With no senders
		/// it returns true.
		/// </summary>
		private bool ExecuteActionSynced(Func<MlgClientLevel2SenderBase, object[], MlgClientLevel2SenderBase.ActionResult> action, object[] arguments)
		{
			// With no senders configured, nothing is queued and the call counts as a success.
			if (_clients.Count == 0)
			{
				return true;
			}

			var @return = false;
			var failed = false;

			// Each call creates its own local array of handles, so it waits only on the handles
			// it created itself.
			var waitHandles = new WaitHandle[_clients.Count];
			var responses = new ConcurrentBag<MlgClientLevel2SenderBase.ActionResult>();

			for (var i = 0; i < _clients.Count; i++)
			{
				waitHandles[i] = new AutoResetEvent(false);
			}

			// ForEach runs on the calling thread one sender at a time, and each handle is passed
			// as state when it is queued. So every sender is paired with its own handle before
			// counter moves on.
			var counter = 0;

			_clients.ForEach((c) =>
			{
				ThreadPool.QueueUserWorkItem((state) =>
				   {
					   try
					   {
						   responses.Add(action.Invoke(c, arguments));
					   }
					   catch (Exception e)
					   {
						   LogHelper.LogException(e, "failure executing action synced", TraceEventType.Error);
					   }
					   finally
					   {
						   ((AutoResetEvent)state).Set();
					   }
				   }, waitHandles[counter]);
				counter++;
			});

			// There is no timeout, so the caller, the send thread or the disposing thread, waits
			// as long as the slowest sender.
			WaitHandle.WaitAll(waitHandles);

			// Example: results Done, Done, Failed give false. Done plus one sender that threw
			// gives true. Results that are neither Done nor Failed leave @return false.
			foreach (MlgClientLevel2SenderBase.ActionResult response in responses)
			{
				if (response == MlgClientLevel2SenderBase.ActionResult.Done)
				{
					@return = true;
				}
				if (response == MlgClientLevel2SenderBase.ActionResult.Failed)
				{
					failed = true;
				}
			}
			return @return && !failed;
		}

		/// <summary>
		/// Reached from a Level2Stop argument on the send thread and from Dispose. The senders are
		/// stopped first, then the registers client.
		/// </summary>
		private void StopAll()
		{
			try
			{
				this.ExecuteActionSynced((client, _) => client.StopAll(), null);
				this._registersClient?.StopAll();
			}
			catch (Exception h)
			{
				LogHelper.LogException(h, "failure stopping all clients", TraceEventType.Error);
			}
		}

		/// <summary>
		/// Senders are called in list order. An exception from one ends the ForEach, so the senders
		/// after it are skipped and the failure is logged once; the same holds for the two methods
		/// below.
		/// </summary>
		private void OnProbeDetected(MlgOperationArgumentProbeDetected arg)
		{
			try
			{
				this._clients.ForEach(client =>
				{
					client.OnProbeDetected(arg);
				});
			}
			catch (Exception e)
			{
				LogHelper.LogException(e, "failure on probe detected", TraceEventType.Error);
			}
		}

		private void OnTwincatRestarted(MlgOperationArgumentTwincatRestarted arg)
		{
			try
			{
				this._clients.ForEach(client =>
				{
					client.OnTwincatRestarted(arg);
				});
			}
			catch (Exception e)
			{
				LogHelper.LogException(e, "failure on twincat restated", TraceEventType.Error);
			}
		}

		private void MeasurementStatusChanged(MlgOperationArgumentMeasurement arg)
		{
			try
			{
				this._clients.ForEach(client =>
				{
					client.MeasurementStatusChanged(arg);
				});
			}
			catch (Exception e)
			{
				LogHelper.LogException(e, "failure on measurement state change", TraceEventType.Error);
			}
		}

		/// <summary>
		/// The settings object goes through the arguments array, so every sender receives the same
		/// instance. The combined result of ExecuteActionSynced is discarded here and in both
		/// settings hooks.
		/// </summary>
		private void ConfigPort(MlgOperationArgumentOutputSettings arg)
		{
			try
			{
				this.ExecuteActionSynced((client, argument) => client.ConfigPort((MlgOperationArgumentOutputSettings)argument[0]), new object[]
				{
					arg
				});
			}
			catch (Exception e)
			{
				LogHelper.LogException(e, "failure configuring port", TraceEventType.Error);
			}
		}

		private void SettingsConfigured()
		{
			try
			{
				this.ExecuteActionSynced((client, argument) => client.SettingsConfigured(), null);
			}
			catch (Exception e)
			{
				LogHelper.LogException(e, "failure all settings configured", TraceEventType.Error);
			}
		}

		private void SettingsConfiguring()
		{
			try
			{
				this.ExecuteActionSynced((client, argument) => client.SettingsConfiguring(), null);
			}
			catch (Exception e)
			{
				LogHelper.LogException(e, "failure settings configuring", TraceEventType.Error);
			}
		}

		/// <summary>
		/// Each sender has its own try block, so one failing sender does not stop the rest. All
		/// senders receive the same data instance. Regular results pass the defaults: an Unknown
		/// communication type and null for the telegram string and additional data.
		/// </summary>
		private void Send(Places place, TelegramData data, bool txdCompletedTrigger, CommunicationType requestedCommunicationType = CommunicationType.Unknown, string requestedTelegramString = null, ExpandoObject AdditionalData = null)
		{
			try
			{
				LogHelper.Log("Sending data for " + place.ToString() + " ...", TraceEventType.Verbose, PriorityFilter.Client);
				foreach (var client in this._clients)
				{
					try
					{
						LogHelper.Log("Send to " + client.GetType().Name, TraceEventType.Verbose, PriorityFilter.Client);
						client.Send(place, data, requestedCommunicationType, requestedTelegramString, AdditionalData);
					}
					catch (Exception h)
					{
						LogHelper.LogException(h, "failure Send to " + client.GetType().Name, TraceEventType.Error);
					}
				}
			}
			catch (Exception e)
			{
				LogHelper.LogException(e, "failure sending data", TraceEventType.Error);
			}
		}

		/// <summary>
		/// Each flag is read once here. The order below fixes the order of _clients, and with it
		/// the order in which Send and the sequential notifications reach the senders.
		/// </summary>
		private void InitializeClients()
		{
			if (ConfigurationFile.readBool("EnableSerial"))
			{
				this.InitializeSerial();
			}

			if (ConfigurationFile.readBool("EnableTCP"))
			{
				this.InitializeTcpIP();
			}

			if (ConfigurationFile.readBool("EnableProfibus"))
			{
				this.InitializeProfibus();
			}

			if (ConfigurationFile.readBool("EnableEthernetIp"))
			{
				this.InitializeEthernetIp();
			}

			// The ModbusTcp flag also enables the mA-out, Modbus RTU, Profinet, BCD and registers
			// clients.
			if (ConfigurationFile.readBool("EnableModbusTcp"))
			{
				this.InitializeModbusTcp();
				this.InitializeMaOut();
				this.InitializeModbusRtu();
				this.InitializeProfinet();
				this.InitializeBcd();
				this.InitializeRegistersInterop();
			}
		}

		/// <summary>
		/// Each initializer registers its settings type and then adds its senders. If a constructor
		/// throws, the error is logged and any sender already added stays in the list; for example,
		/// BCD1 stays if BCD2 fails.
		/// </summary>
		private void InitializeBcd()
		{
			try
			{
				RegisterInterest(typeof(MlgOperationArgumentOutputSettingsBcd));

				var client = new MlgClientBcd(communicationType: CommunicationType.BCD1);
				this._clients.Add(client);

				var client2 = new MlgClientBcd(communicationType: CommunicationType.BCD2);
				this._clients.Add(client2);
			}
			catch (Exception e)
			{
				LogHelper.LogException(e, "failure starting BCD client", TraceEventType.Error);
			}
		}

		/// <summary>
		/// Adds one sender, ModbusRtu1.
		/// </summary>
		private void InitializeModbusRtu()
		{
			try
			{
				RegisterInterest(typeof(MlgOperationArgumentOutputSettingsModbusRtu));

				var client = new MlgClientModbusRtu(communicationType: CommunicationType.ModbusRtu1);
				this._clients.Add(client);
			}
			catch (Exception e)
			{
				LogHelper.LogException(e, "failure starting modbus rtu client", TraceEventType.Error);
			}
		}

		/// <summary>
		/// Adds two senders, MaOut1 and MaOut2.
		/// </summary>
		private void InitializeMaOut()
		{
			try
			{
				RegisterInterest(typeof(MlgOperationArgumentOutputSettingsMaOut));

				var client = new MlgClientMilliAmpOut(communicationType: CommunicationType.MaOut1);
				this._clients.Add(client);
				
				var client2 = new MlgClientMilliAmpOut(communicationType: CommunicationType.MaOut2);
				this._clients.Add(client2);
			}
			catch (Exception e)
			{
				LogHelper.LogException(e, "failure starting ma-out client", TraceEventType.Error);
			}
		}

		/// <summary>
		/// Adds two senders, Profinet1 and Profinet2.
		/// </summary>
		private void InitializeProfinet()
		{
			try
			{
				RegisterInterest(typeof(MlgOperationArgumentOutputSettingProfinet));

				var client = new MlgClientProfinet(communicationType: CommunicationType.Profinet1);
				this._clients.Add(client);
				var client2 = new MlgClientProfinet(communicationType: CommunicationType.Profinet2);
				this._clients.Add(client2);
			}
			catch (Exception e)
			{
				LogHelper.LogException(e, "failure starting MlgClientProfinet client", TraceEventType.Error);
			}
		}

		/// <summary>
		/// Adds one serial sender, with no communication type given.
		/// </summary>
		private void InitializeSerial()
		{
			try
			{
				RegisterInterest(typeof(MlgOperationArgumentOutputSettingsSerial));

				var client = new MlgClientSerial();
				this._clients.Add(client);
			}
			catch (Exception e)
			{
				LogHelper.LogException(e, "failure starting serial client", TraceEventType.Error);
			}
		}

		/// <summary>
		/// Adds one TCP sender, with no communication type given.
		/// </summary>
		private void InitializeTcpIP()
		{
			try
			{
				RegisterInterest(typeof(MlgOperationArgumentOutputSettingsTCP));

				var client = new MlgClientTCP();
				this._clients.Add(client);
			}
			catch (Exception e)
			{
				LogHelper.LogException(e, "failure starting TcpIP client", TraceEventType.Error);
			}
		}

		/// <summary>
		/// Adds two senders, Profibus1 and Profibus2.
		/// </summary>
		private void InitializeProfibus()
		{
			try
			{
				RegisterInterest(typeof(MlgOperationArgumentOutputSettingsProfibus));

				var client = new MlgClientProfibus(CommunicationType.Profibus1);
				this._clients.Add(client);
				var client2 = new MlgClientProfibus(CommunicationType.Profibus2);
				this._clients.Add(client2);
			}
			catch (Exception e)
			{
				LogHelper.LogException(e, "failure starting profibus client(s)", TraceEventType.Error);
			}
		}

		/// <summary>
		/// Adds one EthernetIp sender, with no communication type given.
		/// </summary>
		private void InitializeEthernetIp()
		{
			try
			{
				RegisterInterest(typeof(MlgOperationArgumentOutputSettingsEthernetIp));

				var client = new MlgClientEthernetIp();
				this._clients.Add(client);
			}
			catch (Exception e)
			{
				LogHelper.LogException(e, "failure starting ethernet ip client", TraceEventType.Error);
			}
		}

		/// <summary>
		/// Adds one Modbus TCP sender, with no communication type given.
		/// </summary>
		private void InitializeModbusTcp()
		{
			try
			{
				RegisterInterest(typeof(MlgOperationArgumentOutputSettingsModbusTcp));

				var client = new MlgClientModbusTcp();
				this._clients.Add(client);
			}
			catch (Exception e)
			{
				LogHelper.LogException(e, "failure starting modbus tcp client", TraceEventType.Error);
			}
		}

		/// <summary>
		/// The registers client is not added to _clients. It receives arguments only through
		/// Consume on the operation thread and is stopped through StopAll.
		/// </summary>
		private void InitializeRegistersInterop()
		{
			try
			{
				RegisterInterest(typeof(MlgOperationArgumentOutputSettingsProfibus));
				RegisterInterest(typeof(MlgOperationArgumentOutputSettingProfinet));
				RegisterInterest(typeof(MlgOperationArgumentOutputSettingsEthernetIp));
				RegisterInterest(typeof(MlgOperationArgumentOutputSettingsModbusTcp));
				this._registersClient = new MlgClientRegisters();
			}
			catch (Exception e)
			{
				LogHelper.LogException(e, "failure starting registers interop client", TraceEventType.Error);
			}
		}
	}
}
