using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Cynerix.iM2.Localization;

namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
    /// <summary>A value for a selection list with the translated text of its resource key.</summary>
    public class TranslatedItem
    {
        public TranslatedItem(int value, string key)
        {
            Value = value;
            Key = key;
        }

        public int Value { get; private set; }

        public string Key { get; private set; }

        public string Text
        {
            get { return LocalizationManager.GetTranslatedText(Key); }
        }

        public override string ToString()
        {
            return Text;
        }
    }

    /// <summary>An enum member for a selection list with its translated text.</summary>
    public class TranslatedItem<T>
    {
        public TranslatedItem(T key, string resourceKey)
        {
            Key = key;
            ResourceKey = resourceKey;
        }

        public T Key { get; private set; }

        public string ResourceKey { get; private set; }

        public string Value
        {
            get { return LocalizationManager.GetTranslatedText(ResourceKey); }
        }

        public override string ToString()
        {
            return Value;
        }
    }

    /// <summary>Selection lists of enum members with their texts; the resource key is Enum_{Type}_{Member}.</summary>
    public static class LocalizationUtils
    {
        public static List<TranslatedItem<T>> GetTranslatableEnum<T>()
        {
            return Enum.GetValues(typeof(T)).Cast<T>()
                       .Select(v => new TranslatedItem<T>(v, string.Format("Enum_{0}_{1}", typeof(T).Name, v)))
                       .ToList();
        }

        /// <summary>With appendValue the key ends in the member's number as well (Enum_{Type}_{Member}_{Value}).</summary>
        public static ObservableCollection<TranslatedItem> GetTranslatableEnum(Type enumType, bool appendValue)
        {
            var items = new ObservableCollection<TranslatedItem>();
            foreach (object member in Enum.GetValues(enumType))
            {
                int value = Convert.ToInt32(member);
                string key = string.Format("Enum_{0}_{1}", enumType.Name, member);
                items.Add(new TranslatedItem(value, appendValue ? key + "_" + value : key));
            }
            return items;
        }
    }
}
