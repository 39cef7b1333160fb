/*
 * Represents a formula application type as an id and a name, with LocalizedName translating the
 * name through the localization manager. Equality and hashing depend on the id alone, so instances
 * loaded by separate queries compare equal when their ids match. SelectAll reads every row of
 * ApplicationFormulaType sorted by name.
 */
using Cynerix.iM2.Localization;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.DataEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    public class ApplicationFormulaType : DataEntityBase
    {
        #region Private Fields
        private int _applicationFormulaTypeId;
        private string _name;
        #endregion Private Fields

        #region Public Properties
        public int ApplicationFormulaTypeId
        {
            get { return _applicationFormulaTypeId; }
            set
            {
                // Assigns and notifies only on a real change, so setting the same id again raises
                // no event.
                if(_applicationFormulaTypeId != value)
                {
                    _applicationFormulaTypeId = value;
                    OnPropertyChanged("ApplicationFormulaTypeId");
                }
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                if(_name != value)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                    // LocalizedName is derived from Name, so listeners are told it changed as
                    // well.
                    OnPropertyChanged("LocalizedName"); 
                }
            }
        }

        public string LocalizedName
        {
            get
            {
                // Translated on every read; nothing is cached here.
                return LocalizationManager.GetTranslatedText(Name);
            }
        }
        #endregion Public Properties

        #region Object overrides
        public override bool Equals(object o)
        {
            return o is ApplicationFormulaType && ((ApplicationFormulaType)o).ApplicationFormulaTypeId == this.ApplicationFormulaTypeId;
        }

        /// <summary>
        /// Uses only the id, as Equals does, so two equal instances always share a hash code.
        /// </summary>
        public override int GetHashCode()
        {
            return 11 ^ ApplicationFormulaTypeId;
        }
        #endregion Object overrides

        #region DataEntityBase Methods

        public static List<ApplicationFormulaType> SelectAll()
        {
            List<ApplicationFormulaType> retVal = null;

            // The using block disposes the DataManager after ExecuteSelect has returned the list;
            // the list itself outlives it.
            using (DataManager dataManager = new DataManager())
            {
                StringBuilder qry = new StringBuilder();

                qry.Append("SELECT ApplicationFormulaTypeId, Name FROM ApplicationFormulaType ORDER BY Name");

                retVal = dataManager.ExecuteSelect<ApplicationFormulaType>(qry.ToString());
            }

            return retVal;
        }
        #endregion DataEntityBase Methods
    }
}
