/*
 * Converts thermocouple readings between microvolts and temperature using piecewise polynomials
 * chosen by ThermoType. Each conversion fetches the type's ThermoFunction, which is cached in a
 * dictionary after its first use. It then finds the range whose half-open [RangeMin, RangeMax)
 * interval holds the input and evaluates that range's coefficients by Horner's rule. ConvertToTemp
 * can add a cold-junction voltage first, and it reports out-of-range results as double.MinValue or
 * double.MaxValue. ThermoType, TempUnit and CjCompensation are read on every call, so set them
 * before converting.
 */
using System;
using System.Collections.Generic;

namespace Cynerix.iM2.Utils.TempConversion
{
  public class TempConverter
  {
    /// <summary>
    /// Tables per thermocouple type, added on first request by GetThermoFunction.
    /// </summary>
    private readonly Dictionary<ThermoType, ThermoFunction> _thermoFunctions;

    public ThermoType ThermoType { get; set; }

    public TempUnit TempUnit { get; set; }

    /// <summary>
    /// When true, ConvertToTemp needs a non-NaN cjTemp and adds the cold-junction voltage to the
    /// reading before converting.
    /// </summary>
    public bool CjCompensation { get; set; }

    public TempConverter()
    {
      _thermoFunctions = new Dictionary<ThermoType, ThermoFunction>();
    }

    public double ConvertToTemp(double microVolt, double cjTemp)
    {
      double extrapolVal = 0;
      double toReturn = 0;
      byte ii = 0;
      byte jj = 0;
      ThermoFunction thermoFunction = GetThermoFunction(ThermoType);
      // A NaN cold-junction temperature cannot be compensated, so it is reported with the overflow
      // sentinel.
      if (CjCompensation & double.IsNaN(cjTemp))
      {
        return double.MaxValue;
      }
      // Searches for the CJC range that holds cjTemp; if no range matches, nothing is added to the
      // reading.
      if (CjCompensation && thermoFunction.CjcRangeCount > 0)
      {
        for (ii = 0; ii < thermoFunction.CjcRangeCount; ii++)
        {
          if (cjTemp >= thermoFunction.CjcFunc[ii].RangeMin && cjTemp < thermoFunction.CjcFunc[ii].RangeMax)
          {
            if (thermoFunction.CjcFunc[ii].Order > 0)
            {
              // Horner evaluation: with Order 3 the loop builds (c2·t + c1)·t, and the line after
              // the loop adds c0, giving c0 + c1·t + c2·t². With Order 1 the loop is skipped and
              // the result is c0 alone.
              jj = (byte)(thermoFunction.CjcFunc[ii].Order - 1);
              for (; jj > 0; jj--)
              {
                extrapolVal = (extrapolVal + thermoFunction.CjcFunc[ii].Coefficients[jj]) * cjTemp;
              }
              extrapolVal += thermoFunction.CjcFunc[ii].Coefficients[jj];
            }
            microVolt += extrapolVal;
            break;
          }
        }
      }
      // Readings at or below the underflow limit are reported as double.MinValue.
      if (microVolt <= thermoFunction.RangeUnderflowLimit)
      {
        return double.MinValue;
      }
      // Readings between the underflow limit and the start of the first range are clamped to that
      // start, so they convert to the lowest table value.
      if (microVolt <= thermoFunction.Ranges[0].RangeMin)
      {
        microVolt = thermoFunction.Ranges[0].RangeMin;
      }
      for (ii = 0; ii < thermoFunction.RangeCount; ii++)
      {
        if (thermoFunction.Ranges[ii].RangeMin <= microVolt && thermoFunction.Ranges[ii].RangeMax > microVolt)
        {
          if (thermoFunction.Ranges[ii].Order <= 0)
          {
            break;
          }
          jj = (byte)(thermoFunction.Ranges[ii].Order - 1);
          for (; jj > 0; jj--)
          {
            toReturn = (toReturn + thermoFunction.Ranges[ii].Coefficients[jj]) * microVolt;
          }
          toReturn += thermoFunction.Ranges[ii].Coefficients[jj];
          break;
        }
      }
      // No range matched, so the voltage is at or above the last RangeMax and is reported as
      // overflow.
      if (ii == thermoFunction.RangeCount)
      {
        return double.MaxValue;
      }

      if (TempUnit == TempUnit.Fahrenheit)
      {
        // The polynomial result is converted only when Fahrenheit is selected; for example, 100
        // gives 9·100/5 + 32 = 212.
        toReturn = 9 * toReturn / 5 + 32;
      }

      // Infinite results are mapped onto the same sentinels used for range errors.
      if (toReturn <= double.MinValue)
      {
        return double.MinValue;
      }
      if (toReturn >= double.MaxValue)
      {
        return double.MaxValue;
      }
      return toReturn;
    }

