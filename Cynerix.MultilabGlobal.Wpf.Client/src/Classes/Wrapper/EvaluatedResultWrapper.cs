using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using Cynerix.MultilabGlobal.Service.General.Result;

namespace Cynerix.MultilabGlobal.Wpf.Client.Classes.Wrapper
{
    /// <summary>An evaluated result in a selection list.</summary>
    public class EvaluatedResultWrapper : INotifyPropertyChanged
    {
        private bool _isSelected;

        public EvaluatedResultWrapper(EvaluatedResult evaluatedResult)
        {
            EvaluatedResult = evaluatedResult;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public EvaluatedResult EvaluatedResult { get; private set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsSelected"));
            }
        }

        /// <summary>
        /// Converts a sequence of results or wrappers into the collection type T: wrappers are made
        /// for a collection of wrappers, results are unwrapped for a collection of results.
        /// </summary>
        public static T Cast<T>(IEnumerable source) where T : IList, new()
        {
            var target = new T();
            if (source == null)
                return target;

            Type itemType = typeof(T).GetGenericArguments().FirstOrDefault() ?? typeof(object);
            foreach (object item in source)
            {
                var wrapper = item as EvaluatedResultWrapper;
                var result = item as EvaluatedResult;
                if (itemType == typeof(EvaluatedResultWrapper) && result != null)
                    target.Add(new EvaluatedResultWrapper(result));
                else if (itemType == typeof(EvaluatedResult) && wrapper != null)
                    target.Add(wrapper.EvaluatedResult);
                else
                    target.Add(item);
            }
            return target;
        }
    }
}
