/*
 * Loads every error description stored for one language and returns them keyed by error code. The
 * query filters ErrorDescription by LanguageId, passing the language enum as its int value. The
 * ErrorId and LanguageID columns are aliased to the Code and Language properties.
 */
using System.Data.SqlClient;
using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
using Cynerix.MultilabGlobal.CustomCollections;
using System.Text;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.Service.General.MultiLanguage;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    public class ErrorDescription : DataEntityBase
    {
        #region Properties
        public ErrorCode Code { get; set; }

        public LanguageEnum Language { get; set; }

        public string Description { get; set; }
        #endregion


        #region Methods
        public static SerializableDictionary<ErrorCode, ErrorDescription> SelectAllInLanguage(LanguageEnum language)
        {
            // A new DataManager is created for each call and disposed as soon as the select
            // returns.
            using (DataManager dataManager = new DataManager())
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("SELECT ErrorId Code, LanguageID Language, Description ");
                sb.Append("FROM ErrorDescription e ");
                sb.Append("WHERE e.LanguageId = @langId ");

                SerializableDictionary<string, object> dict = new SerializableDictionary<string, object>();
                dict.Add("@langId", (int)language);
                return dataManager.ExecuteSelect<ErrorCode, ErrorDescription>(sb.ToString(), v => v.Code, dict);
            }
        }
        #endregion
    }
}
