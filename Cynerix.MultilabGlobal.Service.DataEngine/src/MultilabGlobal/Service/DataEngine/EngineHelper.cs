using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace Cynerix.MultilabGlobal.Service.DataEngine
{
  /// <summary>
  /// Creates, versions, updates and restores the database on the server. The SQL scripts are
  /// embedded resources of this assembly (Scripts/*.sql, named by file name). Scripts are split
  /// into batches at GO lines, as sqlcmd does, and run one after another on one connection.
  /// </summary>
  public static class EngineHelper
  {
    /// <summary>
    /// The version CreateTable.sql and InitialData.sql build. An embedded script named
    /// Update_&lt;version&gt;.sql lifts a database to that version.
    /// </summary>
    private static readonly Version BaseVersion = new Version(1, 0);
    /// <summary>The database the embedded scripts create and fill.</summary>
    private const string ScriptCatalog = "MLGDB";
    private static readonly Regex GoLine = new Regex(@"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase);
    private static readonly Regex UpdateScript = new Regex(@"^Update_(\d+(\.\d+){1,3})\.sql$", RegexOptions.IgnoreCase);

    public static bool DatabaseExists(string database, string masterConnectionString)
    {
      using (SqlConnection conn = new SqlConnection(masterConnectionString))
      using (SqlCommand cmd = new SqlCommand("SELECT DB_ID(@name)", conn))
      {
        cmd.Parameters.AddWithValue("@name", database);
        conn.Open();
        return cmd.ExecuteScalar() != DBNull.Value;
      }
    }

    /// <summary>
    /// Writes the embedded script to a new temp file and returns its path (the caller deletes
    /// it). $(InstallFolder) in the script becomes the folder of this assembly, where the data and
    /// backup folders of an installation are. Given a catalog, the script's database MLGDB becomes
    /// that catalog (as [name] and inside N'...', its file and logical names included).
    /// </summary>
    public static string CreateTempScript(string scriptName, string catalog = null)
    {
      string installFolder = Path.GetDirectoryName(Assembly.GetAssembly(typeof(EngineHelper)).Location);
      string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + "_" + scriptName);
      string script = ReadScript(Assembly.GetAssembly(typeof(EngineHelper)), scriptName).Replace("$(InstallFolder)", installFolder);
      if (catalog != null)
        script = Regex.Replace(script, @"\[" + ScriptCatalog + @"\]|" + ScriptCatalog,
          m => m.Value[0] == '[' ? "[" + catalog.Replace("]", "]]") + "]" : catalog.Replace("'", "''"));
      File.WriteAllText(path, script, Encoding.UTF8);
      return path;
    }

    public static Version GetDbVersion(string connectionString)
    {
      using (SqlConnection conn = new SqlConnection(connectionString))
      using (SqlCommand cmd = new SqlCommand("SELECT TOP (1) Version FROM DatabaseVersion ORDER BY DatabaseVersionId DESC", conn))
      {
        conn.Open();
        return new Version((string)cmd.ExecuteScalar());
      }
    }

    public static Version GetEngineVersion()
    {
      return UpdateScripts(Assembly.GetAssembly(typeof(EngineHelper))).Keys.DefaultIfEmpty(BaseVersion).Max();
    }

    /// <summary>
    /// Runs, in version order, the assembly's update scripts newer than the database and records
    /// each version reached. The catalog defaults to the one the connection string names.
    /// </summary>
    public static void UpdateDatabaseExt(string connectionString, string host, Assembly assembly, Action<string> log, string catalog = null)
    {
      SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connectionString) { DataSource = host };
      if (catalog != null)
        builder.InitialCatalog = catalog;
      Version current = GetDbVersion(builder.ConnectionString);
      foreach (KeyValuePair<Version, string> update in UpdateScripts(assembly).Where(u => u.Key > current).OrderBy(u => u.Key))
      {
        log(string.Format("Updating database {0} from {1} to {2}", builder.InitialCatalog, current, update.Key));
        RunBatches(builder.ConnectionString, log, ReadScript(assembly, update.Value)
          + "\r\nGO\r\nINSERT INTO DatabaseVersion (Version) VALUES (@version)", new SqlParameter("@version", update.Key.ToString()));
        current = update.Key;
      }
      log(string.Format("Database {0} is at version {1}", builder.InitialCatalog, current));
    }

    /// <summary>
    /// Runs a script on the server at host, starting in master, with the login the data manager
    /// uses (Windows authentication when it has none).
    /// </summary>
    public static void RunScriptsExt(string host, Action<string> log, string sql)
    {
      string login = DataManager.DataSourceLocation == null ? "Integrated Security=True" : DataManager.GetConnectionString();
      RunBatches(new SqlConnectionStringBuilder(login) { DataSource = host, InitialCatalog = "master" }.ConnectionString, log, sql);
    }

    /// <summary>
    /// Reads the database files a .bak holds (RESTORE FILELISTONLY); sizes are in MiB.
    /// </summary>
    public static BakFileMetadata GetBakFileMetadata(string serverConnectionString, string bakFilePath)
    {
      BakFileMetadata metadata = new BakFileMetadata { BakFileLocation = bakFilePath };
      using (SqlConnection conn = new SqlConnection(serverConnectionString))
      using (SqlCommand cmd = new SqlCommand("RESTORE FILELISTONLY FROM DISK = @path", conn))
      {
        cmd.Parameters.AddWithValue("@path", bakFilePath);
        conn.Open();
        using (SqlDataReader reader = cmd.ExecuteReader())
        {
          while (reader.Read())
          {
            double size = Convert.ToDouble(reader["Size"]) / 1048576d;
            if ((string)reader["Type"] == "L")
            {
              metadata.DbLogFileLogicalName = (string)reader["LogicalName"];
              metadata.LogFileSize = size;
            }
            else
            {
              metadata.DbDataFileLogicalName = (string)reader["LogicalName"];
              metadata.DataFileSize = size;
            }
          }
        }
      }
      return metadata;
    }

    /// <summary>
    /// Replaces the catalog on the server at host with the backup. The restored files take the
    /// places of the catalog's current files; a catalog that does not exist yet keeps the places
    /// stored in the backup.
    /// </summary>
    public static void RestoreDatabase(string serverConnectionString, string host, string catalog, BakFileMetadata metadata)
    {
      SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(serverConnectionString) { DataSource = host, InitialCatalog = "master" };
      bool exists = DatabaseExists(catalog, builder.ConnectionString);
      string dataFile = null, logFile = null;
      if (exists)
      {
        using (SqlConnection conn = new SqlConnection(new SqlConnectionStringBuilder(builder.ConnectionString) { InitialCatalog = catalog }.ConnectionString))
        using (SqlCommand cmd = new SqlCommand("SELECT type, physical_name FROM sys.database_files", conn))
        {
          conn.Open();
          using (SqlDataReader reader = cmd.ExecuteReader())
            while (reader.Read())
            {
              if (Convert.ToInt32(reader["type"]) == 1)
                logFile = (string)reader["physical_name"];
              else
                dataFile = (string)reader["physical_name"];
            }
        }
      }
      SqlConnection.ClearAllPools();

      string name = "[" + catalog.Replace("]", "]]") + "]";
      string restore = "RESTORE DATABASE " + name + " FROM DISK = @path WITH REPLACE"
        + (dataFile != null ? ", MOVE @dataName TO @dataFile" : "")
        + (logFile != null ? ", MOVE @logName TO @logFile" : "");
      using (SqlConnection conn = new SqlConnection(builder.ConnectionString))
      {
        conn.Open();
        if (exists)
          Execute(conn, "ALTER DATABASE " + name + " SET SINGLE_USER WITH ROLLBACK IMMEDIATE");
        try
        {
          Execute(conn, restore,
            new SqlParameter("@path", metadata.BakFileLocation),
            new SqlParameter("@dataName", metadata.DbDataFileLogicalName ?? ""),
            new SqlParameter("@dataFile", dataFile ?? ""),
            new SqlParameter("@logName", metadata.DbLogFileLogicalName ?? ""),
            new SqlParameter("@logFile", logFile ?? ""));
        }
        finally
        {
          Execute(conn, "IF DB_ID(@catalog) IS NOT NULL ALTER DATABASE " + name + " SET MULTI_USER", new SqlParameter("@catalog", catalog));
        }
      }
      SqlConnection.ClearAllPools();
    }

    private static void Execute(SqlConnection conn, string sql, params SqlParameter[] parameters)
    {
      using (SqlCommand cmd = new SqlCommand(sql, conn) { CommandTimeout = 0 })
      {
        cmd.Parameters.AddRange(parameters);
        cmd.ExecuteNonQuery();
      }
    }

    private static void RunBatches(string connectionString, Action<string> log, string sql, params SqlParameter[] lastBatchParameters)
    {
      string[] batches = GoLine.Split(sql).Where(b => !string.IsNullOrWhiteSpace(b)).ToArray();
      using (SqlConnection conn = new SqlConnection(connectionString))
      {
        conn.InfoMessage += (sender, e) => log(e.Message);
        conn.Open();
        for (int i = 0; i < batches.Length; i++)
          Execute(conn, batches[i], i == batches.Length - 1 ? lastBatchParameters : new SqlParameter[0]);
      }
    }

    private static string ReadScript(Assembly assembly, string scriptName)
    {
      using (Stream stream = assembly.GetManifestResourceStream(scriptName))
      {
        if (stream == null)
          throw new FileNotFoundException("The script is not embedded in " + assembly.GetName().Name, scriptName);
        using (StreamReader reader = new StreamReader(stream))
          return reader.ReadToEnd();
      }
    }

    private static Dictionary<Version, string> UpdateScripts(Assembly assembly)
    {
      return assembly.GetManifestResourceNames()
        .Select(n => UpdateScript.Match(n))
        .Where(m => m.Success)
        .ToDictionary(m => new Version(m.Groups[1].Value), m => m.Value);
    }
  }
}
