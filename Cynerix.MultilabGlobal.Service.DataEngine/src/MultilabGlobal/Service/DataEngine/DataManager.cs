/*
 * Wraps SQL Server access through ADO.NET. A static startup step, InitializeFromArguments, fills
 * process-wide connection settings from command-line switches, falling back to app settings and
 * built-in defaults, and GetConnectionString turns those settings into the string behind every
 * connection this class opens. Instances run selects on a lazily opened connection held for the
 * instance's lifetime. Non-queries and scalars run either on a fresh connection with a transaction
 * committed or rolled back per call, or on a connection and transaction the caller supplies. Most
 * failures are logged with the command and its parameters and then rethrown, and the settings must
 * be initialized before any connection is built.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Text;

using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.DataEngine.Map;
using Cynerix.iM2.Logging;

namespace Cynerix.MultilabGlobal.Service.DataEngine
{
  /// <summary>
  /// Connection settings are static and shared by all instances, while the held connection in _conn
  /// belongs to one instance and is released by Dispose.
  /// </summary>
  public class DataManager : IDisposable
  {
    #region Fields

    /// <summary>
    /// Switches are compared after the argument is lower-cased and trimmed, so "-DB " matches this
    /// value.
    /// </summary>
    private const string DbArgument = "-db";
    private const string DbUserArgument = "-user";
    private const string DbPwdArgument = "-password";
    private const string DbWindowsAuthentication = "-wauth";
    /// <summary>
    /// Used as the password whenever no -password switch is given; it only matters when Windows
    /// authentication is off.
    /// </summary>
    private const string DefaultPassword = "<DEFAULT_DB_PASSWORD>";
    private const string DefaultUser = "mlgdb_user";

    /// <summary>
    /// These numbers are cast to the logger's CategorySource and PriorityFilter types;
    /// informational entries use LogPriority and error entries use LogErrorPriority.
    /// </summary>
    private const int LogCategory = 1;
    private const int LogPriority = 51;
    private const int LogErrorPriority = 26;
    /// <summary>
    /// Converted to seconds for the structure command timeout: 5 minutes gives a CommandTimeout of
    /// 300.
    /// </summary>
    private const double StructureCommandTimeoutMinutes = 5;

    /// <summary>
    /// Static settings are written by InitializeFromArguments and read by GetConnectionString, so
    /// they affect every connection built afterwards.
    /// </summary>
    private static string _dataSourceLocation;
    private static string _dBCatalog;
    private static string _dBUser;
    private static string _dBPassword;
    private static bool _dbWindowsAuthentication;

    /// <summary>
    /// Created on first use by CurrentConnection, or replaced through SetCurrentConnection; it is
    /// closed and disposed in Dispose.
    /// </summary>
    private SqlConnection _conn;

    #endregion

    #region Properties

    /// <summary>
    /// The data source location.
    /// </summary>
    /// <value>
    /// The data source location.
    /// </value>
    public static string DataSourceLocation
    {
      get { return _dataSourceLocation; }
      // A value set here before InitializeFromArguments is lost, because that method resets the
      // field to null and reloads it from the config file.
      set { _dataSourceLocation = value; }
    }

    /// <summary>
    /// Read-only; only InitializeFromArguments assigns the catalog.
    /// </summary>
    public static string DatabaseCatalog
    {
      get { return _dBCatalog; }
    }

    /// <summary>
    /// Hold new connetion during this data manager instance's lifetime
    /// </summary>
    public SqlConnection CurrentConnection
    {
      get
      {
        // Lazy creation: the first access builds the connection from the current static settings,
        // and later accesses reuse it.
        if (_conn == null)
        {
          _conn = GetConnection();          
        }

        // Reopens the held connection whenever it is not open, for example after it was closed, so
        // callers always receive an open connection.
        if (_conn.State != ConnectionState.Open)
          _conn.Open();

        return _conn;
      }
    }
    /// <summary>
    /// The given connection becomes the one CurrentConnection returns and the one Dispose closes
    /// and disposes. Any connection held before is not closed here.
    /// </summary>
    public void SetCurrentConnection(ref SqlConnection connection)
    {
      _conn = connection;
    }

    #endregion

    /// <summary>
    /// Get new connection
    /// </summary>
    /// <returns></returns>
    public SqlConnection GetConnection()
    {
      // Returns a new connection that is not yet open; the caller must open and dispose it.
      return new SqlConnection(GetConnectionString());
    }

    #region DB Arguments

    /// <summary>
    /// Init database  to be used
    /// If no arguments are provided, in here, they are taken based on the "app.config" values
    /// This method should be called at the main application startup
    /// </summary>
    /// <param name="args"></param>
    public static void InitializeFromArguments(string[] args)
    {
      // Resetting first means a repeated call does not carry values over from an earlier call; for
      // example, leaving out -wauth the second time switches back to user and password
      // authentication.
      _dataSourceLocation = null;
      _dBCatalog = null;
      _dBUser = null;
      _dBPassword = null;
      _dbWindowsAuthentication = false;

      if (args != null)
      {
        // A switch takes the following argument as its value. For args {"-DB ", "Lab1", "-wauth"},
        // the catalog becomes "Lab1" and Windows authentication is turned on. When a switch
        // repeats, the last one wins.
        for (int i = 0; i < args.Length; i++)
        {
          #region DB Arguments check

          // The i + 1 check ignores a value switch given as the last argument, leaving the setting
          // to the config or default fallback below.
          if (args[i].ToLower().Trim().Equals(DbArgument) && i + 1 < args.Length)
          {
            _dBCatalog = args[i + 1];
            MlgLogger.Instance.WriteLogEntryAssync("-db = " + _dBCatalog
              , (CategorySource)LogCategory
              , TraceEventType.Information
              , (PriorityFilter)LogPriority);
          }

          if (args[i].ToLower().Trim().Equals(DbUserArgument) && i + 1 < args.Length)
          {
            _dBUser = args[i + 1];
            MlgLogger.Instance.WriteLogEntryAssync("-user = " + _dBUser
              , (CategorySource)LogCategory
              , TraceEventType.Information
              , (PriorityFilter)LogPriority);
          }

          if (args[i].ToLower().Trim().Equals(DbPwdArgument) && i + 1 < args.Length)
          {
            _dBPassword = args[i + 1];
            // Only a mask is logged, so the password value never reaches the log.
            MlgLogger.Instance.WriteLogEntryAssync("-password = ******"
              , (CategorySource)LogCategory
              , TraceEventType.Information
              , (PriorityFilter)LogPriority);
          }

          // -wauth takes no value, so it is matched without the bounds check.
          if (args[i].ToLower().Trim().Equals(DbWindowsAuthentication))
          {
            _dbWindowsAuthentication = true;
            MlgLogger.Instance.WriteLogEntryAssync("-wauth = " + _dbWindowsAuthentication.ToString()
              , (CategorySource)LogCategory
              , TraceEventType.Information
              , (PriorityFilter)LogPriority);
          }

          #endregion
        }
      }

      #region settings from config file

      // Config fallbacks apply only when no switch supplied a value. A missing key makes the
      // indexer return null, and the ToString call then throws.
      if (string.IsNullOrEmpty(_dataSourceLocation))
      {
        _dataSourceLocation = ConfigurationManager.AppSettings["DBLocation"].ToString();
      }

      if (string.IsNullOrEmpty(_dBCatalog))
      {
        _dBCatalog = ConfigurationManager.AppSettings["DBCatalog"].ToString();
      }

      // The user and password defaults are filled in even under Windows authentication, where
      // GetConnectionString does not use them.
      if (string.IsNullOrEmpty(_dBUser))
      {
        _dBUser = DefaultUser;
      }

      if (string.IsNullOrEmpty(_dBPassword))
      {
        _dBPassword = DefaultPassword;
      }

      #endregion

      // Logs the settings actually in effect after the fallbacks; the user name is logged only
      // when Windows authentication is off.
      MlgLogger.Instance.WriteLogEntryAssync("DataSource = " + _dataSourceLocation
        , (CategorySource)LogCategory
        , TraceEventType.Information
        , (PriorityFilter)LogPriority);
      MlgLogger.Instance.WriteLogEntryAssync("Database = " + _dBCatalog
        , (CategorySource)LogCategory
        , TraceEventType.Information
        , (PriorityFilter)LogPriority);
      if (_dbWindowsAuthentication)
      {
        MlgLogger.Instance.WriteLogEntryAssync("Windows Authentication"
          , (CategorySource)LogCategory
          , TraceEventType.Information
          , (PriorityFilter)LogPriority);
      }
      else
      {
        MlgLogger.Instance.WriteLogEntryAssync("User = " + _dBUser
          , (CategorySource)LogCategory
          , TraceEventType.Information
          , (PriorityFilter)LogPriority);
      }
    }

    /// <summary>
    /// Get the connection string for the provided DB args
    /// </summary>
    /// <returns></returns>
    public static string GetConnectionString()
    {
      string connectionString;

      // With Windows authentication, user and password are left out. For location "srv" and
      // catalog "lab", the result is "Data Source=srv;Initial Catalog=lab;Integrated
      // Security=True".
      if (_dbWindowsAuthentication)
        connectionString = string.Format("Data Source={0};Initial Catalog={1};Integrated Security=True"
                                         , _dataSourceLocation

                                         , _dBCatalog);
      else
        connectionString = string.Format("Data Source={0};Initial Catalog={1};Persist Security Info=True;User ID={2};Password='{3}'"
                                         , _dataSourceLocation
                                         , _dBCatalog
                                         , _dBUser
                                         , _dBPassword);

      return connectionString;
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// log an exception during execution a a command
    /// </summary>
    /// <param name="command"></param>
    /// <param name="parameters"></param>
    /// <param name="exception"></param>
    protected virtual void LogCommandError(string command, SerializableDictionary<string, object> parameters, Exception exception)
    {
      // Builds the parameter text for the log entry; a failure here must not stop the command
      // error itself from being logged.
      string parametersData = string.Empty;
      try
      {
        if ((parameters != null) && (parameters.Count > 0))
        {
          StringBuilder sbParameters = new StringBuilder();
          sbParameters.AppendFormat("Parameters: count = #{0}\r\n", parameters.Count);

          foreach (string key in parameters.Keys)
          {
            try
            {
              // A null parameter value makes ToString throw, so that key is logged as "<ToString()
              // failed>" and the other keys are still written.
              sbParameters.AppendLine(string.Format("{0} = {1}", key, parameters[key].ToString()));
            }
            catch
            {
              sbParameters.AppendLine(string.Format("{0} = {1}", key, "<ToString() failed>"));
            }
          }

          parametersData = sbParameters.ToString();
        }
      }
      catch
      {
        // ignore errors
        parametersData = null;
      }

      // A null command is shown as "<NULL>" so the log entry is still formatted.
      string finalData = string.Format("DataManager exception:\r\nCommand = {0}\r\n", (command ?? "<NULL>"));
      if (!string.IsNullOrEmpty(parametersData))
      {
        finalData += parametersData;
      }

      // Virtual, so a derived class can change how command failures are recorded. Every caller
      // here rethrows right after this call.
      MlgLogger.Instance.WriteLogEntryAssync(exception
                                            , finalData
                                            , TraceEventType.Error
                                            , (PriorityFilter)LogErrorPriority);
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Used for tests
    /// </summary>
    public void Verify()
    {
    }

    /// <summary>
    /// Creates a new command
    /// </summary>
    /// <returns></returns>
    private SqlCommand CreateCommand(SqlConnection conn)
    {
      return conn.CreateCommand();
    }
    /// <summary>
    /// Create a new data adapter
    /// </summary>
    /// <param name="command"></param>
    /// <returns></returns>
    private SqlDataAdapter CreateDataAdapter(SqlCommand command)
    {
      return new SqlDataAdapter(command);
    }

    /// <summary>
    /// Runs on CurrentConnection, which is left open afterwards. Any transaction passed in must
    /// belong to that connection, or ADO.NET refuses to run the command.
    /// </summary>
    public DataTable ExecuteSelect(string command, SerializableDictionary<string, object> parameters = null, SqlTransaction transaction = null)
    {
      try
      {
        using (new ExecutionLogger(string.Format("Executing select statement [{0}]", command)
            , (CategorySource)LogCategory
            , TraceEventType.Verbose))
        {
          using (SqlCommand cmd = CreateCommand(CurrentConnection))
          {
            cmd.CommandText = command;

            if (transaction != null)
            {
              cmd.Transaction = transaction;
            }

            if (parameters != null)
            {
              foreach (KeyValuePair<string, object> param in parameters)
              {
                // As in ExecuteNonQuery, null values are sent as DBNull.
                cmd.Parameters.AddWithValue(param.Key, param.Value ?? DBNull.Value);
              }
            }

            DataTable mytable = new DataTable();
            using (SqlDataAdapter da = CreateDataAdapter(cmd))
            {
              // Fill leaves an already open connection open, and a query with no rows returns an
              // empty table with its columns.
              da.Fill(mytable);
              return mytable;
            }
          }
        }
      }
      catch (Exception exception)
      {
        LogCommandError(command, parameters, exception);
        throw;
      }
    }

    /// <summary>
    /// Failures are logged twice: once by the inner ExecuteSelect and again by this catch.
    /// </summary>
    public List<T> ExecuteSelect<T>(string command, SerializableDictionary<string, object> parameters = null, SqlTransaction transaction = null)
    {
      try
      {
        using (new ExecutionLogger(string.Format("Executing select statement [{0}]"
                                                  , command)
                                                , (CategorySource)LogCategory
                                                , TraceEventType.Verbose))
        {
          Mapper mapper = new Mapper();
          DataTable tableResult = null;
          // The query and parameter handling are left to the DataTable overload; this method only
          // hands that table to Mapper.
          tableResult = ExecuteSelect(command, parameters, transaction);

          return mapper.MapDataTableToList<T>(tableResult);
        }
      }
      catch (Exception exception)
      {
        LogCommandError(command, parameters, exception);
        throw;
      }
    }

    public T ExecuteSelectToObject<T>(string command, SerializableDictionary<string, object> parameters = null, SqlTransaction transaction = null)
    {
      try
      {
        using (new ExecutionLogger(string.Format("Executing select statement [{0}]"
                                                  , command)
                                                , (CategorySource)LogCategory
                                                , TraceEventType.Verbose))
        {
          DataTable tableResult = ExecuteSelect(command, parameters, transaction);
          // With no rows, default(T) is returned, which is null for reference types and zero or
          // empty for value types, and Mapper is not called.
          if (tableResult != null && tableResult.Rows.Count > 0)
          {
            Mapper mapper = new Mapper();
            return mapper.MapDataRowToObject<T>(tableResult);
          }

          return default(T);
        }
      }
      catch (Exception exception)
      {
        LogCommandError(command, parameters, exception);
        throw;
      }
    }

    /// <summary>
    /// Takes no transaction, so the query runs outside any transaction on CurrentConnection.
    /// KeyPropertyName is passed to Mapper as is.
    /// </summary>
    public SerializableDictionary<K, V> ExecuteSelect<K, V>(string command, string KeyPropertyName, SerializableDictionary<string, object> parameters = null)
    {
      try
      {
        using (new ExecutionLogger(string.Format("Executing select statement [{0}]"
                                                  , command)
                                                , (CategorySource)LogCategory
                                                , TraceEventType.Verbose))
        {
          Mapper mapper = new Mapper();
          return mapper.MapDataTableToDictionary<K, V>(ExecuteSelect(command, parameters), KeyPropertyName);
        }
      }
      catch (Exception exception)
      {
        LogCommandError(command, parameters, exception);
        throw;
      }
    }

    /// <summary>
    /// Like the overload taking the key property's name, with the key taken from each mapped row.
    /// </summary>
    public SerializableDictionary<K, V> ExecuteSelect<K, V>(string command, Func<V, K> keySelector, SerializableDictionary<string, object> parameters = null)
    {
      SerializableDictionary<K, V> result = new SerializableDictionary<K, V>();
      // With no try/catch here, errors from keySelector or Add are not logged by this method; only
      // query failures are logged, by the inner overloads.
      foreach (V row in ExecuteSelect<V>(command, parameters))
      {
        result.Add(keySelector(row), row);
      }
      return result;
    }

    /// <summary>
    /// Execute the provided command
    /// </summary>
    /// <param name="command"></param>
    /// <param name="parameters"></param>
    /// <param name="conn"></param>
    /// <param name="transaction"></param>
    /// <param name="commandTimeout"></param>
    /// <returns></returns>
    public int ExecuteNonQuery(string command, SerializableDictionary<string, object> parameters, SqlConnection conn, SqlTransaction transaction, int commandTimeout = 30)
    {
      // The connection and transaction belong to the caller. The connection is opened if needed
      // but never closed here. It returns the affected row count, or -1 for statements that affect
      // no rows.
      try
      {
        if (conn.State != ConnectionState.Open)
          conn.Open();

        using (SqlCommand cmd = conn.CreateCommand())
        {
          cmd.CommandText = command;
          // 30 seconds by default; 0 means no time limit for ADO.NET.
          cmd.CommandTimeout = commandTimeout;

          if (transaction != null)
          {
            cmd.Transaction = transaction;
          }

          if (parameters != null)
          {
            foreach (KeyValuePair<string, object> param in parameters)
            {
              // Null values become DBNull for the same reason as in ExecuteSelect; without this, a
              // parameter holding null would count as not supplied.
              object value = DBNull.Value;
              if (param.Value != null)
              {
                value = param.Value;
              }
              cmd.Parameters.AddWithValue(param.Key, value);
            }
          }

          return cmd.ExecuteNonQuery();
        }
      }
      catch (Exception exception)
      {
        LogCommandError(command, parameters, exception);
        throw;
      }
    }

    /// <summary>
    /// Runs one command on its own connection, without a transaction or parameters, under the
    /// longer structure timeout.
    /// </summary>
    public void ExecuteStructureCommand(string command)
    {
      try
      {
        using (new ExecutionLogger(string.Format("Executing select statement [{0}]"
                                                  , command)
                                                , (CategorySource)LogCategory
                                                , TraceEventType.Verbose))
        {
          using (SqlConnection conn = GetConnection())
          {
            conn.Open();

            using (SqlCommand cmd = conn.CreateCommand())
            {
              cmd.CommandText = command;
              cmd.CommandTimeout = (int)TimeSpan.FromMinutes(StructureCommandTimeoutMinutes).TotalSeconds;
              cmd.ExecuteNonQuery();
            }
          }
        }
      }
      catch (Exception exception)
      {
        // An empty dictionary is passed, so the log entry holds only the command text.
        LogCommandError(command, new SerializableDictionary<string,object>(), exception);
        throw;
      }
    }

    /// <summary>
    /// Execute the provided command
    /// </summary>
    /// <param name="command"></param>
    /// <param name="parameters"></param>
    public int ExecuteNonQuery(string command, SerializableDictionary<string, object> parameters)
    {
      // Opens its own connection and transaction and commits only when the inner call succeeds. A
      // failure rolls back, rethrows, and is logged twice: once inside the inner overload and
      // again here.
      try
      {
        using (SqlConnection conn = GetConnection())
        {
          conn.Open();

          using (SqlTransaction transaction = conn.BeginTransaction())
          {
            try
            {
              int result = ExecuteNonQuery(command, parameters, conn, transaction);
              transaction.Commit();

              return result;
            }
            catch
            {
              transaction.Rollback();
              throw;
            }
          }
        }
      }
      catch (Exception exception)
      {
        LogCommandError(command, parameters, exception);
        throw;
      }
    }

    /// <summary>
    /// Same transaction pattern as the two-argument ExecuteNonQuery. The result is the first column
    /// of the first row, or null when the query returns no rows.
    /// </summary>
    public object ExecuteScalar(string command, SerializableDictionary<string, object> parameters)
    {
      try
      {
        using (SqlConnection conn = GetConnection())
        {
          conn.Open();

          using (SqlTransaction transaction = conn.BeginTransaction())
          {
            try
            {
              object result = ExecuteScalar(command, parameters, conn, transaction);
              transaction.Commit();

              return result;
            }
            catch
            {
              transaction.Rollback();
              throw;
            }
          }
        }
      }
      catch (Exception exception)
      {
        LogCommandError(command, parameters, exception);
        throw;
      }
    }

    /// <summary>
    /// Execute the provided command
    /// </summary>
    /// <param name="command"></param>
    /// <param name="parameters"></param>
    /// <param name="conn"></param>
    /// <param name="transaction"></param>
    public object ExecuteScalar(string command, SerializableDictionary<string, object> parameters, SqlConnection conn, SqlTransaction transaction = null)
    {
      // No CommandTimeout is set here, so the SqlCommand default of 30 seconds applies.
      try
      {
        if (conn.State != ConnectionState.Open)
          conn.Open();

        using (SqlCommand cmd = conn.CreateCommand())
        {
          cmd.CommandText = command;

          if (transaction != null)
          {
            cmd.Transaction = transaction;
          }

          if (parameters != null)
          {
            foreach (KeyValuePair<string, object> param in parameters)
            {
              object value = DBNull.Value;
              if (param.Value != null)
              {
                value = param.Value;
              }
              cmd.Parameters.AddWithValue(param.Key, value);
            }
          }

          return cmd.ExecuteScalar();
        }
      }
      catch (Exception exception)
      {
        LogCommandError(command, parameters, exception);
        throw;
      }
    }

    /// <summary>
    /// Execute the provided insert/delete/update command
    /// </summary>
    /// <param name="command"></param>
    /// <param name="parameters"></param>
    public void ExecuteSaveCommand(string command, SerializableDictionary<string, object> parameters)
    {
      // Like the two-argument ExecuteNonQuery, but the affected row count is discarded.
      try
      {
        using (SqlConnection conn = GetConnection())
        {
          conn.Open();

          using (SqlTransaction transaction = conn.BeginTransaction())
          {
            try
            {
              ExecuteNonQuery(command, parameters, conn, transaction);
              transaction.Commit();
            }
            catch
            {
              transaction.Rollback();
              throw;
            }
          }
        }
      }
      catch (Exception exception)
      {
        LogCommandError(command, parameters, exception);
        throw;
      }
    }

    /// <summary>
    /// Excute multiple insert/update/delete commands in one transaction
    /// </summary>
    /// <param name="batchCommmands">DB command batch</param>
    public void ExecuteSave(List<CommandBatch> batchCommmands)
    {
      // All batches share one connection and transaction. The first failing command stops the loop
      // and rolls everything back, so either all commands commit or none do. An empty list commits
      // an empty transaction.
      try
      {
        using (SqlConnection conn = GetConnection())
        {
          conn.Open();

          using (SqlTransaction transaction = conn.BeginTransaction())
          {

            try
            {
              foreach (CommandBatch Cmdbatch in batchCommmands)
              {                
                try
                {
                    // A batch with null Parameters runs with no parameters, because
                    // ExecuteNonQuery skips the parameter loop.
                    ExecuteNonQuery(Cmdbatch.Command, Cmdbatch.Parameters, conn, transaction);
                }
                catch (Exception exception)
                {
                  // One failing command can produce up to four log entries: inside
                  // ExecuteNonQuery, here, after the rollback, and in the outer catch.
                  LogCommandError(Cmdbatch.Command, Cmdbatch.Parameters, exception);
                  throw;
                }
              }
              transaction.Commit();

            }
            catch (Exception ex)
            {
              transaction.Rollback();
              MlgLogger.Instance.WriteLogEntryAssync(ex
                                                     , " ExecuteSave(List<CommandBatch> batchCommmands) "
                                                     , TraceEventType.Error
                                                     , (PriorityFilter)LogErrorPriority);
              throw;
            }
          }
        }
      }
      catch (Exception exception)
      {
        MlgLogger.Instance.WriteLogEntryAssync(exception
                    , "DataManager exception in ExecuteSave method:"
                    , TraceEventType.Error
                    , (PriorityFilter)LogErrorPriority);
        throw;
      }
    }
    /// <summary>
    /// Excute multiple insert/update/delete commands in one transaction
    /// </summary>
    /// <param name="batchCommmands">DB command batch</param>
    public void ExecuteSave(List<CommandBatch> batchCommmands, SqlConnection conn, SqlTransaction transaction)
    {
      // Uses the caller's connection and transaction and neither commits nor rolls back, so the
      // caller decides the outcome after a failure is rethrown.
      try
      {
        foreach (CommandBatch Cmdbatch in batchCommmands)
        {
          try
          {
            ExecuteNonQuery(Cmdbatch.Command, Cmdbatch.Parameters, conn, transaction);
          }
          catch (Exception exception)
          {
            LogCommandError(Cmdbatch.Command, Cmdbatch.Parameters, exception);
            throw;
          }
        }
      }
      catch (Exception exception)
      {
        MlgLogger.Instance.WriteLogEntryAssync(exception
                    , "DataManager exception:"
                    , TraceEventType.Error
                    , (PriorityFilter)LogErrorPriority);
        throw;
      }
    }

    public int GetScopeIdentity(SqlConnection conn, SqlTransaction transaction)
    {
      try
      {
        if (conn.State != ConnectionState.Open)
          conn.Open();

        using (SqlCommand cmd = conn.CreateCommand())
        {
          if (transaction != null)
          {
            cmd.Transaction = transaction;
          }

          cmd.CommandText = "SELECT @@identity";

          // When no identity value exists in the session, ExecuteScalar yields DBNull, whose empty
          // string makes int.Parse throw. A value beyond the int range throws an overflow error.
          return int.Parse(cmd.ExecuteScalar().ToString());
        }
      }
      catch (Exception exception)
      {
        MlgLogger.Instance.WriteLogEntryAssync(exception
            , "DataManager exception:"
            , TraceEventType.Error
            , (PriorityFilter)LogErrorPriority);
        throw;
      }
    }

    /// <summary>
    /// Only the held connection is released; connections passed in as arguments are left to their
    /// owners. The field is not reset, so the instance should not be used after Dispose.
    /// </summary>
    public void Dispose()
    {
      if (_conn != null)
      {
        if (_conn.State == ConnectionState.Open)
          _conn.Close();

        _conn.Dispose();
      }
    }

    #endregion
  }
}
