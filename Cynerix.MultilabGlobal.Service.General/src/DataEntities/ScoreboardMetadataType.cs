/*
 * Serializable kinds of scoreboard metadata, numbered 0 to 9 from heat number to result date-time.
 */
using System;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    [Serializable]
    public enum ScoreboardMetadataType
    {
        Heatnumber = 0,
        StationName = 1,
        Date = 2,
        Time = 3,
        LanceInfo = 4,
        BarCode = 5,
        LotNumber = 6,
        MethodIdentifier = 7,
        Place = 8,
        ResultDateTime = 9
    }
}
