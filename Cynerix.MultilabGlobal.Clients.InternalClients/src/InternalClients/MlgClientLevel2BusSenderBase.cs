/*
 * Base for level-2 senders that talk over a bus, keeping one TArg configuration per place.
 * ConfigPort stores or replaces a place's config, recomputes how incoming bytes are interpreted,
 * runs OnInitialize once per active period, and blanks both places. ExecuteSend looks up a
 * telegram template for the place, renders it, fits it to BufferCapacity and hands it to the
 * subclass's WriteData. ProcessDataRead turns incoming notification bytes into either an ASCII
 * input telegram or register changes. StopAll blanks the output, drops every config and calls
 * OnFinalize.
 */
using Cynerix.MultilabGlobal.Ads;
using Cynerix.MultilabGlobal.Ads.EventsArgs;
using Cynerix.MultilabGlobal.Clients.Classes;
using Cynerix.MultilabGlobal.Clients.InternalClients.Protocols;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.iM2.Logging;
using Cynerix.MultilabGlobal.Telegrams;
using Telegram = Cynerix.MultilabGlobal.Telegrams.Telegram;
using Cynerix.MultilabGlobal.Telegrams.Data;
using Cynerix.MultilabGlobal.Telegrams.Input;
using System;
using System.Diagnostics;
using System.Dynamic;
using System.Linq;
namespace Cynerix.MultilabGlobal.Clients.InternalClients
{
	public abstract class MlgClientLevel2BusSenderBase<TArg> : MlgClientLevel2SenderBase where TArg : MlgOperationArgumentOutputSettings
	{
		private volatile bool _isActive;

		/// <summary>
		/// Keyed by place; a later ConfigPort for the same place overwrites the earlier entry.
		/// </summary>
		private SerializableDictionary<Places, TArg> _configs = new SerializableDictionary<Places, TArg>();

		private TelegramInputType _inputProcessing;

		private InputRegisters _inputRegisters = new InputRegisters();

		private bool _useForRegisters;

		public abstract CommunicationType CommunicationType
		{
			get;
		}

		public bool IsActive => _isActive;

		/// <summary>
		/// Fixed length of every buffer written or read; outgoing data is truncated or zero-padded
		/// to exactly this many bytes.
		/// </summary>
		protected virtual int BufferCapacity => 128;

		protected virtual bool SwapLoByteHiByte => false;

		public MlgClientLevel2BusSenderBase()
		{
			MlgLogger.Instance.WriteLogEntryAssync(GetType().Name + ": instance created", CategorySource.Error, TraceEventType.Information, PriorityFilter.All ^ PriorityFilter.Telegram);
		}

		protected virtual void OnConfigPort(TArg arg)
		{
		}

		protected virtual void OnInitialize()
		{
		}

		protected virtual void OnFinalize()
		{
		}

		protected abstract void WriteData(byte[] data, Places place);

		/// <summary>
		/// An ASCII-telegram config on any place takes precedence; otherwise the first
		/// register-style config sets the mode and initializes the register decoder. When neither
		/// exists, _inputProcessing keeps its previous value.
		/// </summary>
		private void UpdateInputProcessingFlag()
		{
			TArg[] array = _configs.Values.ToArray();
			if (array.Any((TArg e) => e.InputType == TelegramInputType.AsciiTelegram))
			{
				_inputProcessing = TelegramInputType.AsciiTelegram;
				return;
			}
			TArg val = array.FirstOrDefault((TArg e) => e.InputType == TelegramInputType.Register || e.InputType == TelegramInputType.RegisterQuikTap);
			if (val != null)
			{
				_inputProcessing = val.InputType;
				_inputRegisters.Initialize(val.InputType, val.InputRegisterByteOrder);
			}
		}

