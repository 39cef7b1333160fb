/*
 * Serializable evaluation types numbered 1 to 4; 0 names none of them.
 */
using System;

namespace Cynerix.MultilabGlobal.Service.General.Enums
{
    [Serializable]
    public enum EvaluationType
    {
        StartToEnd = 1,
        EndToStart = 2,
        BestArea = 3,
        WARNING = 4
    }
}
