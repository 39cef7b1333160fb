namespace Cynerix.MultilabGlobal.Service.Components
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using Cynerix.MultilabGlobal.Service.General.Component;
	using Cynerix.MultilabGlobal.Service.General.DataEntities;
	using Cynerix.MultilabGlobal.Service.General.Exception;
	using Cynerix.MultilabGlobal.Service.General.Result;
	using Cynerix.MultilabGlobal.Service.General.Sample;
	using Cynerix.MultilabGlobal.Service.General.State;

	/// <summary>
	/// TimeDelayDetector
	/// </summary>
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "The suppression of 'AvoidExcessiveClassCoupling' is approved by Core Team leader Alex Doe (2011/10/17).")]
	[SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", Justification = "The suppression of 'AvoidExcessiveClassCoupling' is approved by Core Team leader Alex Doe (2011/10/17).")]
	public class TimeDelayDetector : ComponentBase
	{
		public delegate void TimeDelayFoundEventHandler(EvaluatedResult result);

		/// <summary>
		/// variable for EvaluationTypeEntity
		/// </summary>
		private EvaluationTypeEntity _evalType;

		/// <summary>
		/// variable for Unit
		/// </summary>
		private Unit _unit;

		/// <summary>
		/// variable for FirstTimeStamp of type DateTime
		/// </summary>
		private DateTime _firstTimeStamp = DateTime.MinValue;

		/// <summary>
		/// variable for Second TimeStamp of type DateTime
		/// </summary>
		private DateTime _secondTimeStamp = DateTime.MinValue;

		/// <summary>
		/// variable for doneSearching
		/// </summary>
		private bool _doneSearching;

		/// <summary>
		/// Gets or sets FirstTimeStamp.
		/// </summary>
		public DateTime FirstTimeStamp
		{
			get
			{
				return _firstTimeStamp;
			}

			set
			{
				_firstTimeStamp = value;
			}
		}

		/// <summary>
		/// Gets or sets SecondTimeStamp.
		/// </summary>
		public DateTime SecondTimeStamp
		{
			get
			{
				return _secondTimeStamp;
			}

			set
			{
				_secondTimeStamp = value;
			}
		}

		/// <summary>
		/// Gets or sets EvaluationType.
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
		/// Gets or sets Unit.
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
		/// Gets or sets DisplayPositions.
		/// </summary>
		public List<int> DisplayPositions { get; set; }

		/// <summary>
		/// Gets or sets NumberOfDecimals.
		/// </summary>
		public int NumberOfDecimals { get; set; }

		/// <summary>
		/// Gets or sets ChannelNumber.
		/// </summary>
		public int ChannelNumber { get; set; }

		/// <summary>
		/// event TimeDelayFound
		/// </summary>
		public event TimeDelayFoundEventHandler TimeDelayFound;

		/// <summary>
		/// Fire notify.
		/// </summary>
		/// <param name="result">
		/// result of EvaluatedResult.
		/// </param>
		private void FireNotify(EvaluatedResult result)
		{
			if (this.TimeDelayFound != null)
			{
				this.TimeDelayFound(result);
			}
		}

		/// <summary>
		/// Do internal work.
		/// </summary>
		/// <param name="sample">
		/// sample of sample.
		/// </param>
		protected override void DoInternalWork(Sample sample)
		{
			// Only one result is ever emitted, on the first sample after Initialize, because
			// _doneSearching is never cleared here.
			if (!_doneSearching)
			{
				EvaluatedResult res;
				// DateTime.MinValue means "not set". Both timestamps must already be set when the
				// first sample arrives, or a NotFound result with value 0 is sent instead.
				if (FirstTimeStamp != DateTime.MinValue && SecondTimeStamp != DateTime.MinValue)
				{
					var diff = (SecondTimeStamp - FirstTimeStamp).TotalMilliseconds;

					// A negative gap is replaced by the fixed value 1.01 ms rather than being
					// reported.
					if (diff < 0)
					{
						diff = 1.01;
					}

					res = new EvaluatedResult();
					res.BeginIndex = int.MinValue;
					res.ChannelNumber = this.ChannelNumber;
					res.DisplayName = _evalType.Description;
					res.EndIndex = int.MinValue;
					res.EvaluationType = _evalType;
					res.Name = _evalType.Name;
					res.NumberOfDecimals = this.NumberOfDecimals;
					res.Quality = EvaluatedResultQuality.Undefined;
					res.State = ResultState.Valid;
					res.Timestamp = sample.Timestamp;
					res.Unit = _unit;
					res.Value = diff;
					res.WindowHeight = 3;
					res.WindowLength = 0.1;
				}
				else
				{
					res = new EvaluatedResult();
					res.BeginIndex = int.MinValue;
					res.ChannelNumber = this.ChannelNumber;
					res.DisplayName = _evalType.Description;
					res.EndIndex = int.MinValue;
					res.EvaluationType = _evalType;
					res.Name = _evalType.Name;
					res.NumberOfDecimals = this.NumberOfDecimals;
					res.Quality = EvaluatedResultQuality.Undefined;
					res.State = ResultState.NoCalculation;
					res.Timestamp = sample.Timestamp;
					res.Unit = _unit;
					res.Value = 0;
					res.WindowHeight = 3;
					res.WindowLength = 0.1;
				}

				res.DisplayPosition = this.GetDisplayPosition(res);

				this.FireNotify(res);

				this._doneSearching = true;
			}
		}

		/// <summary>
		/// Get display position.
		/// </summary>
		/// <param name="evaluationresult">
		/// evaluation result of EvaluatedResult.
		/// </param>
		private int GetDisplayPosition(EvaluatedResult evaluationresult)
		{
			// DisplayPositions is not checked in Initialize, so it must be set before the first
			// sample arrives.
			return this.DisplayPositions.Contains(evaluationresult.EvaluationType.EvaluationTypeId) ? this.DisplayPositions.IndexOf(evaluationresult.EvaluationType.EvaluationTypeId) : -1;
		}

		/// <summary>
		/// Initialize
		/// </summary>
		protected override void Initialize()
		{
			if (this._evalType == null)
			{
				throw new NotProperlyInitializedException("EvaluationType not properly initialized.");
			}

			if (this._unit == null)
			{
				throw new NotProperlyInitializedException("Unit not properly initialized.");
			}
		}
	}
}
