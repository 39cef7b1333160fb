namespace Cynerix.MultilabGlobal.Service.Components
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Diagnostics.CodeAnalysis;
	using Cynerix.MultilabGlobal.Ads;
	using Cynerix.MultilabGlobal.Ads.Enums;
	using Cynerix.MultilabGlobal.Ads.EventsArgs;
	using Cynerix.MultilabGlobal.Service.General.Component;
	using Cynerix.MultilabGlobal.Service.General.DataEntities;
	using Cynerix.MultilabGlobal.Service.General.Exception;
	using Cynerix.MultilabGlobal.Service.General.Result;
	using Cynerix.MultilabGlobal.Service.General.Sample;
	using Cynerix.MultilabGlobal.Service.General.State;
	using Cynerix.MultilabGlobal.Service.General.Utils;
	using Cynerix.iM2.General.Utils;
	using Cynerix.iM2.Logging;

	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "The suppression of 'AvoidExcessiveClassCoupling' is approved by Core Team leader Alex Doe (2011/10/17).")]
	public class PlcDdlNotifier : ComponentBase
	{
		/// <summary>
		/// PlcEvaluationFound delegate
		/// </summary>
		/// <param name="result">evaluated result</param>
		/// <param name="triggerSample">the sample that caused the condition</param>
		public delegate void PlcEvaluationFoundEventHandler(EvaluatedResult result, Sample triggerSample);

		/// <summary>
		/// variable for EvaluationTypeEntity
		/// </summary>
		private EvaluationTypeEntity _evalType;

		/// <summary>
		/// variable for Unit
		/// </summary>
		private Unit _unit;

		/// <summary>
		/// PLC notified
		/// </summary>
		private bool _plcNotified;

		/// <summary>
		/// Notifier field
		/// </summary>
		private string _notifierField = string.Empty;

		/// <summary>
		/// Value field
		/// </summary>
		private string _valueField = string.Empty;

		/// <summary>
		/// Channel number
		/// </summary>
		private int _channelNumber = -1;

		/// <summary>
		/// Sample interval
		/// </summary>
		private double _sampleInterval = -1;

		/// <summary>
		/// Evaluated value
		/// </summary>
		private double _evaluatedValue = double.NaN;

		/// <summary>
		/// Notify index
		/// </summary>
		private int _notifyId = -1;

			/// <summary>
		/// Plc evaluation found event
		/// </summary>
		public event PlcEvaluationFoundEventHandler PlcEvaluationFound;

		#region Properties

		/// <summary>
		/// Gets or sets NotifierField
		/// </summary>
		public string NotifierField
		{
			get
			{
				return _notifierField;
			}

			set
			{
				_notifierField = value;
			}
		}

		/// <summary>
		/// Gets or sets ValueField
		/// </summary>
		public string ValueField
		{
			get
			{
				return _valueField;
			}

			set
			{
				_valueField = value;
			}
		}

		/// <summary>
		/// Gets or sets ChannelNumber
		/// </summary>
		public int ChannelNumber
		{
			get
			{
				return _channelNumber;
			}

			set
			{
				_channelNumber = value;
			}
		}

		/// <summary>
		/// Gets or sets EvaluationType
		/// </summary>
		public EvaluationTypeEntity EvaluationType
		{
			get
			{
				return _evalType;
			}

			set
			{
				_evalType = value;
			}
		}

		/// <summary>
		/// Gets or sets SampleInterval
		/// </summary>
		public double SampleInterval
		{
			get
			{
				return _sampleInterval;
			}

			set
			{
				_sampleInterval = value;
			}
		}

		/// <summary>
		/// Gets or sets Unit
		/// </summary>
		public Unit Unit
		{
			get
			{
				return _unit;
			}

			set
			{
				_unit = value;
			}
		}

		/// <summary>
		/// Gets or sets NumberOfDecimals
		/// </summary>
		public int NumberOfDecimals { get; set; }

		/// <summary>
		/// Gets or sets DisplayPositions
		/// </summary>
		public List<int> DisplayPositions { get; set; }

		#endregion

		/// <summary>
		/// Fire notify 
		/// </summary>
		/// <param name="result">evaluated result</param>
		/// <param name="triggerSample">the sample that caused the condition</param>
		private void FireNotify(EvaluatedResult result, Sample triggerSample)
		{
			if (PlcEvaluationFound != null)
			{
				PlcEvaluationFound(result, triggerSample);
			}
		}

		/// <summary>
		/// Do internal work
		/// </summary>
		/// <param name="sample">Sample instance</param>
		protected override void DoInternalWork(Sample sample)
		{
			// Results are produced only after a PLC or external notification. From then on, every
			// sample produces one.
			if (_plcNotified)
			{
				var index = sample.SampleIndex;
				if (index == -1)
				{
					// A sample without an index gets index 0 and is updated in place. Otherwise
					// the result is placed one SampleInterval before the sample's index.
					index = 0;
					sample.SampleIndex = index;
				}
				else
				{
					index = sample.SampleIndex - SampleInterval;
				}

				var res = new EvaluatedResult
					   {
						   BeginIndex = index,
						   ChannelNumber = _channelNumber,
						   DisplayName = _evalType.Description,
						   EndIndex = index,
						   EvaluationType = _evalType,
						   Name = _evalType.Name,
						   NumberOfDecimals = NumberOfDecimals,
						   Quality = EvaluatedResultQuality.Undefined,
						   Timestamp = sample.Timestamp,
						   Unit = _unit,
						   Value = _evaluatedValue,
						   WindowHeight = 3,
						   WindowLength = 0.1,
						   DrawOnGraph = false,
						 };

				res.DisplayPosition = this.GetDisplayPosition(res);

				FireNotify(res, sample);
			}
		}

		/// <summary>
		/// Get display position 
		/// </summary>
		/// <param name="evaluationresult">evaluation result  </param>
		private int GetDisplayPosition(EvaluatedResult evaluationresult)
		{
			// The position is the id's place in DisplayPositions, or -1 if it is not listed.
			// DisplayPositions has to be set before samples arrive.
			return this.DisplayPositions.Contains(evaluationresult.EvaluationType.EvaluationTypeId) ? this.DisplayPositions.IndexOf(evaluationresult.EvaluationType.EvaluationTypeId) : -1;
		}

		/// <summary>
		/// Initialize
		/// </summary>
		protected override void Initialize()
		{
			if (string.IsNullOrEmpty(NotifierField))
			{
				throw new NotProperlyInitializedException("PlcDdlNotifier not properly initialized.");
			}

			this.CreatePlcHandler();
		}

		/// <summary>
		/// Notification found externally 
		/// </summary>
		/// <param name="timeStamp">time stamp </param>
		public void NotificationFoundExternally(DateTime timeStamp)
		{
			// The timestamp is stored as ticks in a double, which becomes the value of every
			// result after this call.
			_evaluatedValue = Convert.ToDouble(timeStamp.Ticks);
			_plcNotified = true;
		}

		/// <summary>
		/// Create PLC handler
		/// </summary>
		private void CreatePlcHandler()
		{
			// When the ConnectDAQ setting is false, no PLC subscription is made and only
			// NotificationFoundExternally can enable results.
			if (!ConfigurationFile.readBool("ConnectDAQ", true))
			{
				return;
			}

			this._notifyId = AdsManager.AddDeviceNotification(801, this.NotifierField, 8, TransferMode.OnChange, 4, 0, null);

			// The handler reacts only to this instance's own notification handle and only when the
			// flag reads true.
			AdsManager.NotificationHandler handler = (object sender, NotificationEventArgs e) =>
			{
				if (e.NotificationHandle == this._notifyId)
				{
					if (AdsManager.ReadBoolean(e))
					{
						// Only the first notification is kept, so later signals cannot overwrite
						// the captured time.
						if (!this._plcNotified)
						{
							var read = (byte[])AdsManager.ReadAny(801, this.ValueField, typeof(byte[]), new[] { 16 });
							// The date parts are read as 16-bit values at the offsets shown, with
							// offset 4 skipped. Values out of range make the DateTime constructor
							// throw.
							var dateAndTime = new DateTime(BitConverter.ToInt16(read, 0), BitConverter.ToInt16(read, 2), BitConverter.ToInt16(read, 6), BitConverter.ToInt16(read, 8), BitConverter.ToInt16(read, 10), BitConverter.ToInt16(read, 12), BitConverter.ToInt16(read, 14));
							this._evaluatedValue = Convert.ToDouble(dateAndTime.Ticks);
							this._plcNotified = true;
						}
					}
				}
			};

			AdsManager.AdsNotification(801, handler);
		}

		/// <summary>
		/// Remove PLC handler 
		/// </summary>
		public void RemovePlcHandler()
		{
			if (!ConfigurationFile.readBool("ConnectDAQ", true))
			{
				return;
			}

			try
			{
				if (this._notifyId != -1)
				{
					AdsManager.RemoveVariableHandle(801, this._notifyId);
					this._notifyId = -1;
				}
			}
			catch (Exception ex)
			{
				// Failures during removal are logged and not rethrown, and _notifyId then keeps
				// its old value.
				MlgLogger.Instance.WriteLogEntryAssync(ex, "Remove PLC handler", TraceEventType.Error);
			}
		}
	}
}