		protected void ProcessDataRead(NotificationEventArgs e)
		{
			try
			{
				// The swap runs before logging, so the logged hex and text show bytes in the order
				// they are decoded.
				byte[] array = AdsManager.GetBytes(e, BufferCapacity);
				if (SwapLoByteHiByte)
				{
					array = ByteConverter.SwapLoByteHiByte(array);
				}
				string hexText = "0x " + BitConverter.ToString(array).Replace('-', ' ');
				string asciiText = ByteConverter.ExtendedASCIIEncoding.GetString(array);
				LogHelper.Log("data read on " + GetType().Name + ": " + hexText + " -> " + asciiText, TraceEventType.Verbose, PriorityFilter.All ^ PriorityFilter.Telegram);
				MlgClientManager.Instance.Execute(new MlgOperationArgumentLevel2ActionLog(CommunicationType, "Data received on " + GetType().Name + ": " + hexText + " -> " + asciiText));
				switch (_inputProcessing)
				{
				case TelegramInputType.AsciiTelegram:
					Level2InputExecutor.ExecuteAsciiInputTelegram(new InputTelegram().Parse(array));
					break;
				case TelegramInputType.Register:
				case TelegramInputType.RegisterQuikTap:
					_inputRegisters.HandleInputChanges(array);
					break;
				case TelegramInputType.None:
					break;
				default:
					// Thrown into the surrounding catch, so an unknown mode ends up logged and
					// reported rather than escaping.
					throw new ArgumentOutOfRangeException();
				}
			}
			catch (Exception ex)
			{
				LogHelper.LogException(ex, "failure processing data read on " + GetType().Name, TraceEventType.Error, PriorityFilter.All ^ PriorityFilter.Telegram);
				MlgClientManager.Instance.Execute(new MlgOperationArgumentLevel2ActionLog(CommunicationType, "Failure processing data received on " + GetType().Name + " -> " + ex.Message));
			}
		}

		/// <summary>
		/// Returns Done even when the config is rejected or storing it throws; failures only appear
		/// in the logs.
		/// </summary>
		public sealed override ActionResult ConfigPort(MlgOperationArgumentOutputSettings conf)
		{
			if (OnShouldUseConfig(conf))
			{
				// The default OnShouldUseConfig has already checked that conf is a TArg.
				TArg val = (TArg)(object)conf;
				// Taken from the latest accepted config only; while true, ShouldSend refuses every
				// place, so no telegrams are written.
				_useForRegisters = (conf.OutputTelegramType == TelegramOutputType.Register || conf.OutputTelegramType == TelegramOutputType.RegisterQuikTap);
				MlgLogger.Instance.WriteLogEntryAssync($"{GetType().Name}: ConfigPort Place = {val.Place}", CategorySource.Error, TraceEventType.Information, PriorityFilter.All ^ PriorityFilter.Telegram);
				try
				{
					if (_configs.ContainsKey(conf.Place))
					{
						_configs[conf.Place] = val;
					}
					else
					{
						_configs.Add(val.Place, val);
					}
					UpdateInputProcessingFlag();
					// OnInitialize runs once until StopAll resets _isActive; later configs only
					// trigger OnConfigPort.
					if (!_isActive)
					{
						OnInitialize();
						_isActive = true;
					}
					OnConfigPort(val);
					// Every reconfiguration blanks both places, so stale output from the previous
					// setup does not stay visible.
					ClearPlaces();
					MlgClientManager.Instance.Execute(new MlgOperationArgumentLevel2ActionLog(CommunicationType, $"{CommunicationType} configured for place {conf.Place}"));
				}
				catch (Exception ex)
				{
					MlgLogger.Instance.WriteLogEntryAssync(ex, GetType().Name + ": Error on (re)configuring " + CommunicationType.ToString() + " for place " + conf.Place, CategorySource.Error, TraceEventType.Error, PriorityFilter.Error);
					MlgClientManager.Instance.Execute(new MlgOperationArgumentLevel2ActionLog(CommunicationType, $"Error configuring {CommunicationType} for place {conf.Place} -> {ex.Message}"));
				}
			}
			return ActionResult.Done;
		}

		private void ClearPlaces()
		{
			// Byte 32 is the ASCII space, so each place is overwritten with BufferCapacity spaces.
			WriteData(Enumerable.Repeat((byte)32, BufferCapacity).ToArray(), Places.Place1);
			WriteData(Enumerable.Repeat((byte)32, BufferCapacity).ToArray(), Places.Place2);
		}

