/*
 * Carries an external event's type, its timestamp and an ExpandoObject holding event-specific data
 * added at run time.
 */
using Cynerix.MultilabGlobal.Service.General.Enums;
using System;
using System.Dynamic;

namespace Cynerix.MultilabGlobal.Service.General.Application
{
    public class ExternalEvent
    {
        public ExternalEventType EventType { get; set; }

        public DateTime Timestamp { get; set; }

        public ExpandoObject CustomInformation { get; set; }
    }
}
