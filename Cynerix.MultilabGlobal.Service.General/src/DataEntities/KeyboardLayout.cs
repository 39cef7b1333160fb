/*
 * Represents one KeyboardLayout row with an id, a display value and a layout string, raising
 * change notification only when a property's value actually changes. Each static select opens its
 * own DataManager, runs fixed SQL through it and disposes it before returning, even when the
 * select throws.
 */
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    public class KeyboardLayout : DataEntityBase
    {
        #region Properties

        private int _keyboardLayoutId;
        public int KeyboardLayoutId
        {
            get { return _keyboardLayoutId; }
            set
            {
                if (_keyboardLayoutId != value)
                {
                    _keyboardLayoutId = value;
                    OnPropertyChanged("KeyboardLayoutId");
                }
            }
        }
        private string _displayValue;
        public string DisplayValue
        {
            get { return _displayValue; }
            set
            {
                if (_displayValue != value)
                {
                    _displayValue = value;
                    OnPropertyChanged("DisplayValue");
                }
            }
        }
        private string _layout;
        public string Layout
        {
            get { return _layout; }
            set
            {
                if (_layout != value)
                {
                    _layout = value;
                    OnPropertyChanged("Layout");
                }
            }
        }
        #endregion

        #region Selects
        /// <summary>
        /// Returns every layout row in whatever order the database yields, as the query has no
        /// ORDER BY.
        /// </summary>
        public static List<KeyboardLayout> SelectAll()
        {
            // Stays null only if ExecuteSelect itself returns null; an exception propagates after
            // the using block disposes the manager.
            List<KeyboardLayout> result = null;

            using (DataManager dataManager = new DataManager())
            {
                StringBuilder sqlExec = new StringBuilder();

                sqlExec.Append("SELECT KeyboardLayoutId, DisplayValue, Layout FROM KeyboardLayout");

                result = dataManager.ExecuteSelect<KeyboardLayout>(sqlExec.ToString());
            }

            return result;
        }

        public static KeyboardLayout GetById(int id)
        {
            KeyboardLayout result = null;

            using (DataManager dataManager = new DataManager())
            {
                StringBuilder sqlExec = new StringBuilder();

                sqlExec.Append("SELECT KeyboardLayoutId, DisplayValue, Layout FROM KeyboardLayout WHERE KeyboardLayoutId = @id");

                result = dataManager.ExecuteSelectToObject<KeyboardLayout>(sqlExec.ToString(), new CustomCollections.SerializableDictionary<string, object>()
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
