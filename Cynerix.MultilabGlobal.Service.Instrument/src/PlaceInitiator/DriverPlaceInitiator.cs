using Cynerix.iM2.General.Utils;
using Cynerix.MultilabGlobal.Ads;
using Cynerix.MultilabGlobal.Ads.Enums;
using Cynerix.MultilabGlobal.Ads.EventsArgs;
using Cynerix.MultilabGlobal.Clients.InternalClients;
using Cynerix.MultilabGlobal.Service.General.Instrument;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.iM2.Logging;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;

namespace Cynerix.MultilabGlobal.Service.Instrument.PlaceInitiator
{
  [System.CLSCompliant(false)]
  public class DriverPlaceInitiator : PlaceInitiatorBase
  {
    #region Variables
    

    internal class TransmittedSample
    {
      public long TimeStamp {get;set;}
      public bool IsMissedSample {get;set;}
    }

    // var used to calculate if the interval of smp is too big.
    private double _sampleInterval = -1;
    private double _secondsOfLostSamples = -1;    
    private int _maxNumberOfLostSamples = -1;

    private List<TransmittedSample> _transmittedSamples = new List<TransmittedSample>();
    private int _maxBufferLength = -1;
    private int _maxNumberLostSamplesInBuffer = -1;

    //variables for counting lost samples via pulse
    private int _pulseAfterLastSample = -1;
    private Stopwatch _sampleIntervalWatch;
    // variable used to registre pulses in adsdll 
    private int _pulseId = -1;
    // used to calculate if the interval of smp is too big.
    private long _previousTimeStamp = -1;
    private bool _missingSamplesEnabled;

    LockingObject _lockObj = new LockingObject();
    #endregion

    #region Constructor

    /// <summary>
    /// sampleInterval and secondsOfLostSamples must share a unit; their ratio is the lost-sample
    /// threshold, e.g. 5 s / 0.5 s gives 10.
    /// </summary>
    public DriverPlaceInitiator(double sampleInterval, double secondsOfLostSamples, int maxNumberOfLostSamplesInBuffer, int maxBufferSize)
    {
      _missingSamplesEnabled = ConfigurationFile.readBool("EnableMissingSamples");
      this._sampleInterval = sampleInterval;
      this._secondsOfLostSamples = secondsOfLostSamples;
      this._maxBufferLength = maxBufferSize;
      this._maxNumberLostSamplesInBuffer = maxNumberOfLostSamplesInBuffer;

      // Calculate the biggest allowed number of not received samples
      _maxNumberOfLostSamples = (int)(_secondsOfLostSamples / _sampleInterval);

      _pulseAfterLastSample = 0;

      //Sample interval watch
      _sampleIntervalWatch = new Stopwatch();
      // Started here so the first LostSamplesCheck measures time since construction rather than
      // reading zero.
      _sampleIntervalWatch.Start();
    }
    #endregion

    #region Protected Member Functions
    protected override void OnStop()
    {
      _sampleIntervalWatch.Stop();
    }

    #endregion

    #region Public Member Functions

    /// <summary>
    /// The sample interval is kept from construction, so the threshold is recomputed against the
    /// original interval.
    /// </summary>
    public void ReInitializeMissingSamplesParameters(double secondsOfLostSamples, int maxNumberOfLostSamplesInBuffer, int maxBufferSize)
    {
      this._secondsOfLostSamples = secondsOfLostSamples;
      this._maxBufferLength = maxBufferSize;
      this._maxNumberLostSamplesInBuffer = maxNumberOfLostSamplesInBuffer;

      // Calculate the biggest allowed number of not received samples
      _maxNumberOfLostSamples = (int)(_secondsOfLostSamples / _sampleInterval);
    }

    public override void Reset()
    {
      _previousTimeStamp = -1;
    }

    #endregion

    #region Process and return samples

    /// <summary>
    /// Order matters: gaps before this sample are filled and transmitted first, so consumers
    /// receive samples in timestamp order.
    /// </summary>
    protected override void ProcesSamples()
    {
      InstrumentSample sample;

      _sampleQueue.TryDequeue(out sample);

      if (sample != null)
      {
        LostSamplesCheck(sample);
        FireTransmitSample(sample);

        if (_missingSamplesEnabled)
        {
          // A NaN voltage on the first channel marks the sample as missed for the bad-reception
          // window.
          AddTransmittedSample(sample, double.IsNaN(sample.Values[0].Voltage)); // is a missed sample
        }

        // Restarting only after a real sample lets the pulse handler measure time since the last
        // received sample.
        _sampleIntervalWatch.Restart();
      }
    }

