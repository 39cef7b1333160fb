/*
 * Tracks the connected clients on the service side and fans each operation out to them.
 * `RegisterClient` stores a session per GUID. It wraps each non-internal client in
 * `MlgClientWCFWrapper`, which queues operations and delivers them on its own thread. `Execute`
 * walks all sessions and hands each client the operations matching its interests; error operations
 * go to every client. When a wrapped client's channel faults or closes, the matching session is
 * found by its channel and removed. The wrapper is then disposed, which stops its thread.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using Cynerix.MultilabGlobal.Clients.Interfaces;
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.Client;
using Cynerix.MultilabGlobal.Service.General.Interface;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.iM2.Logging;

namespace Cynerix.MultilabGlobal.Clients.Classes
{
  /// <summary>
  /// Session entry: the client plus the normalised interest names it registered, compared against
  /// incoming argument type names.
  /// </summary>
  internal class MlgSession
  {
    public MlgClient Client { get; set; }
    public List<string> Operations { get; set; }
  }

  public class MlgClientManager
  {
    #region Nested Classes

    /// <summary>
    /// Holds the shared instance that `Instance` returns; the static field is created the first
    /// time `Instance` is read.
    /// </summary>
    private class Nested
    {
      internal static readonly MlgClientManager factory = new MlgClientManager();
    }

    private enum ChannelClosedEvent
    {
      Faulted,
      Closed,
      UnregisterByClient,
    }

    #endregion

    #region Constructors

    public MlgClientManager()
    {
      _sessions = new ConcurrentDictionary<Guid, MlgSession>();
    }

    #endregion

    public static MlgClientManager Instance
    {
      get { return Nested.factory; }
    }

    private bool IsOperationLinkedToClient(MlgOperationArgumentBase operationArgument, Guid uniqueClientGuid)
    {
      // Returns false for a null argument or an empty GUID. Returns true for a GUID with no
      // session, or when the check itself throws.
      bool result = false;
      try
      {
        if (operationArgument != null && uniqueClientGuid != Guid.Empty)
        {
          if (_sessions.ContainsKey(uniqueClientGuid))
          {
            // remote clients register their interests, check if this was made
            if (_sessions[uniqueClientGuid].Operations.Contains(operationArgument.GetType().FullName.Trim().ToUpperInvariant()))
            {
              result = true;
            }
          }
          else
            result = true; // we don't know this client so it handles everything
        }
      }
      catch (Exception e)
      {
        MlgLogger.Instance.WriteLogEntryAssync(e, "Error checking if MlgOperation is linked to MlgClient:",
                                               TraceEventType.Warning);
        result = true; // when exceptions happen, also invoke the operation on all clients
      }
      return result;
    }

    #region Public Methods

    /// <summary>
    /// Failures, including a duplicate GUID, are caught and logged here, so the caller gets no
    /// exception and the client stays unregistered.
    /// </summary>
    public void RegisterClient(IMlgClientCallbackHandler client, Guid uniqueClientGuid, List<string> interests, string ipAddress = "Not defined.")
    {
      try
      {
        MlgClient mlgClient = new MlgClient {UniqueClientGuid = uniqueClientGuid, ClientInstance = client};

        if (_sessions.ContainsKey(uniqueClientGuid))
        {
          throw new InvalidOperationException(string.Format("Internal server error: client already registered. (GUID: {0})", mlgClient.UniqueClientGuid));
        }

        // Clients marked `IMlgClientInternal` are called directly on the thread running `Execute`.
        // All others get a queue and a delivery thread, so a slow remote callback does not block
        // the fan-out.
        if (!(client is IMlgClientInternal))
        {
          MlgClientWCFWrapper remoteClient = new MlgClientWCFWrapper(client, uniqueClientGuid, interests, ipAddress);
          // These handlers let the manager drop the session when the remote channel faults or
          // closes.
          remoteClient.CallbackHandler.Faulted += CallbackHandler_Faulted;
          remoteClient.CallbackHandler.Closed += CallbackHandler_Closed;
          mlgClient.ClientInstance = remoteClient;
        }

        // The same interests list object is kept in both the session and the wrapper.
        if (!_sessions.TryAdd(uniqueClientGuid, new MlgSession {Client = mlgClient,Operations = interests}))
        {
          throw new InvalidOperationException("Internal server error: unable to add client.");
        }

        MlgLogger.Instance.WriteLogEntryAssync(string.Format("Client registered. (Client Id: {0})", uniqueClientGuid), TraceEventType.Warning);
      }
      catch (Exception e)
      {
        MlgLogger.Instance.WriteLogEntryAssync(e, "RegisterClient failed!");
      }
    }

    void CallbackHandler_Faulted(object sender, EventArgs e)
    {
      try
      {
        MlgLogger.Instance.WriteLogEntryAssync("Enter CallbackHandler_Faulted method.", TraceEventType.Warning);

        // Keys are copied first so `UnregisterClient` can remove entries while the loop runs. An
        // entry removed by another thread meanwhile raises `KeyNotFoundException` from the
        // indexer, which is skipped without logging.
        foreach (var item in _sessions.Keys.ToArray())
        {
          try
          {
            // The sender is the faulted channel; only the session whose wrapper holds that same
            // channel is removed.
            if (_sessions[item].Client.ClientInstance is MlgClientWCFWrapper &&
                 ((MlgClientWCFWrapper)_sessions[item].Client.ClientInstance).CallbackHandler.Equals(sender))
            {
              this.UnregisterClient(item, ChannelClosedEvent.Faulted);
            }
          }
          catch (Exception exc)
          {
            if (!(exc is KeyNotFoundException))
            {
              MlgLogger.Instance.WriteLogEntryAssync(exc, "CallbackHandler_Faulted exception raised.", CategorySource.Component, TraceEventType.Warning);
            }
          }
        }
      }
      catch (Exception ex)
      {
        MlgLogger.Instance.WriteLogEntryAssync(ex, "CallbackHandler_Faulted exception raised.", TraceEventType.Warning);
      }
    }

    void CallbackHandler_Closed(object sender, EventArgs e)
    {
      try
      {
        MlgLogger.Instance.WriteLogEntryAssync("Enter CallbackHandler_Closed method.", TraceEventType.Warning);

        // Same matching as the Faulted handler, so a close and a fault on one channel end in a
        // single removal; the second finds no match.
        foreach (var item in _sessions.Keys.ToArray())
        {
          try
          {
            if (_sessions[item].Client.ClientInstance is MlgClientWCFWrapper &&
                 ((MlgClientWCFWrapper)_sessions[item].Client.ClientInstance).CallbackHandler.Equals(sender))
            {
              this.UnregisterClient(item, ChannelClosedEvent.Faulted);
            }
          }
          catch (Exception exc)
          {
            if (!(exc is KeyNotFoundException))
            {
              MlgLogger.Instance.WriteLogEntryAssync(exc, "CallbackHandler_Faulted exception raised.", CategorySource.Component, TraceEventType.Warning);
            }
          }
        }
      }
      catch (Exception ex)
      {
        MlgLogger.Instance.WriteLogEntryAssync(ex, "CallbackHandler_Closed exception raised.", TraceEventType.Warning);
      }
    }

    public void UnregisterClient(Guid uniqueClientGuid)
    {
      // Called by clients themselves; only this reason turns an unknown GUID into a logged error.
      UnregisterClient(uniqueClientGuid, ChannelClosedEvent.UnregisterByClient);
    } // UnregisterClient()

    private void UnregisterClient(Guid uniqueClientGuid, ChannelClosedEvent reason)
    {
      try
      {
        // Removal, unhooking and disposal happen only when the GUID is present; otherwise the
        // request is ignored unless the client asked for it.
        if (_sessions.ContainsKey(uniqueClientGuid))
        {
          MlgSession session;
          if (_sessions.TryRemove(uniqueClientGuid, out session))
          {
            MlgLogger.Instance.WriteLogEntryAssync(string.Format("Client unregistered. (GUID: {0}; Event: {1})", uniqueClientGuid, reason),
                                                   TraceEventType.Information);
          }

          MlgClientWCFWrapper wcfClient = session.Client.ClientInstance as MlgClientWCFWrapper;
          if (wcfClient != null) // remote client
          {
            try
            {
              // Unhooking keeps later events from the dropped channel from scanning the sessions
              // again.
              wcfClient.CallbackHandler.Faulted -= CallbackHandler_Faulted;
              wcfClient.CallbackHandler.Closed -= CallbackHandler_Closed;
            }
            catch (Exception ex)
            {
              MlgLogger.Instance.WriteLogEntryAssync(ex, string.Format("Aborting channel failed. (GUID: {0}; Event: {1})", uniqueClientGuid, reason));
            }
          }

          IDisposable wcfClientAsDisposable = session.Client.ClientInstance as IDisposable;
          if (wcfClientAsDisposable != null)
          {
            try
            {
              // For a wrapper this stops its delivery thread and releases its wait handle.
              wcfClientAsDisposable.Dispose();
            }
            catch (Exception ex)
            {
              MlgLogger.Instance.WriteLogEntryAssync(ex, string.Format("Dispose failed. (GUID: {0}; Event: {1})", uniqueClientGuid, reason));
            }
          }
        }
        else //client already gone
        {
          // A channel event for a client that has already unregistered is expected and stays
          // silent.
          if (reason == ChannelClosedEvent.UnregisterByClient)
          {
            throw new InvalidOperationException(string.Format("Unregister client failed: client is not registered. (Guid: {0})", uniqueClientGuid));
          }
        }
      }
      catch (Exception e)
      {
        MlgLogger.Instance.WriteLogEntryAssync(e, string.Format("Failure unregistering client. (GUID: {0}; Event: {1})", uniqueClientGuid, reason));
      }
    } // UnregisterClient()

    public bool Execute(MlgOperationArgumentBase operationArgument)
    {
      try
      {
        bool result = true;

        // Component state changes are applied to the shared state manager before any client is
        // notified.
        if (operationArgument is MlgOperationArgumentSystemComponentStateUpdate)
        {
          SystemComponentStateManager.Current.ProcessComponentStateChange(operationArgument as MlgOperationArgumentSystemComponentStateUpdate);
        }

        // now notify all clients
        foreach (var item in _sessions)
        {
          Guid uniqueClientGuid = Guid.Empty;
          try
          {
            if (item.Value != null && item.Value.Client != null)
            {
              var theClient = item.Value.Client;
              uniqueClientGuid = theClient.UniqueClientGuid;
              // Error and application-error operations reach every client whatever its interests;
              // other operations need a matching interest, or an unknown client.
              if (operationArgument is MlgOperationArgumentError ||
                  operationArgument is MlgOperationArgumentApplicationError ||
                  IsOperationLinkedToClient(operationArgument, uniqueClientGuid))
              {
                theClient.ClientInstance.Excecute(operationArgument);
              }
            }
          }
          catch (Exception e)
          {
            // One failing client does not stop delivery to the rest. The method then returns
            // false, so a failure on any client, e.g. one of three, makes the whole call return
            // false.
            result = false;
            MlgLogger.Instance.WriteLogEntryAssync(e, string.Format("Error in callback to client. (Guid: {0})", uniqueClientGuid),
                                                   TraceEventType.Error);
          }
        }
        return result;
      }
      catch (Exception e)
      {
        MlgLogger.Instance.WriteLogEntryAssync(e, "failure executing operation", TraceEventType.Error);
        // Only failures outside the per-client loop reach here; they are logged and rethrown to
        // the caller.
        throw;
      }
    } // Execute()

    public ClientConnectionInfo[] GetRemoteClientConnections()
    {
      List<ClientConnectionInfo> result = new List<ClientConnectionInfo>();
      foreach (var client in _sessions)
      {
        try
        {
          MlgClientWCFWrapper remoteClient = client.Value.Client.ClientInstance as MlgClientWCFWrapper;
          // Connections are grouped by IP, so two sessions from one address yield one entry
          // carrying the first-seen session's timestamp.
          if (remoteClient != null && result.Find(connection => connection.RemoteConnection == remoteClient.IP) == null)
          {
            result.Add(new ClientConnectionInfo(remoteClient.Timestamp, remoteClient.IP));
          }
        }
        catch (Exception e)
        {
          MlgLogger.Instance.WriteLogEntryAssync(e, "failure checking for remote client", TraceEventType.Error);
        }
      }
      return result.ToArray();

    }
    #endregion

    private ConcurrentDictionary<Guid, MlgSession> _sessions;

  } // MlgClientManager

  /// <summary>
  /// Wraps a remote callback handler with a queue and one delivery thread per client. `Excecute`
  /// only enqueues and signals. The thread dequeues and calls the remote handler in order. After
  /// the first delivery failure, the client is marked failed for good.
  /// </summary>
  public class MlgClientWCFWrapper : IMlgClientCallbackHandler, IDisposable
  {
    /// <summary>
    /// Cleared by `Dispose`, or by `Excecute` once the client has failed; the delivery loop exits
    /// when this is false.
    /// </summary>
    volatile bool _isProcessing = true;
    volatile bool disposed = false;
    /// <summary>
    /// Set by the delivery thread on the first failed callback; it also ends the loop and makes
    /// later `Excecute` calls throw.
    /// </summary>
    volatile bool _clientFailed = false;
    ConcurrentQueue<MlgOperationArgumentBase> _queuedArguments = new ConcurrentQueue<MlgOperationArgumentBase>();
    private System.Threading.AutoResetEvent _queueSignal = new System.Threading.AutoResetEvent(false);
    private System.Threading.Thread _processThread;
    private Guid _uniqueGuid = Guid.Empty;

    private List<string> _interests;

    public DateTime Timestamp { get; private set; }
    public string IP { get; private set; } //IP adress of the remote client

    public MlgClientWCFWrapper(IMlgClientCallbackHandler wcfClient, Guid uniqueGuid, List<string> interests, string ipAddress)
    {
      this._clientInstance = wcfClient;
      this._uniqueGuid = uniqueGuid;
      this._interests = interests;

      _processThread = new System.Threading.Thread(ProcessQueue);
      _processThread.Start();
      this.Timestamp = DateTime.Now;
      // `::1` is the IPv6 loopback address, stored as `localhost` so local connections show a
      // readable name.
      this.IP = (ipAddress == "::1") ? "localhost" : ipAddress;
    }

    private void QueueArgument(MlgOperationArgumentBase arg)
    {
      if (disposed)
      {
        throw new ObjectDisposedException(this.ToString());
      }

      // The signal wakes the delivery thread at once instead of waiting out its 100 ms poll.
      _queuedArguments.Enqueue(arg);
      _queueSignal.Set();
    }

    private void ProcessQueue()
    {
      while (_isProcessing && !_clientFailed)
      {
        MlgOperationArgumentBase arg;
        if (_queuedArguments.TryDequeue(out arg))
        {
          try
          {
            if (arg != null && _clientInstance != null)
            {
              // Callbacks run one at a time, in queue order, on this thread only.
              this._clientInstance.Excecute(arg);
            }
          }
          catch (Exception e)
          {
            _clientFailed = true;
            MlgLogger.Instance.WriteLogEntryAssync(e, "Processing arg failed: " + arg.GetType().Name,
                                                  CategorySource.Component, TraceEventType.Error);

            // The channel is aborted on a pool thread, so the event handlers this may raise do not
            // run on the delivery thread. Those handlers are the manager's, which look up and
            // remove this client's session.
            System.Threading.ThreadPool.QueueUserWorkItem((state) =>
            {
              try
              {
                (state as System.ServiceModel.ICommunicationObject).Abort();
              }
              catch (Exception exc)
              {
                MlgLogger.Instance.WriteLogEntryAssync(exc, "failure aborting channel", CategorySource.Component, TraceEventType.Error);
              }
            }, this.CallbackHandler);
          }
        }
        else
        {
          // The 100 ms timeout lets the loop recheck its flags even when no signal arrives.
          _queueSignal.WaitOne(100);
        }
      }
    }

    #region IMlgClientCallbackHandler Members

    /// <summary>
    /// Once the client has failed, this throws `IOException` and stops the loop. The manager's
    /// `Execute` counts that as a failed delivery.
    /// </summary>
    public void Excecute(MlgOperationArgumentBase operationArgument)
    {
      if (!_clientFailed)
      {
        QueueArgument(operationArgument);
      }
      else
      {
        _isProcessing = false;
        throw new System.IO.IOException("Client could not be reached");
      }
    }

    #endregion

    #region Members
    private IMlgClientCallbackHandler _clientInstance { get; set; }

    public System.ServiceModel.ICommunicationObject CallbackHandler
    {
      get
      {
        return this._clientInstance as System.ServiceModel.ICommunicationObject;
      }
    }

    public Guid UniqueClientGuid
    {
      get { return _uniqueGuid; }
    }

    public List<string> ClientInterests
    {
      get { return _interests; }
    }

    #endregion
    public void Dispose()
    {
      if (!disposed)
      {
        this._isProcessing = false;
        _queueSignal.Set();
        if (_processThread != null)
        {
          try
          {
            // The thread gets 5 s to finish its current callback; after that it is aborted.
            if (!_processThread.Join(5000))
              _processThread.Abort();
          }
          catch (Exception e)
          {
            MlgLogger.Instance.WriteLogEntryAssync(e, "Failure joining on Process thread (internal client)",
                                                  CategorySource.Component, TraceEventType.Error);
          }
          _processThread = null;
        }
        // Nulling the event after disposal means any later queue call must stop at the `disposed`
        // check first.
        this._queueSignal.Dispose();
        this._queueSignal = null;
        disposed = true;
      }
    }
  }
}
