/*
 * Stores valid samples on one channel, skips an initial span, then passes every later sample to a
 * chain of analyzer components that is created once that span is reached. Initialize must run
 * first; it checks the settings and derives the window length and the discard count. Analyzer
 * results arrive through _analyzer_EvaluationFound, which deactivates the reporting analyzer and
 * keeps the lowest-Quality result as BestEvaluation. Deactivating this component also stops
 * whichever of the four analyzers are still active.
 */
using Cynerix.MultilabGlobal.Service.General.Component;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Exception;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.MultilabGlobal.Service.General.Sample;
using Cynerix.MultilabGlobal.Service.Components;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cynerix.MultilabGlobal.Service.CeloxSlacApplication.Components
{
	public partial class SlacWindowAnalyzer : ComponentBase
	{
		private Unit _unit;
		private EvaluationTypeEntity _evaluationType;
		private List<Sample> _samples;
		private int _channelNumber = -1;
		private TimeSpan _discardEarliestValuesTime = TimeSpan.MinValue;
		private double _windowHeight = double.NaN;
		private int _sampleRate = -1;
		private int _windowLength = -1;
		/// <summary>
		/// Every result reported so far; each new result is judged against this list.
		/// </summary>
		private List<EvaluatedResult> _candidates = null;
		private int _discardEarliestValuesSampleCount = -1;
		/// <summary>
		/// Null until the chain is created, which happens before the first sample is forwarded.
		/// </summary>
		private ComponentBase _firstComponent = null;
		private SignalAnalyzerStartEnd _q4Analyzer;
		private SignalAnalyzerStartEnd _q3Analyzer;
		private SignalAnalyzerStartEnd _q2Analyzer;
		private SignalAnalyzerStartEnd _q1Analyzer;
		private EvaluatedResult _bestEvaluation = null;

		public SlacWindowAnalyzer()
		{
		}

		public double WindowHeight
		{
			get
			{
				return _windowHeight;
			}

			set
			{
				_windowHeight = value;
			}
		}

		public int WindowLength
		{
			get
			{
				return _windowLength;
			}

			set
			{
				_windowLength = value;
			}
		}

		public TimeSpan DiscardEarliestValuesTime
		{
			get
			{
				return _discardEarliestValuesTime;
			}

			set
			{
				_discardEarliestValuesTime = value;
			}
		}

		public int SampleRate
		{
			get
			{
				return _sampleRate;
			}

			set
			{
				_sampleRate = value;
			}
		}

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

		public EvaluationTypeEntity EvaluationType
		{
			get
			{
				return _evaluationType;
			}

			set
			{
				_evaluationType = value;
			}
		}

		public EvaluatedResult BestEvaluation
		{
			get
			{
				return _bestEvaluation;
			}
		}

		public int DiscardEarliestValuesTimeSampleCount
		{
			get
			{
				return _discardEarliestValuesSampleCount;
			}
		}

		public event EventHandler BestEvaluationFound;
		protected virtual void RaiseBestEvaluationFound()
		{
			var handler = BestEvaluationFound;

			if( handler != null )
			{
				handler( this, EventArgs.Empty );
			}
		}

		private bool SampleIsValid( Sample sample )
		{
			if( double.IsNaN( sample.Values[ChannelNumber].Value ) == true )
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// The new result is added before the check, so it is also compared with itself. It becomes
		/// best when no stored result has a lower Quality, so a later result with equal Quality
		/// replaces the earlier best. For example, qualities 3, 5 and 2 make the first and then the
		/// third result best.
		/// </summary>
		private void _analyzer_EvaluationFound(SignalAnalyzerBase sender, EvaluatedResult evaluationresult)
		{
            // Each analyzer is deactivated after reporting a result here.
            sender.Deactivate();
			_candidates.Add( evaluationresult );

			if( !_candidates.Any( candidate => ( candidate.Quality < evaluationresult.Quality ) ) )
			{
				_bestEvaluation = evaluationresult;

				RaiseBestEvaluationFound();
			}
		}

		/// <summary>
		/// Analyzers that already reported were deactivated in _analyzer_EvaluationFound; only
		/// those still active are stopped here.
		/// </summary>
		protected override void OnDeactivating()
		{
			base.OnDeactivating();

			if(_q4Analyzer.State == General.State.ComponentState.Active)
            {
                _q4Analyzer.Deactivate();
            }
			if(_q3Analyzer.State == General.State.ComponentState.Active)
            {
                _q3Analyzer.Deactivate();
            }
			if(_q2Analyzer.State == General.State.ComponentState.Active)
            {
                _q2Analyzer.Deactivate();
            }
			if(_q1Analyzer.State == General.State.ComponentState.Active)
            {
                _q1Analyzer.Deactivate();
            }
		}

		protected override void DoInternalWork( Sample sample )
		{
			if ( sample == null )
			{
				throw new ArgumentNullException( "sample" );
			}

			if( SampleIsValid( sample ) == true )
			{
				_samples.Add( sample );
				int count = _samples.Count;

				// only consider samples after the earliest time!
				if( count >= _discardEarliestValuesSampleCount )
				{
					// now check whether analysis need to start
					if( count == Math.Max( _discardEarliestValuesSampleCount, 1 ) )
					{
						// Math.Max makes a zero discard count create the chain on the first
						// sample, and the equality test creates it only once. With a count of 150,
						// samples 1 to 149 are only stored; the 150th creates the chain and is the
						// first sample forwarded.
						CreateComponentChain();
					}

					// anyway send the sample to the first analyzer component...
					_firstComponent.SampleArrived( sample );
				}
			}
		}

		protected override void Initialize()
		{
			if( _evaluationType == null )
			{
				throw new NotProperlyInitializedException( "evaluation type not set" );
			}

			if( _unit == null )
			{
				throw new NotProperlyInitializedException( "unit not set" );
			}

			if( _sampleRate <= 0 )
			{
				throw new NotProperlyInitializedException( "sample rate must be a strict postive number" );
			}

			if( _channelNumber == -1 )
			{
				throw new NotProperlyInitializedException( "channel number cannot be -1" );
			}

			if( double.IsNaN( _windowHeight ) == true )
			{
				throw new NotProperlyInitializedException( "window height must be set" );
			}

			_samples = new List<Sample>();
			_candidates = new List<EvaluatedResult>();
			// -1 means unset. The default is half the sample rate plus one, which is 51 at 100 Hz,
			// the same size as the slope observer's window.
			if( _windowLength == -1 )
			{
				_windowLength = _sampleRate / 2 + 1;
			}
			// Unlike the slope observer no extra sample is added: 1.5 s at 100 Hz gives 150. A
			// negative result is taken as zero, so the chain is created on the first valid sample.
			_discardEarliestValuesSampleCount = Convert.ToInt32( Math.Max( 0.0, Math.Ceiling( _discardEarliestValuesTime.TotalSeconds * _sampleRate ) ) );
		}
	}
}