    public override void SampleIsAddedToQueue()
    {
      base.SampleIsAddedToQueue();
    }


    private void AddTransmittedSample(InstrumentSample sample, bool IsMissedSample)
    {
      // Add new Sample
      _transmittedSamples.Add(new TransmittedSample 
      { 
        TimeStamp = LostSamplesHelper.ParseTimeStamp(sample.Timestamp),
        IsMissedSample = IsMissedSample
      });
      
      // Delete first sample if buffer max increased
      if(_transmittedSamples.Count > _maxBufferLength)
      {
        // The oldest entries are removed until the window is back at its maximum, also after the
        // maximum was lowered.
        _transmittedSamples.RemoveRange(0, _transmittedSamples.Count - System.Math.Max(_maxBufferLength, 0));
      }

      // Check if the number of lostSamples in the range of the buffer is increased
      if (_transmittedSamples.Count == _maxBufferLength)
      { 
        // Counted only once the window is full, so a short run at start never triggers bad
        // reception.
        int numberOfAllowedMissedSamples = _transmittedSamples.FindAll(s => s.IsMissedSample == true).Count;

        if (numberOfAllowedMissedSamples >= _maxNumberLostSamplesInBuffer)
        {
          FireBadReception();
        }
      }
    }

    private void LostSamplesCheck(InstrumentSample sample)
    {
      // No valid check possible if too much time between samples -> pulse will overwrite lost check!
      if (_sampleIntervalWatch.ElapsedMilliseconds < 2000)
      {
        var generatedSamples = LostSamplesHelper.GenerateSamples(sample.Timestamp, _previousTimeStamp, sample.Values.Count);
        if (generatedSamples.Any())
        {
          MlgLogger.Instance.WriteLogEntryAssync(string.Format("{2}: Missing samples between {0} and  {1}", _previousTimeStamp, sample.Timestamp, Place),
          CategorySource.Trace | CategorySource.General, TraceEventType.Information, PriorityFilter.Instrument | PriorityFilter.Debug | PriorityFilter.Warning);

          foreach (var generatedSample in generatedSamples)
          {
            FireTransmitSample(generatedSample);
            // Generated samples always count as missed, even when EnableMissingSamples is off they
            // are still transmitted.
            AddTransmittedSample(generatedSample, true);
            
            MlgLogger.Instance.WriteLogEntryAssync(string.Format("{0}: Generated sample at {1}", Place, generatedSample.Timestamp), CategorySource.Trace | CategorySource.General, 
                                                                             TraceEventType.Information, PriorityFilter.Instrument | PriorityFilter.Debug | PriorityFilter.Warning);
          }
        }

      }
      // Updated even when the check is skipped, so the next gap is measured from this sample.
      _previousTimeStamp = sample.Timestamp;
    }

    private void IncreasePulse()
    {
      lock (_lockObj)
      {        
        _pulseAfterLastSample++;          
      }
    }

    private void ResetPulse()
    {
      lock (_lockObj)
      {        
        _pulseAfterLastSample = 0;
      }
    }

    #endregion

    #region ads-dll Sample Counting

    private void InitPulse()
    {
      // Each notification from this handle is counted as one pulse after the last sample.
      _pulseId = AdsManager.AddDeviceNotification(301, 0xF020, 0x20, 1, TransferMode.OnChange, 100, 100, typeof(byte));

      AdsManager.NotificationHandler e = (sender, args) =>
      {
        if (_pulseId == args.NotificationHandle)
        {
          IncreasePulse();
          // The count is read here outside the lock, so it may already differ from the incremented
          // value.
          ConsecutiveSamplesLost(_pulseAfterLastSample);
        }
      };

      AdsManager.AdsNotification(301, e); // Open Notification   
    }


    public void ConsecutiveSamplesLost(int samples)
    {
      if (_missingSamplesEnabled)
      {
        //First check if it is not the first received sample after the sequence.
        //Since the pulse will also be fired after a sequence.
        if (_previousTimeStamp != -1)
        {
          if (_sampleIntervalWatch.ElapsedMilliseconds < 2000)
          {
            //Only check if more samples are lost then allowed
            if (_pulseAfterLastSample > _maxNumberOfLostSamples)
            {
              // The count resets only after a report, so it keeps growing until it exceeds the
              // threshold.
              FireSamplesLost(_pulseAfterLastSample);

              ResetPulse();
            }
          }
        }
      }
    }
    #endregion  
  }
}
