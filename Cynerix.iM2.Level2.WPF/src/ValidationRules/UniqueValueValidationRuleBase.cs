using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Cynerix.iM2.Dal;
using Cynerix.iM2.Level2.WPF.Common;

namespace Cynerix.iM2.Level2.WPF.ValidationRules
{
    /// <summary>
    /// Base of the rules that reject a value another item of the data source that is not deleted already has.
    /// </summary>
    public abstract class UniqueValueValidationRuleBase<T> : ValidationRuleBase where T : class, IObjectWithChangeTracker
    {
        /// <summary>
        /// The current item. Required.
        /// </summary>
        public T Current { get; set; }

        /// <summary>
        /// The data source with the items. Required.
        /// </summary>
        public ObservableCollection<T> DataSource { get; set; }

        /// <summary>
        /// Passes while the rule is not wired up (no items or no current item); throws a ValidationException with the
        /// message when an item other than the current one, not deleted, has the same value.
        /// </summary>
        protected bool RejectInUse<TItem>(IEnumerable<TItem> items, Func<TItem, bool> sameValue, string message) where TItem : class, IObjectWithChangeTracker
        {
            if (items == null || Current == null)
            {
                return true;
            }

            if (items.Any(item => !ReferenceEquals(item, Current) && item.ChangeTracker.State != ObjectState.Deleted && sameValue(item)))
            {
                throw new ValidationException(message);
            }

            return true;
        }
    }
}
