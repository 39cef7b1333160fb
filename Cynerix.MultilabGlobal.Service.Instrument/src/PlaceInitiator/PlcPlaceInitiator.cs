/*
 * Passes queued samples straight through: each worker pass dequeues at most one sample and
 * transmits it unchanged, with no lost-sample or reception checks.
 */
using Cynerix.MultilabGlobal.Service.General.Instrument;
using System.Collections.Concurrent;
namespace Cynerix.MultilabGlobal.Service.Instrument.PlaceInitiator
{
    public class PlcPlaceInitiator : PlaceInitiatorBase
    {        
        protected override void ProcesSamples()
        {            
            InstrumentSample sample;

            _sampleQueue.TryDequeue(out sample);

            if (sample!=null)
              FireTransmitSample(sample);
        } 
    }
}
