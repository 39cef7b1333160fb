/*
 * Keeps one client connection to the measurement service and runs service callbacks through a
 * subclass-filled event. `Register` builds a duplex proxy whose callbacks land on this object. It
 * sends the client GUID and its registered interests, then watches the channel for Faulted and
 * Closed. On either event the client takes a new GUID and registers again. `Execute` forwards
 * outgoing operations, and `Unregister` detaches the watchers before it releases the connection.
 * `Execute`, `Register`, `Unregister` and the reconnect handler all lock on the instance, so they
 * never run at the same time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.ServiceModel;

using Cynerix.MultilabGlobal.Clients.Interfaces;
using Cynerix.MultilabGlobal.Service.General;
using Cynerix.MultilabGlobal.Service.General.Adapters;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.Dialogs;
using Cynerix.MultilabGlobal.Service.General.Fault;
using Cynerix.MultilabGlobal.Service.General.Interface;
using Cynerix.iM2.Logging;
using Cynerix.MultilabGlobal.Wpf.Client.Proxies;

namespace Cynerix.MultilabGlobal.Clients.Classes.Base
{
  /// <summary>
  /// Signature of the handlers that subclasses attach to `MlgClientOperationsAll`; each receives
  /// the incoming operation argument unchanged.
  /// </summary>
  public delegate void Operation(MlgOperationArgumentBase operationArgument);

  /// <summary>
  /// With `UseSynchronizationContext` off, WCF runs callbacks on its own threads rather than a
  /// captured UI context, so handlers must marshal UI work themselves.
  /// </summary>
  [CallbackBehavior(UseSynchronizationContext = false)]
  public abstract class MlgClientBase : IMlgClientBase, IMlgClientOperationsAll, IMlgClientCallbackHandler
  {
    public event Action ConnectionLost;

    /// <summary>
    /// Static, so it is shared by every client instance in the process. Once set it is never
    /// cleared in this class, so the failure prompt or `ConnectionLost` fires at most once per
    /// process.
    /// </summary>
    private static volatile bool _prompt = false;
    private const String ServiceName = "MLGService";
    private Guid _uniqueClientGuid = Guid.Empty;

    /// <summary>
    /// Raised by `InvokeOperations` for every callback from the service; subclasses attach their
    /// handlers in `FillDelegate`.
    /// </summary>
    protected event Operation MlgClientOperationsAll;
    private MeasurementServiceAdapter _serviceConnection;
    private ICommunicationObject _comObj;
    virtual protected void OnRegisterOccured() { }
    protected List<string> Interests = new List<string>();
    #region IMlgClientBase

    public MlgClientBase()
    {
      // Runs during base construction, before the GUID is assigned, so overrides of `FillDelegate`
      // must not depend on `UniqueClientGuid`.
      this.FillDelegate();
      this._uniqueClientGuid = Guid.NewGuid();
    }

    virtual protected void FillDelegate()
    {
    }

    protected void RegisterInterest(Type argument)
    {
      // Normalised the same way the manager normalises incoming argument types (full name,
      // trimmed, upper invariant), e.g. `Ns.Foo` becomes `NS.FOO`, so both sides compare equal
      // strings; duplicates are ignored.
      string arg = argument.FullName.Trim().ToUpperInvariant();
      if (!Interests.Contains(arg))
      {
        Interests.Add(arg);
      }
    }

    virtual protected void UnRegisterOccured() { }


    #endregion


    #region IMlgClientOperationsAll

    virtual public void ErrorRequested(MlgOperationArgumentBase operationArgument) { }

    virtual public void ErrorReceived(MlgOperationArgumentBase operationArgument) { }

    #endregion

    #region IMlgClientBase Members

    /// <summary>
    /// Entry point for service callbacks, reached through the `InstanceContext` built in
    /// `Register`.
    /// </summary>
    void IMlgClientCallbackHandler.Excecute(MlgOperationArgumentBase operationArgument)
    {
      InvokeOperations(operationArgument);
    }

    protected virtual void InvokeOperations(MlgOperationArgumentBase operationArgument)
    {
      if (MlgClientOperationsAll != null)
        MlgClientOperationsAll(operationArgument);
    }

    public void Execute(MlgOperationArgumentBase operationArgument)
    {
      // Serialises outgoing calls with `Register`, `Unregister` and reconnects;
      // `_serviceConnection` is only set after `Register` and is null again after `Unregister`.
      lock (this)
      {
        _serviceConnection.Execute(operationArgument);
      }
    }

    public System.Guid UniqueClientGuid
    {
      get { return _uniqueClientGuid; }
    }

    public List<string> ClientInterests
    {
      get { return this.Interests; }
    }

    public IMeasurementContract ServiceConnection
    {
      get { return this._serviceConnection; }
    }

    public void Register()
    {
      try
      {
        lock (this)
        {
          // The `InstanceContext` wraps this object, which is what routes duplex callbacks back
          // into `IMlgClientCallbackHandler.Excecute`.
          MeasurementServiceProxy proxy = new MeasurementServiceProxy(new InstanceContext(this));
          _serviceConnection = new MeasurementServiceAdapter(proxy);

          MlgLogger.Instance.WriteLogEntryAssync(String.Format("Connect client to service. (Client={0};GUID={1};)",
                                                               this.GetType().Name, _uniqueClientGuid), TraceEventType.Information);

          // Sends the interests as they stand now, so `RegisterInterest` calls belong before
          // `Register`.
          _serviceConnection.Register(_uniqueClientGuid, Interests);

          MlgLogger.Instance.WriteLogEntryAssync(String.Format("Client is connected to the service. (Client={0};GUID={1};)",
                                                               this.GetType().Name, _uniqueClientGuid), TraceEventType.Information);

          _comObj = proxy;
          // Hooked only after a successful `Register`, so a failed attempt leaves no handlers
          // attached to the new proxy.
          _comObj.Faulted += new EventHandler(OnConnectionFaulted);
          _comObj.Closed += new EventHandler(OnConnectionLost);

          OnRegisterOccured();
        }
      }
      catch (Exception ex)
      {
        TraceEventType type = TraceEventType.Error;
        // Service-side faults are logged as warnings; any other exception, such as an unreachable
        // endpoint, is logged as an error.
        if (ex is FaultException<ServiceFault>)
        {
          type = TraceEventType.Warning;
        }

        MlgLogger.Instance.WriteLogEntryAssync(ex, String.Format("Register failed. (Client={0};GUID={1};)",
                                                               this.GetType().Name, _uniqueClientGuid), type);

        //Prompt dialog
        if (!_prompt)
        {
          // Only the first failed registration in the process reaches the lines below. Later
          // failures are only logged.
          _prompt = true;

          if (ConnectionLost != null)
          {
            ConnectionLost();
          }
          else
          {
            // With no `ConnectionLost` subscriber, a modal disconnect dialog is shown and the
            // process then exits with code 0.
            new DisconnectedDialog
            {
              Reason = DisconnectedDialog.OfflineReasons.Connection
            }.ShowDialog();

            System.Environment.Exit(0);
          }
        }
      }
    }

    private void OnConnectionLost(object sender, EventArgs e)
    {
      lock (this)
      {
        MlgLogger.Instance.WriteLogEntryAssync(String.Format("The communication between the client and the service has been broken. (Client={0};GUID={1};)",
                                                               this.GetType().Name, _uniqueClientGuid), TraceEventType.Information);
        // Removing with a fresh delegate works because delegate equality compares target and
        // method. Detaching first keeps a second event from the dead proxy from re-entering this
        // path.
        _comObj.Faulted -= new EventHandler(OnConnectionFaulted);
        _comObj.Closed -= new EventHandler(OnConnectionLost);
        // A new GUID makes the service treat the reconnect as a new client rather than a duplicate
        // of the old session. `Register` re-takes this lock, which is allowed because C# locks are
        // reentrant.
        this._uniqueClientGuid = Guid.NewGuid();
        Register();
      }
    }

    private void OnConnectionFaulted(object sender, EventArgs e)
    {
      MlgLogger.Instance.WriteLogEntryAssync(String.Format("The communication got faulted. (Client={0};GUID={1};)",
                                                               this.GetType().Name, _uniqueClientGuid), TraceEventType.Information);

      // A fault takes the same reconnect path as a close; this only adds a log entry first.
      this.OnConnectionLost(sender, e);
    }

    public void Unregister()
    {
      lock (this)
      {
        MlgLogger.Instance.WriteLogEntryAssync(String.Format("Unsubscribe client from service. (Client={0};GUID={1};)",
                                                               this.GetType().Name, _uniqueClientGuid), CategorySource.Communication, TraceEventType.Information);

        // The handlers are detached before the connection is torn down, so a Closed raised during
        // `Dispose` does not start the re-register path in `OnConnectionLost`.
        _comObj.Faulted -= new EventHandler(OnConnectionFaulted);
        _comObj.Closed -= new EventHandler(OnConnectionLost);

        _serviceConnection.UnRegister(_uniqueClientGuid);
        _serviceConnection.Dispose();
        _serviceConnection = null;
        UnRegisterOccured();
      }
    }

    #endregion
  }
}
