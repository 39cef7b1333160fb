/*
 * Pairs a Measurement with the MeasurementInfoView built from it, and raises a change notification
 * whenever either one is replaced.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
	[KnownType(typeof(Measurement))]
	[KnownType(typeof(MeasurementInfoView))]
	public class MeasurementSimulation: DataEntityBase
	{
		private Measurement _measurementData;
		private MeasurementInfoView _measurementInfoViewData;
		

		public Measurement MeasurementData
		{
			get { return _measurementData; }
			set
			{
				_measurementData = value;
				OnPropertyChanged("MeasurementData");
			}
		}

		public MeasurementInfoView MeasurementInfoViewData
		{
			get { return _measurementInfoViewData; }
			set
			{
				_measurementInfoViewData = value;
				OnPropertyChanged("MeasurementInfoViewData");
			}
		}

		/// <summary>
		/// Both fields are set directly, so no change notifications fire during construction. The
		/// view is built from the same measurement and the list of required values.
		/// </summary>
		public MeasurementSimulation(Measurement measurementData, List<string> valuesRequired)
		{
			_measurementData = measurementData;
			_measurementInfoViewData = new MeasurementInfoView(measurementData, valuesRequired);
		}

        /// <summary>
        /// Being private, this constructor forces outside callers to supply a measurement.
        /// </summary>
        private MeasurementSimulation()
        {
            
        }
	}
}
