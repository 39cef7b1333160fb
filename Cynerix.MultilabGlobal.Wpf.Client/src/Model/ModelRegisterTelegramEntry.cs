/*
 * Describes one entry of a register telegram for editing: the selected result item, its offset and
 * entry type, and an optional type code shown as display text. The class raises its own
 * PropertyChanged events instead of using ModelBase. It marks itself changed whenever a result
 * item is assigned.
 */
using Cynerix.MultilabGlobal.Wpf.Client.ViewModel;
using System;
using System.Text;
using System.ComponentModel;
using Cynerix.iM2.Localization;

namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
    public class ModelRegisterTelegramEntry : INotifyPropertyChanged
    {
        #region Fields
        private ResultSelectionItem _selectedItem;
        /// <summary>
        /// Null means no data type is set, and TypeCodeDescription then returns null.
        /// </summary>
        private TypeCode? _typeCode = null;

        #endregion

        #region Properties

        public ResultSelectionItem SelectedItem
        {
            get { return _selectedItem; }
            // IsChanged is set on every assignment, even of the same item, and nothing in this
            // class resets it.
            set { _selectedItem = value; OnPropertyChanged("SelectedItem"); IsChanged = true; }
        }

        /// <summary>
        /// Offset, TelegramEntryType, IsChanged and IsAdjustableResultBlock are plain
        /// auto-properties and raise no change notification.
        /// </summary>
        public int Offset { get; set; }

        public TelegramEntryType TelegramEntryType { get; set; }

        public bool IsChanged { get; set; }

        public TypeCode? TypeCode
        {
            get { return _typeCode; }
            set 
            { 
                _typeCode = value; 
                OnPropertyChanged("TypeCode");
                // TypeCodeDescription is computed from TypeCode, so its notification must be
                // raised here for bound views to refresh it.
                OnPropertyChanged("TypeCodeDescription");
            }
        }
        
        /// <summary>
        /// Byte, Int16, Int32, Single, Double and String map to localized text keys. UInt16,
        /// UInt32, Int64 and UInt64 return fixed English text; for example, UInt32 gives "UInt
        /// 32bit". Any other code, such as Boolean, returns null.
        /// </summary>
        public string TypeCodeDescription
        {
            get
            {
                if (TypeCode == null)
                    return null;
                else
                    switch (TypeCode)
                    {
                        case System.TypeCode.Byte:
                            return LocalizationManager.GetTranslatedText("Int8Binary");
                            
                        case System.TypeCode.Int16:
                            return LocalizationManager.GetTranslatedText("Int16Binary");
                           
                        case System.TypeCode.UInt16:
                            return "UInt 16bit";
                           
                        case System.TypeCode.Int32:
                            return LocalizationManager.GetTranslatedText("IntegerBinary");
                            
                        case System.TypeCode.UInt32:
                            return "UInt 32bit";
                           
                        case System.TypeCode.Int64:
                            return "Int 64bit";
                            
                        case System.TypeCode.UInt64:
                            return "UInt 64bit";
                           
                        case System.TypeCode.Single:
                            return LocalizationManager.GetTranslatedText("FloatBinary");
                           
                        case System.TypeCode.Double:
                            return LocalizationManager.GetTranslatedText("DoubleBinary");
                          
                        case System.TypeCode.String:
                            return LocalizationManager.GetTranslatedText("Ascii");
                          
                        default:
                            return null;
                        
                    }
            }
        }

        public bool IsAdjustableResultBlock
        {
            get; 
            set;
        }
        #endregion


        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Checks for subscribers first, so raising the event with no handlers attached does
            // nothing.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion


    }
}
