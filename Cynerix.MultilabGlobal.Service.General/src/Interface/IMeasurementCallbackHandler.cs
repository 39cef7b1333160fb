using Cynerix.MultilabGlobal.Service.General.Application;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
using Cynerix.MultilabGlobal.Service.General.Lamp;
using Cynerix.MultilabGlobal.Service.General.Result;
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace Cynerix.MultilabGlobal.Service.General.Interface
{
	/// <summary>
	/// Callback contract pushed from the service to clients. Every operation is one-way, so the
	/// service never waits for the client, and a client failure is never reported back to the
	/// caller.
	/// </summary>
	public interface IMeasurementCallbackHandler
	{
		/// <summary>
		/// Notifies the client, that the measurement has started.
		/// </summary>
		[OperationContract(IsOneWay = true)]
		void Started();

		/// <summary>
		/// Notifies the client, that the measurement has stopped. Tells the measurement end time
		/// that the measurement object has at this moment.
		/// </summary>
		/// <param name="measurementEndTime">Measurement end
		/// time</param>
		[OperationContract(IsOneWay = true)]
		void Stopped(DateTime measurementEndTime);

		/// <summary>
		/// Sends messages. Used in manual mode.
		/// </summary>
		[OperationContract(IsOneWay = true)]
		void EvaluatedResult(EvaluatedResult evaluatedResult);

		/// <summary>
		/// Sends the calculated results of a measurement to the client. The list may hold several
		/// results in one call.
		/// </summary>
		[OperationContract(IsOneWay = true)]
		void CalculatedResult(List<CalculatedResult> calculatedResultList);

		/// <summary>
		/// Sends raw channel samples to the client as a batch, with one list per call rather than
		/// one call per sample.
		/// </summary>
		[OperationContract(IsOneWay = true)]
		void SendSamples(List<ChannelSample> channelSamplelist);

		/// <summary>
		/// Sends <see cref="ErrorMesssage"/> to client
		/// </summary>
		[OperationContract(IsOneWay = true)]
		void ErrorMessage(ErrorMesssage message);

		/// <summary>
		/// Sends <see cref="Lamps"/> information for on/off
		/// </summary>
		[OperationContract(IsOneWay = true)]
		void LampsState(Lamps lamp);

		/// <summary>
		/// Sends application information to client.
		/// </summary>
		[OperationContract(IsOneWay = true)]
		void ApplicationInfo(ApplicationInfo info);
	}
}
