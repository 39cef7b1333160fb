/*
 * Ping argument carrying a free-form string and a place, derived from the plain base rather than
 * the place base.
 */
using Cynerix.MultilabGlobal.Service.General.Place;
using System;

namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    public class MlgOperationArgumentPing : MlgOperationArgumentBase
    {
        public String PingData { get; set; }

        public Cynerix.MultilabGlobal.Service.General.Place.Places Place { get; set; }
    }
}
