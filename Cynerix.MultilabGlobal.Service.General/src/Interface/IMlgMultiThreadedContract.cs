using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Fault;
using Cynerix.MultilabGlobal.Service.General.Place;
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace Cynerix.MultilabGlobal.Service.General.Interface
{
	/// <summary>
	/// Contract for history queries and exports. It uses a different namespace from the other
	/// contracts, so clients must bind to this namespace. Every operation is request-reply and
	/// reports failures as a ServiceFault. The export operations return the zip bytes together with
	/// the count of exported measurements. Paging is by window: "from" is the first index and
	/// "step" is the window size. For example, from=20 and step=10 asks for the views at indexes 20
	/// to 29. The whole zip is returned in one byte array, so large exports are bounded by the
	/// binding's maximum message size.
	/// </summary>
	[ServiceContract(Namespace = ("urn:cynerix:draritor:multilab-global:contract"))]
	[CLSCompliant(false)]
	public interface IMlgMultiThreadedContract
	{
		/// <summary>
		/// Gets the filtered measurement data from the database
		/// </summary>
		/// <param name="timestampFormat">Which format shall be used for exported date and time</param>
		/// <returns>A Tuple with the bytes of the zip file (first), the count of the exported measurements (second)</returns>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		Tuple<byte[], int> GetMeasurementInfoViewsBCPFiltered(List<string> applicationDisplayNames,
															  List<Places> places,
															  List<MeasurementType> measurementTypes,
															  bool exportOnlyErrors,
															  string heatNumber,
															  DateTime dateFrom,
															  DateTime dateTill,
															  List<string> evaluationIds,
															  bool includeSamples,
															  bool includeErrorMessages,
															  string timestampFormat,
															  bool exportInsulation,
															  bool exportCjc);

		/// <summary>
		/// Gets the data of one or multiple measurements from the database
		/// </summary>
		/// <param name="timestampFormat">Which format shall be used for exported date and time</param>
		/// <returns>A Tuple with the bytes of the zip file (first), the count of the exported measurements (second)</returns>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		Tuple<byte[], int> GetMeasurementInfoViewsBCPSelection(List<string> measurementIds,
															   List<string> evaluationIds,
															   bool includeSamples,
															   string timestampFormat,
															   bool exportInsulation,
															   bool exportCjc,
															   bool exportOnlyErrors,
															   bool exportErrorMessages);

		/// <summary>
		/// Gathers all warning of the user into a list
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		List<UserWarning> GetAllUserWarnings();

		/// <summary>
		/// Gets a list of <see cref="MeasurementInfoView"/> objects within the history considering the given filter settings.
		/// </summary>
		/// <param name="step">Window step. Indicates how many measurement info views are in the window.</param>
		/// <param name="from">The first measurement info view index within the window.</param>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		List<MeasurementInfoView> GetMeasurementInfoViewsFiltered(int step,
																  int from,
																  List<MeasurementType> measurementTypes,
																  List<string> applicationDisplayNames,
																  DateTime dateFrom,
																  DateTime dateTill,
																  string heatNumber,
																  List<Places> places,
																  bool errorsOnly);

		/// <summary>
		/// Get the duration of the measurement interval at the moment.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		TimeSpan GetCurrentMeasurementInterval(Places place);

		/// <summary>
		/// Gets the current time of the server.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		DateTime GetServerDateTime();
	}
}
