/*
 * Builds one fixed TelegramDataPlace sample and takes no input. It creates the place and passes a
 * series of operation arguments to Save: two evaluated results for Place1, one for Place2, a
 * calculated result, two measurements and a status-word change. It then sets the heat number,
 * resistances, checkmate flag and timestamp directly. Each call builds new objects, so callers
 * share no state.
 */
using Cynerix.MultilabGlobal.Service.General.Argument;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Result;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Cynerix.MultilabGlobal.Telegrams.Data
{
  /// <summary>
  /// Creates Dummy data for the Telegram service.
  /// </summary>
  public static class DummyData
  {
    /// <summary>
    /// Creates dummy data for the Telegram service.
    /// </summary>
    /// <returns>Returns TelegramDataPlace object with all required members filled</returns>
    public static TelegramDataPlace LoadData()
    {
      // PlaceName comes from the Places.Place1 enum name, so it matches the Place used by most
      // arguments below.
      var telegramDataPlace = new TelegramDataPlace() { PlaceID = 1, PlaceName = Places.Place1.ToString() };
      // Value has ten decimals while NumberOfDecimals is 1, so the sample carries more precision
      // than the result declares.
      var measurementType = new MlgOperationArgumentEvaluatedResult()
      {
        EvaluatedResult = new EvaluatedResult()
        {
          Place = Places.Place1,
          Value = 1600.2544113,
          Unit = new Unit() { Abbreviation = "°C" },
          Name = "TEMP",
          DisplayName = "TEMP",
          EvaluationType =
            new EvaluationTypeEntity()
            {
              EvaluationTypeId = 1,
              Family = EvaluationFamily.Evaluated,
              Name = "TEMP"
            },
          NumberOfDecimals = 1
        }
      };
      telegramDataPlace.Save(measurementType);

      // A negative value with a different unit and EvaluationTypeId 2 gives a second, distinct
      // evaluated result on the same place.
      var measurementType2 = new MlgOperationArgumentEvaluatedResult()
      {
        EvaluatedResult = new EvaluatedResult()
        {
          Place = Places.Place1,
          Value = -3.141592653589793,
          Unit = new Unit() { Abbreviation = "mV" },
          Name = "EMF",
          DisplayName = "EMF",
          EvaluationType = new EvaluationTypeEntity()
          {
            EvaluationTypeId = 2,
            Family = EvaluationFamily.Evaluated,
            Name = "EMF"
          },
          NumberOfDecimals = 1
        }
      };
      telegramDataPlace.Save(measurementType2);

      // Same content as the first result except Place, so the sample includes a result whose place
      // differs from PlaceID 1.
      var measurementType3 = new MlgOperationArgumentEvaluatedResult()
      {
        EvaluatedResult = new EvaluatedResult()
        {
          Place = Places.Place2,
          Value = 1600.2544113,
          Unit = new Unit() { Abbreviation = "°C" },
          Name = "TEMP",
          DisplayName = "TEMP",
          EvaluationType = new EvaluationTypeEntity()
          {
            EvaluationTypeId = 1,
            Family = EvaluationFamily.Evaluated,
            Name = "TEMP"
          },
          NumberOfDecimals = 1
        }
      };
      telegramDataPlace.Save(measurementType3);

      // The list is created here because the calculated result is added to it further down.
      var measurementType4 = new MlgOperationArgumentCalculatedResult
      {
        CalculatedResultList = new List<CalculatedResult>()
      };
      // EvaluationTypeId 1001 in the Calculated family keeps this entry apart from the evaluated
      // types 1 and 2.
      var calcResult = new CalculatedResult()
      {
        Name = "O",
        DisplayName = "O",
        EvaluationType = new EvaluationTypeEntity()
        {
          EvaluationTypeId = 1001,
          Family = EvaluationFamily.Calculated,
          Name = "O"
        },
        Value = 17.2,
        Unit = new Unit() { Abbreviation = "O" }
      };
      measurementType4.CalculatedResultList.Add(calcResult);
      // Place is set on the argument, not on the CalculatedResult. The evaluated results above
      // carry Place inside EvaluatedResult instead.
      measurementType4.Place = Places.Place1;
      telegramDataPlace.Save(measurementType4);



      // Timestamp comes from DateTime.Now, so this is the one data value that differs between
      // calls.
      var measurement = new MlgOperationArgumentMeasurement
      {
        Place = Places.Place1,
        State = MeasurementState.PostCalculationFinished,
        Timestamp = System.DateTime.Now
      };
      telegramDataPlace.Save(measurement);

      // Same place and state as the previous measurement, but the timestamp is DateTime.MaxValue,
      // the largest value DateTime can hold.
      var measurementFalseParse = new MlgOperationArgumentMeasurement
      {
        Place = Places.Place1,
        State = MeasurementState.PostCalculationFinished,
        Timestamp = System.DateTime.MaxValue
      };
      telegramDataPlace.Save(measurementFalseParse);

      // Both evaluation channel bytes are zero, and the four status-word bytes are passed as
      // given.
      var status = new MlgOperationArgumentStatusWordChanged
      {
        Place = Places.Place1,
        StatusWord = new byte[] { 1, 6, 67, 0 },
        EvaluationByteChannel0 = 0,
        EvaluationByteChannel1 = 0
      };
      telegramDataPlace.Save(status);

      // These members are assigned directly on the place rather than passed through Save.
      telegramDataPlace.HeatNumber = "000001";
      // Two resistance entries with values 20 and 15, in that order.
      telegramDataPlace.Resistance = new ObservableCollection<DoubleValue>{
                                                             new DoubleValue{
                                                                              Value = 20d
                                                                           },
                                                             new DoubleValue{
                                                                              Value = 15d
                                                                           }
                                                           };
      telegramDataPlace.IsCheckmateMeasurement = true;
      // A fixed timestamp for the place itself, unlike the DateTime.Now measurement above.
      telegramDataPlace.Timestamp = new System.DateTime(2012, 1, 1, 12, 30, 01);

      // Returns the filled place. Nothing is cached, so every call builds fresh objects.
      return telegramDataPlace;
    }
  }

}
