/*
 * Serializable ADC types: thermocouples 1 to 4, EMF 5, DDL sensors 6 and 7, Undefined 0;
 * declaration order does not follow the values.
 */
using System;
namespace Cynerix.MultilabGlobal.Service.General.Enums
{
    [Serializable]
    public enum AdcType
    {
        ADC_TYPE_EMF_default = 5,
        ADC_TYPE_Thermocouple_S = 1,
        ADC_TYPE_Thermocouple_R = 2,
        ADC_TYPE_Thermocouple_B = 3,
        ADC_TYPE_Thermocouple_K = 4,
        ADC_TYPE_DDL_levelsensor = 6,
        ADC_TYPE_DDL_slagcontact = 7,
        Undefined = 0,
    }
}
