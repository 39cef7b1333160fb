/*
 * Builds the error messages for one language by pairing each error code's level with its
 * description text in that language, and returns them keyed by error code.
 */
using System.Linq;
using System.Text;
using Cynerix.MultilabGlobal.Service.General.DataEntities.Validation;
using Cynerix.MultilabGlobal.Service.DataEngine;
using System.Data.SqlClient;
using Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.General.MultiLanguage;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    public class ErrorInformation : DataEntityBase
    {
        #region Properties
        public ErrorCode Code { get; set; }

        public ErrorLevel Level { get; set; }

        public string Message { get; set; }
        #endregion


        #region Methods
        public static SerializableDictionary<ErrorCode, ErrorInformation> SelectAllErrorMessages(LanguageEnum language)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT c.ErrorId Code, c.ErrorLevelId Level, ed.Description Message ");
            sb.Append("FROM ErrorCode c  ");
            // The subquery keeps only descriptions in the requested language. The inner join then
            // drops any error code that has no description in that language, so such codes are
            // absent from the result.
            sb.Append("JOIN (SELECT ErrorId, Description FROM ErrorDescription d WHERE d.LanguageId = @langId) ed ");
            sb.Append("ON ed.ErrorId = c.ErrorId ");

            SerializableDictionary<string, object> dict = new SerializableDictionary<string, object>();
            dict.Add("@langId", (int)language);
            
            SerializableDictionary<ErrorCode, ErrorInformation> errorInformation = null;
            // The result is held in errorInformation so that the DataManager is disposed by the
            // using block before the method returns.
            using (DataManager dm = new DataManager())
            {
                errorInformation = dm.ExecuteSelect<ErrorCode, ErrorInformation>(sb.ToString(), v => v.Code, dict);
            }
            return errorInformation;
        }
        #endregion
    }
}
