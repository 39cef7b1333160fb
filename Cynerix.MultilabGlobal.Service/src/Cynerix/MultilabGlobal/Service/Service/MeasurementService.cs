/*
 * Accepts client calls on a single shared WCF service instance and hands them to process-wide
 * singletons. Register captures the caller's callback channel and remote address, registers them
 * with MlgClientManager, and then pushes the current instrument state to that client on a
 * thread-pool thread. Every Send method and Execute passes its argument unchanged to
 * MlgClientManager.Instance.Execute. The manual place take-over calls go to the Instrument
 * singleton and return its result.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using Cynerix.MultilabGlobal.Clients.Classes;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.Fault;
using Cynerix.MultilabGlobal.Service.General.Interface;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.iM2.Logging;
using Cynerix.MultilabGlobal.Service.Service.GlobalErrorHandling;
using Cynerix.MultilabGlobal.Service.Instrument;

namespace Cynerix.MultilabGlobal.Service.Service
{
	/// <summary>
	///     Implements the MLG Contract
	///     <para>
	///         <see cref="Cynerix.MultilabGlobal.Service.General.Interface.IMeasurementContract" />
	///     </para>
	///     <para> Client->Server Communication </para>
	///     <para> To be used by <see cref="Cynerix.MultilabGlobal.Clients.InternalClients.InternalClients.MlgClient" /> </para>
	/// </summary>
	[ServiceBehavior(Namespace = "urn:cynerix:measuring-systems:multilab-global:schemas",
		ConcurrencyMode = ConcurrencyMode.Reentrant, InstanceContextMode = InstanceContextMode.Single)]
	[ErrorHandlerBehaviour(ExceptionToFaultConverter = typeof(ServiceFaultConverter),
		ErrorObserver = typeof(ErrorLogger))]
	public class MeasurementService : WcfServiceBase, IMeasurementContract
	{
		#region C'tor

		public MeasurementService() { }

		#endregion

		#region Implementation of IMeasurementContract

		/// <summary>
		/// Always returns true; a call that completes shows the connection is alive.
		/// </summary>
		public bool KeepAlive()
		{
			return true;
		}

		public void Register(Guid uniqueClientGuid, List<string> interests)
		{
			// OperationContext.Current is read here, on the call's own thread; the queued work
			// item gets the channel through its state argument instead.
			IMlgClientCallbackHandler callbackChannel = OperationContext.Current.GetCallbackChannel<IMlgClientCallbackHandler>();

			// The client's remote address is stored with its registration (Mono's net.tcp does not
			// give it: none then).
			RemoteEndpointMessageProperty endpointProperty =
				OperationContext.Current.IncomingMessageProperties[RemoteEndpointMessageProperty.Name] as
					RemoteEndpointMessageProperty;

			// The address is null when the message has no RemoteEndpointMessageProperty, because
			// of the null-conditional.
			MlgClientManager.Instance.RegisterClient(callbackChannel, uniqueClientGuid, interests, endpointProperty?.Address);

			// Queued only after RegisterClient, so the client is already registered when its first
			// state message is sent. Register returns without waiting for the client to handle the
			// callback.
			ThreadPool.QueueUserWorkItem(state =>
			{
				try
				{
					(state as IMlgClientCallbackHandler).Excecute(
					new MlgOperationArgumentSystemState
					{
						CurrentState = InstrumentStateManager.Instance.CurrentInstrumentState,
						ActionKey = InstrumentStateManager.Instance.CurrentAction
					});
				}
				catch (Exception exc)
				{
					// A failed send is only logged as a warning; the client stays registered.
					MlgLogger.Instance.WriteLogEntryAssync(exc, "failure sending status to client", System.Diagnostics.TraceEventType.Warning, PriorityFilter.FullLogging);
				}
			}, callbackChannel);
		}

		public void UnRegister(Guid uniqueClientGuid)
		{
			// Removes the registration made by Register for the same GUID.
			MlgClientManager.Instance.UnregisterClient(uniqueClientGuid);
		}

		public void SendApplicationInformation(MlgOperationArgumentApplicationInfo operationArg)
		{
			// This method and the other Send methods below go through the same client manager
			// Execute call.
			MlgClientManager.Instance.Execute(operationArg);
		}

		public void SendMeasurementStateChanged(MlgOperationArgumentMeasurement operationArg)
		{
			MlgClientManager.Instance.Execute(operationArg);
		}

		public void SendMeasurementSamples(MlgOperationArgumentSamples operationArg)
		{
			MlgClientManager.Instance.Execute(operationArg);
		}

		public void SendCalculatedResults(MlgOperationArgumentCalculatedResult operationArg)
		{
			MlgClientManager.Instance.Execute(operationArg);
		}

		public void SendEvaluatedResult(MlgOperationArgumentEvaluatedResult operationArg)
		{
			MlgClientManager.Instance.Execute(operationArg);
		}

		public void SendConfigAdc(MlgOperationArgumentConfigADC operationArg)
		{
			MlgClientManager.Instance.Execute(operationArg);
		}

		public bool ManualTakeOverPlace(Places place)
		{
			return Instrument.Instrument.Instrument.Instance.ManualTakeOverPlace(place);
		}

		public bool ReleaseManualTakeOverPlace(Places place)
		{
			// Passes true as the second argument to the instrument's release method.
			return Instrument.Instrument.Instrument.Instance.ReleaseManualTakeOverPlace(place, true);
		}

		public void Execute(MlgOperationArgumentBase operationArg)
		{
			MlgClientManager.Instance.Execute(operationArg);
		}

		#endregion Implementation of IMeasurementContract
	}
}