		public virtual bool OnShouldUseConfig(MlgOperationArgumentBase conf)
		{
			if (conf != null && conf is TArg)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Needs both a stored config for the place and register output switched off; after that,
		/// either the config-based check passes or the requested type equals this sender's own
		/// CommunicationType.
		/// </summary>
		private bool ShouldSend(Places place, TelegramData data, CommunicationType requestedCommunicationType)
		{
			if (!_useForRegisters && _configs.ContainsKey(place))
			{
				return ShouldSend(place, _configs[place], data, requestedCommunicationType) || requestedCommunicationType == CommunicationType;
			}
			return false;
		}

		protected override ActionResult ExecuteSend(Places place, TelegramData data, CommunicationType requestedCommunicationType, string requestedTelegramString = null, ExpandoObject AdditionalData = null)
		{
			// Stays NotApplicable when the send is filtered out, which separates a skipped send
			// from a failed one.
			ActionResult result = ActionResult.NotApplicable;
			if (ShouldSend(place, data, requestedCommunicationType))
			{
				MlgLogger.Instance.WriteLogEntryAssync($"{GetType().Name}: Send telegram on place = {place}", CategorySource.Error, TraceEventType.Information, PriorityFilter.All ^ PriorityFilter.Telegram);
				try
				{
					string telegramString = null;
					if (!string.IsNullOrEmpty(requestedTelegramString))
					{
						telegramString = requestedTelegramString;
					}
					else
					{
						// The template is looked up by place, then by the data's TelegramAppType.
						// When no template string results, nothing is written, yet the result is
						// still Done.
						Utils.TryAction(delegate
						{
							telegramString = _configs[place].Telegrams[place][data[place].TelegramAppType];
						});
					}
					if (!string.IsNullOrEmpty(telegramString))
					{
						byte[] array = Telegram.Deserialize(telegramString).GetBytes(data[place]);
						if (array.Length > BufferCapacity)
						{
							MlgClientManager.Instance.Execute(new MlgOperationArgumentLevel2ActionLog(CommunicationType, $"{CommunicationType} on place {place}: Data length was {array.Length} bytes and is resized to the maximum buffer capacity of {BufferCapacity} bytes."));
						}
						// Pads shorter data with zero bytes and truncates longer data, e.g. 20
						// bytes gain 108 zeros and 150 bytes lose their last 22 at capacity 128.
						Array.Resize(ref array, BufferCapacity);
						// The log text is built before the byte swap, so it shows the logical
						// order, not the order put on the bus.
						string hexText = "0x " + BitConverter.ToString(array).Replace('-', ' ');
						string asciiText = ByteConverter.ExtendedASCIIEncoding.GetString(array);
						if (SwapLoByteHiByte)
						{
							array = ByteConverter.SwapLoByteHiByte(array);
						}
						WriteData(array, place);
						MlgClientManager.Instance.Execute(new MlgOperationArgumentLevel2ActionLog(CommunicationType, $"{CommunicationType} on place {place} data send {hexText} -> {asciiText}"));
					}
					result = ActionResult.Done;
				}
				catch (Exception ex)
				{
					MlgLogger.Instance.WriteLogEntryAssync(ex, GetType().Name + ": Error sending on " + CommunicationType.ToString() + " for place " + place, CategorySource.Error, TraceEventType.Error, PriorityFilter.Error);
					result = ActionResult.Failed;
				}
			}
			else
			{
				LogHelper.Log(GetType().Name + ": do not send out", TraceEventType.Verbose, PriorityFilter.All ^ PriorityFilter.Telegram);
			}
			return result;
		}

		/// <summary>
		/// The output is blanked while the subclass is still initialized, before OnFinalize runs.
		/// </summary>
		public sealed override ActionResult StopAll()
		{
			try
			{
				ClearPlaces();
			}
			catch (Exception ex)
			{
				MlgLogger.Instance.WriteLogEntryAssync(GetType().Name + ": Clear buffer failed: " + ex.Message, CategorySource.Error, TraceEventType.Error, PriorityFilter.All ^ PriorityFilter.Telegram);
			}
			_inputProcessing = TelegramInputType.None;
			_isActive = false;
			try
			{
				OnFinalize();
			}
			finally
			{
				// The finally block drops configs and reports the stop even if OnFinalize throws;
				// that exception still propagates to the caller.
				_configs.Clear();
				MlgClientManager.Instance.Execute(new MlgOperationArgumentLevel2ActionLog(CommunicationType, CommunicationType.ToString() + " stopped"));
				MlgLogger.Instance.WriteLogEntryAssync(GetType().Name + ": StopAll performed", CategorySource.Error, TraceEventType.Information, PriorityFilter.All ^ PriorityFilter.Telegram);
			}
			return ActionResult.Done;
		}
	}
}
