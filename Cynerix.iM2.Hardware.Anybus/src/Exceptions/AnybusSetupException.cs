/*
 * Exception for setup failures; only this assembly can construct it.
 */
using System;

namespace Cynerix.iM2.Hardware.Anybus.Exceptions
{
    public sealed class AnybusSetupException : Exception
    {
        internal AnybusSetupException(string message) : base(message) { }
    }
}
