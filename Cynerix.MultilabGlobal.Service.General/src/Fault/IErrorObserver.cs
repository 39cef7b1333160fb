/*
 * Contract for receiving an exception for handling.
 */
using System;

namespace Cynerix.MultilabGlobal.Service.General.Fault
{
    public interface IErrorObserver
    {
        void HandleError( System.Exception error );
    }
}
