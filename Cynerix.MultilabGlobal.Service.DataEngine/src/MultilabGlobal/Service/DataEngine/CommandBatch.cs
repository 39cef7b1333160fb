using Cynerix.MultilabGlobal.CustomCollections;

namespace Cynerix.MultilabGlobal.Service.DataEngine
{
  /// <summary>
  /// This data object is an in-memory view of a command batch to be perform on DB
  /// </summary>
  public class CommandBatch
  {
    /// <summary>
    /// Gets or sets the Insert/Update/Delete command to be perform on the data engine
    /// </summary>
    /// <value>
    /// DB command as string
    /// </value>
    public string Command { get; set; }
    /// <summary>
    /// Gets or sets the Parameters.
    /// </summary>
    /// <value>
    /// The Keys must be named similar to parameters in the Insert/Delete/Updatecommand. 
    /// </value>
    public SerializableDictionary<string, object> Parameters { get; set; }
    /// <summary>
    /// Initializes a new instance of the <see cref="CommandBatch" /> class.
    /// </summary>
    /// <param name="command">The command.</param>
    /// <param name="parameters">The parameters.</param>
    public CommandBatch(string command, SerializableDictionary<string, object> parameters = null)
    {
      // Parameters may stay null; every consumer in DataManager checks for null before enumerating
      // them, so a batch with no parameters runs as a plain command.
      Command = command;
      // The dictionary is stored as given, not copied, so later changes by the caller show up when
      // the batch runs.
      Parameters = parameters;
    }
  }
}
