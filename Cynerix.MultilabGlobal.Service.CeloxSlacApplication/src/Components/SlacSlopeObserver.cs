/*
 * Finds, on one channel, the window of samples with the smallest rounded rise. Samples are kept in
 * one list: the first part stays in arrival order and the rest is sorted by channel value.
 * Initialize must run first; it turns the configured times and sample rate into sample counts and
 * a starting window position. Each DoInternalWork call inserts a sample using a newly built
 * SampleComparer. Once enough samples exist, it slides a fixed-width window from the best position
 * so far and writes the flattest rise into the shared Flow status. BestSampleFound fires when that
 * rise is below MaximumSlope.
 */
using Cynerix.MultilabGlobal.Service.CeloxSlacApplication.Analysis;
using Cynerix.MultilabGlobal.Service.General.Component;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Exception;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.MultilabGlobal.Service.General.Sample;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Cynerix.MultilabGlobal.Service.CeloxSlacApplication.Components
{
	public class SlacSlopeObserver : ComponentBase
	{
		private List<Sample> _samples;
		private Flow _flow;
		private int _channelNumber = -1;
		private TimeSpan _waitTime = TimeSpan.MinValue;
		private TimeSpan _evalDelayTime = TimeSpan.MinValue;
		private double _maximumSlope = double.NaN;
		private int _sampleRate = -1;
		private int _evaluationSize = -1;
		private int _waitSampleCount = -1;
		private int _evalDelaySampleCount = -1;
		private int _bestIndex = -1;
		private double _smallestSlope = double.NaN;
		private Sample _bestSample = null;

		public SlacSlopeObserver( Flow flow = null )
		{
			_flow = flow ?? new Flow();
		}

		/// <summary>
		/// Sorts null first, then samples whose SampleIndex is at or below the threshold, in index
		/// order. All later samples follow, sorted by their value on the channel.
		/// </summary>
		public sealed class SampleComparer : IComparer<Sample>
		{
			private int _channelNumber;
			private double _threshold = double.MaxValue;

			public SampleComparer( SlacSlopeObserver owner )
			{
				if( owner == null )
				{
					throw new ArgumentNullException( "owner" );
				}

				_channelNumber = owner._channelNumber;

				// The threshold is the SampleIndex of the count-th earliest sample. With fewer
				// samples than count it stays double.MaxValue, so every sample counts as early and
				// the whole list stays in index order.
				int count = owner._evalDelaySampleCount;
				var list = new List<Sample>( owner._samples );
				list.Sort( ( x, y ) => { return x.SampleIndex.CompareTo( y.SampleIndex ); } );
				if( list.Count >= count )
				{
					_threshold = list[count - 1].SampleIndex;
				}
			}

			public SampleComparer( int channelNumber, double threshold )
			{
				_channelNumber = channelNumber;
				_threshold = threshold;
			}

			public int Compare( Sample x, Sample y )
			{
				if( x == null && y == null )
				{
					return 0;
				}

				if( x == null )
				{
					return -1;
				}

				if( y == null )
				{
					return 1;
				}

				var isXBefore = x.SampleIndex <= _threshold;
				var isYBefore = y.SampleIndex <= _threshold;

				if( isXBefore ^ isYBefore )
				{
					if( isXBefore )
					{
						return -1;
					}
					else
					{
						return 1;
					}
				}

				if( isXBefore && isYBefore )
				{
					return x.SampleIndex.CompareTo( y.SampleIndex );
				}

				if ( !isXBefore && !isYBefore )
				{
					SampleValue valueX = x.Values[_channelNumber];
					SampleValue valueY = y.Values[_channelNumber];
					return valueX.Value.CompareTo( valueY.Value );
				}

				return 0;
			}

			public double Threshold
			{
				get
				{
					return _threshold;
				}
			}

			public int ChannelNumber
			{
				get
				{
					return _channelNumber;
				}
			}
		}

		public Flow Flow
		{
			get
			{
				return _flow;
			}
		}

		/// <summary>
		/// Wraps the live list rather than copying it, so later inserts show through.
		/// </summary>
		public ReadOnlyCollection<Sample> ReadOnlySamples
		{
			get
			{
				return new ReadOnlyCollection<Sample>( _samples );
			}
		}

		public double MaximumSlope
		{
			get
			{
				return _maximumSlope;
			}

			set
			{
				_maximumSlope = value;
			}
		}

		public TimeSpan WaitTime
		{
			get
			{
				return _waitTime;
			}

			set
			{
				_waitTime = value;
			}
		}

		public TimeSpan EvalDelayTime
		{
			get
			{
				return _evalDelayTime;
			}

			set
			{
				_evalDelayTime = value;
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

		public double SmallestSlope
		{
			get
			{
				return _smallestSlope;
			}
		}

		public Sample BestSample
		{
			get
			{
				return _bestSample;
			}
		}

		public int WaitTimeSampleCount
		{
			get
			{
				return _waitSampleCount;
			}
		}

		public int EvalDelaySampleCount
		{
			get
			{
				return _evalDelaySampleCount;
			}
		}

		public event EventHandler BestSampleFound;
		protected virtual void RaiseBestSampleFound()
		{
			var handler = BestSampleFound;

			if( handler != null )
			{
				handler( this, EventArgs.Empty );
			}
		}

		/// <summary>
		/// A NaN on the observed channel makes DoInternalWork drop the sample without storing it.
		/// </summary>
		private bool SampleIsValid( Sample sample )
		{
			if( double.IsNaN( sample.Values[ChannelNumber].Value ) == true )
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// BinarySearch returns the complement of the insertion point when no equal entry exists,
		/// and ~ turns it back. Otherwise the new sample goes in at the matching entry's index,
		/// ahead of it.
		/// </summary>
		private int Insert( Sample value, IComparer<Sample> comparer )
		{
			int index = _samples.BinarySearch( value, comparer );
			index = index < 0 ? ~index : index;
			_samples.Insert( index, value );

			return index;
		}

		protected override void DoInternalWork( Sample sample )
		{
			if( sample == null )
			{
				throw new ArgumentNullException( "sample" );
			}

			if( SampleIsValid( sample ) == true )
			{
				// find the insertion index
				int index = Insert( sample, new SampleComparer( this ) );

				// only consider samples after the wait time!
				if( _samples.Count >= _waitSampleCount )
				{
					// right trails left by evaluationSize-1, so each window spans evaluationSize
					// entries. From the initial _bestIndex, right starts at _evalDelaySampleCount,
					// the first value-sorted entry.
					int left = _bestIndex;
					int right = left - _evaluationSize + 1;

					while( left <= _samples.Count - 1 )
					{
						double slope = _samples[left].Values[_channelNumber].Value - _samples[right].Values[_channelNumber].Value;
						// Math.Round rounds to even by default: a rise of 0.25 becomes 2.5, rounds
						// to 2, giving 0.2.
						double actualSlope = Math.Round( 10.0 * slope ) / 10.0;
						// Using <= lets a later window with an equal rounded rise replace the
						// earlier one.
						if( Math.Abs( actualSlope ) <= Math.Abs( _smallestSlope ) )
						{
							_smallestSlope = actualSlope;
							Flow.Status.BestMaxSlope = _smallestSlope;
							// The flags go on the entry for the newly arrived sample, not on the
							// window's sample.
							Flow[sample].FlagBestMaxSlope = true;

							// The best position only moves to a window end at or above the current
							// best value, and the next call's scan starts there.
							if( _bestSample == null || _samples[left].Values[_channelNumber].Value >= _bestSample.Values[_channelNumber].Value )
							{
								_bestSample = _samples[left];
								_bestIndex = left;
								Flow.Status.BestPoint = _bestSample.Values[_channelNumber].Value;
								Flow[sample].FlagBestPoint = true;
							}

							if( _smallestSlope < _maximumSlope )
							{
								RaiseBestSampleFound();
							}
						}

						// increment both indices
						left++;
						right++;
					}
				}
			}
		}

		protected override void Initialize()
		{
			if( _sampleRate <= 0 )
			{
				throw new NotProperlyInitializedException( "sample rate must be a strict postive number" );
			}

			if( _channelNumber == -1 )
			{
				throw new NotProperlyInitializedException( "channel number cannot be -1" );
			}

			if( double.IsNaN( _maximumSlope ) == true )
			{
				throw new NotProperlyInitializedException( "maximum slope must be set" );
			}

			_samples = new List<Sample>();
			// Positive infinity makes the first computed rise always win.
			_smallestSlope = double.PositiveInfinity;
			// At 100 Hz with a 1 s eval delay and a 2 s wait, the counts are: evaluation size 51,
			// delay count 101, wait count 201 and best index 151. A wait count below the best
			// index is raised to it.
			_evaluationSize = _sampleRate / 2 + 1;
			_evalDelaySampleCount = Convert.ToInt32( Math.Ceiling( _evalDelayTime.TotalSeconds * _sampleRate ) ) + 1;
			_waitSampleCount = Convert.ToInt32( Math.Ceiling( _waitTime.TotalSeconds * _sampleRate ) ) + 1;
			_bestIndex = _evalDelaySampleCount + _evaluationSize - 1;

			if( _waitSampleCount < _bestIndex)
			{
				_waitSampleCount = _bestIndex;
			}
		}
	}
}
