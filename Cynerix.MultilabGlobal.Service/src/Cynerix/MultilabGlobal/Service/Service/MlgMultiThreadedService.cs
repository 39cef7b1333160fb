using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.ServiceModel;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Fault;
using Cynerix.MultilabGlobal.Service.General.Interface;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.Service.Service.GlobalErrorHandling;
using Cynerix.MultilabGlobal.Service.UserWarnings;
using Cynerix.MultilabGlobal.Service.Instrument;
using Cynerix.iM2.Logging;

namespace Cynerix.MultilabGlobal.Service.Service
{
	/// <summary>
	/// Implements the MLG Multi Threaded Contract <see cref="IMlgMultiThreadedContract"/>
	/// <para> Client->Server Communication </para>
	/// </summary>
	[ServiceBehavior(Namespace = "urn:cynerix:measuring-systems:multilab-global:schemas", ConcurrencyMode = ConcurrencyMode.Multiple, InstanceContextMode = InstanceContextMode.Single)]
	[ErrorHandlerBehaviour(ExceptionToFaultConverter = typeof(ServiceFaultConverter), ErrorObserver = typeof(ErrorLogger))]
	public class MlgMultiThreadedService : IMlgMultiThreadedContract
	{
		#region Implementation of IMlgMultiThreadedContract

		/// <summary>
		/// Gets a collection of measurement info views:
		/// </summary>
		public Tuple<byte[], int> GetMeasurementInfoViewsBCPFiltered(List<string> applicationDisplayNames, List<Places> places, List<MeasurementType> measurementTypes, bool exportOnlyErrors, string heatNumber, DateTime dateFrom, DateTime dateTill, List<string> evaluationIds, bool includeSamples, bool includeErrorMessages, string timestampFormat, bool exportInsulation, bool exportCjc)
		{
			// calling operation will be long running, so set the operation timeout to the new value
			OperationContext.Current.Channel.OperationTimeout = WcfConstants.OperationExport;

			// Returns the export as a byte array plus an integer, both produced by the filtered
			// BCP selection.
			return MeasurementInfoView.SelectAllBCPFiltered(applicationDisplayNames, places, measurementTypes, exportOnlyErrors, heatNumber, dateFrom, dateTill, evaluationIds, includeSamples, includeErrorMessages, timestampFormat, exportInsulation, exportCjc);
		}

		public Tuple<byte[], int> GetMeasurementInfoViewsBCPSelection(List<string> measurementIds, List<string> evaluationIds, bool includeSamples, string timestampFormat, bool exportInsulation, bool exportCjc, bool exportOnlyErrors, bool exportErrorMessages)
		{
			// calling operation will be long running, so set the operation timeout to the new value
			OperationContext.Current.Channel.OperationTimeout = WcfConstants.OperationExport;

			// This selects by explicit measurement ids rather than by filter, and also runs under
			// the longer export timeout.
			return MeasurementInfoView.SelectAllBCPSelection(measurementIds, evaluationIds, includeSamples, timestampFormat, exportInsulation, exportCjc, exportOnlyErrors, exportErrorMessages);
		}

		public List<UserWarning> GetAllUserWarnings()
		{
			return UserWarningManager.Instance.GetWarnings();
		}

		public List<MeasurementInfoView> GetMeasurementInfoViewsFiltered(int step, int from, List<MeasurementType> measurementTypes, List<string> applicationDisplayNames, DateTime dateFrom, DateTime dateTill, string heatNumber, List<Places> places, bool errorsOnly)
		{
			// calling operation will be long running, so set the operation timeout to the new value
			OperationContext.Current.Channel.OperationTimeout = WcfConstants.OperationExport;

			// Stays null when the query throws, so callers receive null instead of a fault.
			List<MeasurementInfoView> result = null;
			try
			{
				// Only CheckMate and Normal are taken from measurementTypes; any other type
				// in the list has no effect. A null list throws inside this try, so it is logged
				// and null is returned.
				result = MeasurementInfoView.SelectFiltered(step,
					from,
					(measurementTypes.Contains(MeasurementType.CheckMate)),
					(measurementTypes.Contains(MeasurementType.Normal)),
					errorsOnly,
					applicationDisplayNames,
					dateFrom,
					dateTill,
					heatNumber,
					places);
			}
			catch (Exception exc)
			{
				// Logged under the CustomerQuery priority. The exception is not rethrown, so the
				// caller's query never faults.
				MlgLogger.Instance.WriteLogEntryAssync(exc, "Error query", TraceEventType.Error, PriorityFilter.CustomerQuery);
			}

			return result;
		}

		public TimeSpan GetCurrentMeasurementInterval(Places place)
		{
			// The interval comes from the instrument state manager for the requested place.
			return InstrumentStateManager.Instance.GetMeasurementInterval(place);
		}

		public DateTime GetServerDateTime()
		{
			// The local clock reading is tagged as Utc, so serialization sends it without any time
			// zone conversion.
			return DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Utc);
		}

		#endregion
	}
}
