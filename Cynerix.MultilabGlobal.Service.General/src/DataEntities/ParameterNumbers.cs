using Cynerix.MultilabGlobal.Service.General.Utils;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    /// <summary>
    /// Names under which the bath level configuration reads its parameters; the values are the
    /// parameter ids of ParameterName.
    /// </summary>
    public enum ParameterNumbers
    {
        /// <summary>
        /// Each value must equal a ParameterName id, because callers cast the member to read that
        /// parameter.
        /// </summary>
        TemperatureRiseToDetectBathLevelPlace1 = ParameterName.Bath_Level_Temperature_Rise,
        MaximumTemperatureDropToDetectBathLevelPlace1 = ParameterName.Bath_Level_Temperature_Max_Drop,
        EndTemperatureToDetectBathLevelPlace1 = ParameterName.Bath_Level_Temperature_Max,
        DetectionTemperatureInDegreesThreshold = ParameterName.Bath_Level_Temperature_Window,
        StartTemperatureToDetectBathLevel = ParameterName.Bath_Level_Temperature_Min,
        TemperatureToTurnOnTheOxygen = ParameterName.CeloxTmpMinimumTreshold,
        TemperaturesToTurnOnTheOxygen = TemperatureToTurnOnTheOxygen,
        TemperatureToTurnOnTheCarbon = ParameterName.EconoCarbMinimumThreshold,
        TemperaturesToTurnOnTheCarbon = TemperatureToTurnOnTheCarbon,
        BathlevelEMFSearchTime = ParameterName.BathLevelEmf_DetectionDuration,
        BathlevelEMFTempThreshold = ParameterName.BathLevelEmf_RiseDetectionTmp_Threshold,
        BathlevelEMFThreshold = ParameterName.BathLevelEmf_RiseDetectionEmf_Threshold,
        BathLevelEMFOnlyDetectionThreshold = ParameterName.BathLevelEmf_EmfOnlyDetectionThreshold,
        VisualizeLancePosition = ParameterName.VisualizeLancePositionCurve,
        BathLevelQuality1 = ParameterName.BathLevelEMF_EvaluationMethodQuality1,
        BathLevelQuality2 = ParameterName.BathLevelEMF_EvaluationMethodQuality2
    }
}
