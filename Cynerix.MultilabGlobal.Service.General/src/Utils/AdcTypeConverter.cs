/*
 * Maps a thermocouple type to its ADC type as an extension method, so callers can write
 * tcType.ThermoCoupleTypeToAdcType().
 */
using Cynerix.MultilabGlobal.Service.General.Enums;

namespace Cynerix.MultilabGlobal.Service.General.Utils
{
	public static class AdcTypeConverter
	{
		public static AdcType ThermoCoupleTypeToAdcType(this ThermoCoupleType tcType)
		{
			switch (tcType)
			{
				case ThermoCoupleType.B:
					return AdcType.ADC_TYPE_Thermocouple_B;

				case ThermoCoupleType.K:
					return AdcType.ADC_TYPE_Thermocouple_K;

				case ThermoCoupleType.None:
					return AdcType.Undefined;

				case ThermoCoupleType.R:
					return AdcType.ADC_TYPE_Thermocouple_R;

				case ThermoCoupleType.S:
					return AdcType.ADC_TYPE_Thermocouple_S;

				// Any value other than B, K, R or S falls here and yields Undefined, the same
				// result as None.
				default:
					return AdcType.Undefined;		
			}
		}
	}
}
