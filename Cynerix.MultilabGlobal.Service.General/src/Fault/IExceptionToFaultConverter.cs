/*
 * Contract turning an exception into a fault detail with a reason and a subcode name.
 */
using System;

namespace Cynerix.MultilabGlobal.Service.General.Fault
{
    public interface IExceptionToFaultConverter
    {
        IFaultDetail ConvertExceptionToFaultDetail( System.Exception error );
    }
}
