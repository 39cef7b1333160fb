/*
 * Contract for objects that raise ValidationResultChanged with ValidationResultChangedEventArgs.
 */
using System;

namespace Cynerix.iM2.Level2.Entities
{
    public interface INotifyValidationResultChanged
    {
        event EventHandler<ValidationResultChangedEventArgs> ValidationResultChanged;
    }
}
