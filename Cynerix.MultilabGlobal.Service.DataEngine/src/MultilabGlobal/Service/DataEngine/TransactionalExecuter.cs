using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using Cynerix.MultilabGlobal.CustomCollections;

namespace Cynerix.MultilabGlobal.Service.DataEngine
{
  /// <summary>
  /// Runs several commands on one connection inside one transaction. The transaction starts with
  /// BeginTransaction or with the first command; Commit or Rollback ends it and closes the
  /// connection. Disposing an executer whose transaction is still open rolls it back.
  /// </summary>
  public class TransactionalExecuter : IDisposable
  {
    private readonly IsolationLevel _isolationLevel;
    private readonly DataManager _dataManager = new DataManager();
    private SqlConnection _connection;
    private SqlTransaction _transaction;

    public TransactionalExecuter(IsolationLevel isolationLevel)
    {
      _isolationLevel = isolationLevel;
    }

    public void BeginTransaction()
    {
      if (_transaction != null)
        return;

      _connection = _dataManager.GetConnection();
      _connection.Open();
      // Selects of the data manager then run on this connection, inside the transaction.
      _dataManager.SetCurrentConnection(ref _connection);
      _transaction = _connection.BeginTransaction(_isolationLevel);
    }

    public void Commit()
    {
      if (_transaction == null)
        return;

      try
      {
        _transaction.Commit();
      }
      finally
      {
        Close();
      }
    }

    public void Rollback()
    {
      if (_transaction == null)
        return;

      try
      {
        _transaction.Rollback();
      }
      finally
      {
        Close();
      }
    }

    public void ExecuteSave(string command, SerializableDictionary<string, object> parameters = null)
    {
      BeginTransaction();
      _dataManager.ExecuteNonQuery(command, parameters, _connection, _transaction);
    }

    public int ExecuteNonQuery(string command, SerializableDictionary<string, object> parameters = null, int commandTimeout = 30)
    {
      BeginTransaction();
      return _dataManager.ExecuteNonQuery(command, parameters, _connection, _transaction, commandTimeout);
    }

    public object ExecuteScalar(string command, SerializableDictionary<string, object> parameters = null)
    {
      BeginTransaction();
      return _dataManager.ExecuteScalar(command, parameters, _connection, _transaction);
    }

    public DataTable ExecuteSelect(string command, SerializableDictionary<string, object> parameters = null)
    {
      BeginTransaction();
      return _dataManager.ExecuteSelect(command, parameters, _transaction);
    }

    public List<T> ExecuteSelect<T>(string command, SerializableDictionary<string, object> parameters = null)
    {
      BeginTransaction();
      return _dataManager.ExecuteSelect<T>(command, parameters, _transaction);
    }

    public T ExecuteSelectToObject<T>(string command, SerializableDictionary<string, object> parameters = null)
    {
      BeginTransaction();
      return _dataManager.ExecuteSelectToObject<T>(command, parameters, _transaction);
    }

    public int GetScopeIdentity()
    {
      BeginTransaction();
      return _dataManager.GetScopeIdentity(_connection, _transaction);
    }

    private void Close()
    {
      _transaction.Dispose();
      _transaction = null;
      // The data manager owns the connection since BeginTransaction and closes it here.
      _dataManager.Dispose();
      _connection = null;
    }

    public void Dispose()
    {
      Rollback();
    }
  }
}