    public double ConvertToMicroVolt(double temp, double cjTemp)
    {
      byte ii = 0;
      byte jj = 0;
      double toReturn = 0;

      ThermoFunction thermoFunction = GetThermoFunction(ThermoType);

      // temp is used as given, without applying TempUnit. This uses the same half-open range
      // search and Horner evaluation as ConvertToTemp, and it returns 0 when no range holds temp.
      for (ii = 0; ii < thermoFunction.TempToMvRangeCount; ii++)
      {
        if (temp >= thermoFunction.TempToMvFunc[ii].RangeMin && temp < thermoFunction.TempToMvFunc[ii].RangeMax)
        {
          if (thermoFunction.TempToMvFunc[ii].Order <= 0)
          {
            break;
          }
          jj = (byte)(thermoFunction.TempToMvFunc[ii].Order - 1);
          for (; jj > 0; jj--)
          {
            toReturn = (toReturn + thermoFunction.TempToMvFunc[ii].Coefficients[jj]) * temp;
          }
          toReturn += thermoFunction.TempToMvFunc[ii].Coefficients[jj];

          break;
        }

      }

      return toReturn;
    }
    /// <summary>
    /// Builds and stores the table for a type on its first request, then returns the stored
    /// instance.
    /// </summary>
    private ThermoFunction GetThermoFunction(ThermoType thermoType)
    {
      if (!_thermoFunctions.ContainsKey(ThermoType))
      {
        _thermoFunctions.Add(ThermoType, CreateThermoFunction(ThermoType));
      }
      return _thermoFunctions[thermoType];
    }

    /// <summary>
    /// Maps each supported type to its static table in ThermoFunctions. Any other value throws
    /// NotImplementedException, which surfaces from whichever conversion first asks for that type.
    /// </summary>
    private ThermoFunction CreateThermoFunction(ThermoType thermoType)
    {
      switch (thermoType)
      {
        case ThermoType.IPTS90B:
          return ThermoFunctions.IPTS90BThermoFunction;
        case ThermoType.IPTS90E:
          return ThermoFunctions.IPTS90EThermoFunction;
        case ThermoType.IPTS90J:
          return ThermoFunctions.IPTS90JThermoFunction;
        case ThermoType.IPTS90K:
          return ThermoFunctions.IPTS90KThermoFunction;
        case ThermoType.IPTS90N:
          return ThermoFunctions.IPTS90NThermoFunction;
        case ThermoType.IPTS90R:
          return ThermoFunctions.IPTS90RThermoFunction;
        case ThermoType.IPTS90S:
          return ThermoFunctions.IPTS90SThermoFunction;
        case ThermoType.IPTS90T:
          return ThermoFunctions.IPTS90TThermoFunction;
        case ThermoType.IPTS68B:
          return ThermoFunctions.IPTS68BThermoFunction;
        case ThermoType.IPTS68K:
          return ThermoFunctions.IPTS68KThermoFunction;
        case ThermoType.IPTS68R:
          return ThermoFunctions.IPTS68RThermoFunction;
        case ThermoType.IPTS68S:
          return ThermoFunctions.IPTS68SThermoFunction;
        case ThermoType.IPTS68D:
          return ThermoFunctions.IPTS68DThermoFunction;
        case ThermoType.IPTS48B:
          return ThermoFunctions.IPTS48BThermoFunction;
        case ThermoType.IPTS48K:
          return ThermoFunctions.IPTS48KThermoFunction;
        case ThermoType.IPTS48R:
          return ThermoFunctions.IPTS48RThermoFunction;
        case ThermoType.IPTS48S:
          return ThermoFunctions.IPTS48SThermoFunction;
        default:
          throw new NotImplementedException(string.Format("The thermo function for the thermo type {0} is not implemented.", thermoType));
      }
    }
  }
}
