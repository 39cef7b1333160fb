/*
 * Buffers instrument samples in a concurrent queue and drains it on a background thread, passing
 * the work to the subclass's ProcesSamples. Producers call AddSampleToQueue. Start sets the
 * running flag and launches the worker, and Stop clears the flag so the loop ends after its
 * current pass. Subclasses report through FireTransmitSample, FireSamplesLost and
 * FireBadReception, which raise the public events and log. FireTransmitSample also forwards a
 * raw-samples argument to the client manager.
 */
#region Usings
using System;
using System.Linq;
using Cynerix.MultilabGlobal.Service.General.Place;
using System.Threading;
using System.Diagnostics;
using Cynerix.iM2.Logging;
using Cynerix.MultilabGlobal.Service.General.Instrument;
using System.Collections.Concurrent;
#endregion

namespace Cynerix.MultilabGlobal.Service.Instrument.PlaceInitiator
{
  public abstract class PlaceInitiatorBase
  {
    #region Events and Delegates

    public delegate void DoTransmitSampleEventHandler(InstrumentSample sample);
    public delegate void DoConsecutiveSamplesLostEventHandler(int numberOfLostSamples, Places place);
    public delegate void DoBadReceptionSignalEventHandler(Places place);

    public event DoTransmitSampleEventHandler TransmitSample;
    public event DoConsecutiveSamplesLostEventHandler SamplesLost;
    public event DoBadReceptionSignalEventHandler BadReceptionSignal;
    #endregion

    #region Variables

    /// <summary>
    /// This is protected so subclasses can dequeue from it in ProcesSamples. Being concurrent, it
    /// lets producer threads enqueue while the worker dequeues, with no extra lock.
    /// </summary>
    [CLSCompliant(false)]
    protected ConcurrentQueue<InstrumentSample> _sampleQueue = new ConcurrentQueue<InstrumentSample>();

    /// <summary>
    /// Volatile, so the worker loop in DoWork sees the false written by Stop and exits instead of
    /// reading a cached true.
    /// </summary>
    private volatile bool _transmitSamples;

    /// <summary>
    /// These counters belong to each instance, so every initiator's first started thread is
    /// numbered 1. The Interlocked increment in Start only matters for concurrent Start calls on
    /// the same instance.
    /// </summary>
    private long _driverPlaceThreadIndex = 0;
    private long _plcPlaceThreadIndex = 0;
    public Cynerix.MultilabGlobal.Service.General.Place.Places Place;
    #endregion

    #region Public Member functions
    public void AddSampleToQueue(InstrumentSample sample)
    {
      _sampleQueue.Enqueue(sample);
      // Hook that runs after each enqueue; the base version does nothing.
      SampleIsAddedToQueue();
    }

    /// <summary>
    /// Keeps calling TryDequeue until it reports an empty queue, discarding each sample.
    /// </summary>
    public void ClearQueue()
    { 
      InstrumentSample sample;
      while (_sampleQueue.TryDequeue(out sample)) ; // pop every entry
    }

    public virtual void SampleIsAddedToQueue()
    {
    }

    public void Stop()
    {
      // OnStop runs before the flag is cleared, so a subclass's shutdown step can overlap the
      // worker's last pass.
      OnStop();
      _transmitSamples = false;

      MlgLogger.Instance.WriteLogEntryAssync("PlaceInitiator stopped merging samples", CategorySource.Trace | CategorySource.General, TraceEventType.Information,
                                                  PriorityFilter.Instrument | PriorityFilter.Debug | PriorityFilter.Warning);

    }

    public virtual void Reset()
    {
    }

    #endregion

    #region Protected Member Functions
    
    protected virtual void OnStop()
    {
    }

