using System.Collections.ObjectModel;
using Cynerix.MultilabGlobal.Service.General.Application;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Place;

namespace Cynerix.MultilabGlobal.Service.General.Instrument
{
    /// <summary>
    /// The instrument as the data acquisition clients see it: they report events from outside the
    /// measurement (bath level, probe removal) to the application of a place through it.
    /// </summary>
    public abstract class InstrumentBase
    {
        public abstract void InitializeInstrument(Collection<DataSourceConfiguration> config, bool startBeckhoffCommunication = false,
                                                  bool simulateMeasurements = false);

        public abstract void DestroyInstrument();

        public abstract void ExternalEventOccured(Places place, ExternalEvent occuredEvent);

        public abstract void ProbeRemovalByExternalApplication(Places place);
    }
}
