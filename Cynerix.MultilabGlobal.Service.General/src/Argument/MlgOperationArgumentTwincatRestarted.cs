/*
 * Argument carrying only the timestamp of a restart.
 */
using System;

namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    public class MlgOperationArgumentTwincatRestarted : MlgOperationArgumentBase
    {
        public DateTime RestartTimestamp { get; set; }
    }
}
