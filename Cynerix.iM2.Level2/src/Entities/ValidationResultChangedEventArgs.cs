/*
 * Carries one property's validation change as event data: the property name plus the results
 * removed and added. A null list becomes an empty one, so handlers can iterate both without null
 * checks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Cynerix.iM2.Level2.Entities
{
    public class ValidationResultChangedEventArgs : EventArgs
    {
        public ValidationResultChangedEventArgs(string propertyName, IList<ValidationResult> removedItems, IList<ValidationResult> addedItems)
        {
            PropertyName = propertyName;
            RemovedItems = removedItems == null ? new List<ValidationResult>() : removedItems;
            AddedItems = addedItems == null ? new List<ValidationResult>() : addedItems;
        }

        public string PropertyName { get; private set; }
        public IList<ValidationResult> AddedItems { get; private set; }
        public IList<ValidationResult> RemovedItems { get; private set; }
    }
}
