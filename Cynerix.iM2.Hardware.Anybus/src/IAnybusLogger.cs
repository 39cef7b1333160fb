/*
 * Public logging contract with info, warning, exception and trace levels, each taking a format
 * string and arguments.
 */
using System;

namespace Cynerix.iM2.Hardware.Anybus
{
    public interface IAnybusLogger
    {
        void Info(string messageFormat, params object[] args);

        void Warning(string messageFormat, params object[] args);

        void Exception(Exception exception, string messageFormat, params object[] args);

        void Trace(string messageFormat, params object[] args);
    }
}
