// ReSharper disable PossibleNullReferenceException
namespace Cynerix.MultilabGlobal.Service.General.Utils
{
  using System;
  using System.IO;
  using System.IO.IsolatedStorage;
  using System.Linq;
  using System.Xml;
  using System.Xml.Schema;
  using System.Xml.Serialization;
  using DataEntities;

  /// <summary>
  /// Defines the <see cref="IsolatedStorage" />
  /// </summary>
  public static class IsolatedStorage
  {
    /// <summary>
    /// The GetDisplayLanguage
    /// </summary>
    /// <returns>The <see cref="Language"/></returns>
    public static Language GetDisplayLanguage()
    {
        return ((ISettingsProvider)new SettingsProvider(null)).GetSettings<Language>(false);
    }

    /// <summary>
    /// The SaveDsiplayLanguage
    /// </summary>
    /// <param name="language">The language<see cref="Language"/></param>
    public static void SaveDisplayLanguage(Language language)
    {
        ((ISettingsProvider)new SettingsProvider(null)).SaveSettings(language);
    }

    /// <summary>
    /// The GetLanguageCode
    /// </summary>
    /// <param name="languageId">The languageId<see cref="int"/></param>
    /// <returns>The <see cref="Language"/></returns>
    public static Language GetLanguageCode(int languageId)
    {
      // Returns null when no language has the given id.
      return Cynerix.MultilabGlobal.Service.General.Utils.Utils.GetLanguages().Find(o => o.LanguageId == languageId);
    }

    /// <summary>
    /// __serialize and deserialize logically from here on__
    /// __does not need to necessarily be here but makes sense for now__
    /// </summary>
    public static void SerializeObject<T>(T obj, string fileName)
    {
      try
      {
        // FileMode.Create overwrites an existing file of the same name in the per-user,
        // per-assembly store.
        var fileStream = IsolatedStorageFile.GetUserStoreForAssembly().OpenFile(fileName, FileMode.Create);

        var xmlSer = new XmlSerializer(typeof(T));

        using (var xtw = XmlWriter.Create(fileStream))
        {
          xmlSer.Serialize(xtw, obj);
        }

        fileStream.Close();
      }
      catch (Exception excep)
      {
        var objToString = "<no details available>";
        // ToString of the object may itself throw, so it is guarded to keep the log entry and the
        // rethrow from being lost.
        Utils.TryAction(() =>
        {
          objToString = obj.ToString();
        });

        Cynerix.iM2.Logging.MlgLogger.Instance.WriteLogEntryAssync(excep, "failure serializing object: " + objToString,
            System.Diagnostics.TraceEventType.Error, Cynerix.iM2.Logging.PriorityFilter.IsaChemGeneral);

        // The original exception is kept as the inner exception after it has been logged.
        throw new Exception("IsolatedStorage SerializeObject failed", excep);
      }
    }

    /// <summary>
    /// The DeSerializeObject
    /// </summary>
    /// <param name="fileName">The fileName<see cref="string"/></param>
    /// <returns>The <see cref="T"/></returns>
    public static T DeSerializeObject<T>(string fileName)
    {
      try
      {
        var storage = IsolatedStorageFile.GetUserStoreForAssembly();

        // A missing file gives the default value of T, null for reference types, rather than an
        // error.
        if (!storage.FileExists(fileName))
        {
          return default(T);
        }

        var fileStream = storage.OpenFile(fileName, FileMode.Open);

        var xmlSer = new XmlSerializer(typeof(T));
        var deserialized = (T)xmlSer.Deserialize(fileStream);

        fileStream.Close();
        fileStream.Dispose();

        return deserialized;
      }
      catch (Exception)
      {
        return default(T);
      }
    }
  }
}