    public void Start()
    {
      _transmitSamples = true;

      Thread thread = new Thread(DoWork);
      try
      {
        Type t = this.GetType();

        // The comparison is on the exact type, so any further subclass gets no thread name. Its
        // start log entry then reads only " started".
        if (t.Equals(typeof(DriverPlaceInitiator)))
        {
          long result = Interlocked.Increment(ref _driverPlaceThreadIndex);
          thread.Name = "Driver Place Thread " + result;
        }
        else if (t.Equals(typeof(PlcPlaceInitiator)))
        {
          long result = Interlocked.Increment(ref _plcPlaceThreadIndex);
          thread.Name = "PLC Place Thread " + result;
        }
      }
      catch (System.InvalidOperationException ex)
      {
        MlgLogger.Instance.WriteLogEntryAssync(ex, " Start() ", TraceEventType.Error ,PriorityFilter.Instrument | PriorityFilter.Debug | PriorityFilter.Warning);
      }
      catch (System.Exception ex)
      {
        MlgLogger.Instance.WriteLogEntryAssync(ex, " Start() ", TraceEventType.Error, PriorityFilter.Instrument | PriorityFilter.Debug | PriorityFilter.Warning);
      }

      // The thread starts even if naming threw, because both catch blocks only log.
      thread.Start();

      MlgLogger.Instance.WriteLogEntryAssync(thread.Name + " started", CategorySource.OperationalControl | CategorySource.SystemOperation,
                                                TraceEventType.Information, PriorityFilter.Instrument | PriorityFilter.Warning | PriorityFilter.Debug);

      MlgLogger.Instance.WriteLogEntryAssync("PlaceInitiator started merging samples", CategorySource.Trace | CategorySource.General, TraceEventType.Information,
                                                  PriorityFilter.Instrument | PriorityFilter.Debug | PriorityFilter.Warning);
    }

    private void DoWork()
    {
      while (_transmitSamples)
      {
        try
        {
          // When the queue is empty the loop polls every 10 ms rather than blocking. Each
          // ProcesSamples call in the shown subclasses takes at most one sample.
          if (_sampleQueue.Count > 0)
            ProcesSamples();
          else
            Thread.Sleep(10);
        }
        catch (System.Exception ex)
        {
          // The exception is logged and the loop goes on, so one failing pass does not end the
          // worker thread.
          MlgLogger.Instance.WriteLogEntryAssync(ex, "Error " + Thread.CurrentThread.Name + ":", TraceEventType.Error, PriorityFilter.Instrument);
        }
      }
    }

    #endregion

    #region Protected Abstract Member Functions

    //To process samples and return them
    protected abstract void ProcesSamples();

    #endregion

    #region Protected Member Functions 
    //Return samples        
    protected void FireTransmitSample(InstrumentSample sample)
    {
      // With no TransmitSample subscriber, no raw-samples argument is sent to the client manager
      // either.
      if (this.TransmitSample != null)
      {
        TransmitSample.Invoke(sample);

        //Log Samples for DataEngine 
        double lancePosition = double.NaN;

        // A null lance position or a NaN position leaves NaN in the raw-samples argument.
        if (sample.LancePosition != null && !double.IsNaN(sample.LancePosition.Position))
          lancePosition = sample.LancePosition.Position;


        Service.General.Argument.MlgOperationArgumentRawSamples arg = new Service.General.Argument.MlgOperationArgumentRawSamples
        {
          Place = this.Place,          
          InstrumentSampleValueList = sample.Values.ToList(),
          LancePosition = lancePosition,
          TimeStamp = sample.Timestamp
        };
        Clients.Classes.MlgClientManager.Instance.Execute(arg);
      }      
    }

    protected void FireSamplesLost(int numberOfLostSamples)
    {
      // The error is logged whether or not anyone is subscribed.
      if (this.SamplesLost != null)
        SamplesLost.Invoke(numberOfLostSamples, this.Place);

      MlgLogger.Instance.WriteLogEntryAssync(string.Format("{0} samples are lost on place {1}", numberOfLostSamples, this.Place), CategorySource.Trace | CategorySource.Error,
                                                              TraceEventType.Error, PriorityFilter.Instrument | PriorityFilter.Debug | PriorityFilter.Warning);
    }

    protected void FireBadReception()
    { 
      if (this.BadReceptionSignal != null)
        BadReceptionSignal.Invoke(this.Place);

      MlgLogger.Instance.WriteLogEntryAssync(string.Format("Bad reception occured on place {0}.", this.Place), CategorySource.Trace | CategorySource.Error,
                                                              TraceEventType.Error, PriorityFilter.Instrument | PriorityFilter.Debug | PriorityFilter.Warning);
    }
    #endregion
  }
}
