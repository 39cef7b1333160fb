/*
 * Saves and loads a string-to-string settings dictionary under a string key.
 */
using System.Collections.Generic;

namespace Cynerix.MultilabGlobal.Service.General.Utils
{
  public interface ISettingsStorage
  {
    void Save(string key, Dictionary<string, string> settings);

    Dictionary<string, string> Load(string key);
  }
}
