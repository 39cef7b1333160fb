/*
 * Represents one Language row with an id, a language code and a description, raising change
 * notification only when a property's value actually changes. SelectAll and GetById each open
 * their own DataManager, run fixed SQL through it and dispose it before returning, even when the
 * select throws.
 */
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    public class Language : DataEntityBase
    {
        #region Properties

        private int _languageId;
        public int LanguageId
        {
            get { return _languageId; }
            set
            {
                if (_languageId != value)
                {
                    _languageId = value;
                    OnPropertyChanged("LanguageId");
                }
            }
        }
        private string _languageCode;
        public string LanguageCode
        {
            get { return _languageCode; }
            set
            {
                if (_languageCode != value)
                {
                    _languageCode = value;
                    OnPropertyChanged("LanguageCode");
                }
            }
        }
        private string _description;
        public string Description
        {
            get { return _description; }
            set
            {
                if (_description != value)
                {
                    _description = value;
                    OnPropertyChanged("Description");
                }
            }
        }
        #endregion

        #region Selects
        /// <summary>
        /// Returns every language row in whatever order the database yields, as the query has no
        /// ORDER BY.
        /// </summary>
        public static List<Language> SelectAll()
        {
            // Stays null only if ExecuteSelect itself returns null; an exception propagates after
            // the using block disposes the manager.
            List<Language> result = null;

            using (DataManager dataManager = new DataManager())
            {
                StringBuilder sqlExec = new StringBuilder();

                sqlExec.Append("SELECT LanguageId, LanguageCode, Description FROM Language");

                result = dataManager.ExecuteSelect<Language>(sqlExec.ToString());
            }

            return result;
        }

        public static Language GetById(int id)
        {
            Language result = null;

            using (DataManager dataManager = new DataManager())
            {
                StringBuilder sqlExec = new StringBuilder();

                sqlExec.Append("SELECT LanguageId, LanguageCode, Description FROM Language WHERE LanguageId = @id");

                result = dataManager.ExecuteSelectToObject<Language>(sqlExec.ToString(), new CustomCollections.SerializableDictionary<string, object>()
                {
                    { "@id", id }
                });
            }

            // Holds exactly what ExecuteSelectToObject returned for the given id, and is null only
            // if that call returned null.
            return result;
        }
        #endregion
    }
}
