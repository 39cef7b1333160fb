using System;
using System.Collections.Generic;
using System.Text;
using Cynerix.MultilabGlobal.Service.General.Argument;
using EvaluationTypeEntity = Cynerix.MultilabGlobal.Service.General.DataEntities.EvaluationTypeEntity;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.MultilabGlobal.Service.General.State;
using Cynerix.MultilabGlobal.Telegrams;
using Cynerix.MultilabGlobal.Telegrams.Data;
using Cynerix.MultilabGlobal.Telegrams.Schema;
using Xunit;

public class TelegramTests
{
    /// <summary>
    /// Builds a result whose evaluation type carries only the given id.
    /// </summary>
    private static T Result<T>(int evaluationTypeId, double value) where T : ResultBase, new()
    {
        return new T { Value = value, EvaluationType = new EvaluationTypeEntity { EvaluationTypeId = evaluationTypeId } };
    }

    private static MlgOperationArgumentEvaluatedResult Evaluated(int id, double value)
    {
        return new MlgOperationArgumentEvaluatedResult { Place = Places.Place1, EvaluatedResult = Result<EvaluatedResult>(id, value) };
    }

    private static string Ascii(byte[] bytes)
    {
        return Encoding.ASCII.GetString(bytes);
    }

    [Fact]
    public void MeasurementResultsAreFormattedAsTheConfiguredTelegram()
    {
        // What the Level2 client does: store the arguments, then render the telegram XML of the settings.
        var data = new TelegramData();
        // The measurement starts before the results are saved and finishes after them, as a live
        // run would.
        data.Save(new MlgOperationArgumentMeasurement { Place = Places.Place1, State = MeasurementState.StartMeasuring });
        data.Save(Evaluated(1, 1600.26));
        data.Save(Evaluated(2, -3.14159));
        data.Save(new MlgOperationArgumentCalculatedResult
        {
            Place = Places.Place1,
            CalculatedResultList = new List<CalculatedResult> { Result<CalculatedResult>(1001, 45.6), Result<CalculatedResult>(1000, 0.0523) }
        });
        data.Save(new MlgOperationArgumentMeasurement { Place = Places.Place1, State = MeasurementState.PostCalculationFinished, Timestamp = System.DateTime.Now });

        string xml = Telegrams.MLIII_Standard.SerializeToString();
        Assert.True(TelegramXmlSchemaValidator.Instance.Validate(xml));
        // Formats a clone of the stored data for Place1 with the standard telegram.
        byte[] bytes = Cynerix.MultilabGlobal.Telegrams.Telegram.Deserialize(xml).GetBytes(((TelegramData)data.Clone())[Places.Place1]);

        // 1002 (AL) is missing: written as the unknown char '0'.
        Assert.Equal("1600.3,-003.1,45.60,0.052,00000,01\r\n", Ascii(bytes));
    }

    public static IEnumerable<object[]> FormatCases()
    {
        var error = Result<EvaluatedResult>(1, 5); error.State = ResultState.Error;
        // An error state writes the ErrorChar over the whole fixed length, whatever the value.
        yield return new object[] { new DoubleText { FixedLength = 4, ErrorChar = 'F' }, error, "FFFF" };
        // 12345 needs five chars, but only four fit. With no ErrorChar set, the overflow comes out
        // as "FFFF".
        yield return new object[] { new DoubleText { FixedLength = 4, NrDecimals = 0 }, 12345.0, "FFFF" };
        // With CeilOnOverflow, the largest value that fits is written instead.
        yield return new object[] { new DoubleText { FixedLength = 4, NrDecimals = 0, CeilOnOverflow = true }, 12345.0, "9999" };
        // The PreChar fills on the left of the sign: -42 takes three chars, plus two '0's.
        yield return new object[] { new DoubleText { FixedLength = 5, NrDecimals = 0, PreChar = '0' }, -42.0, "00-42" };
        // 7.256 rounds to 7.26, written with ',' and a leading '+'.
        yield return new object[] { new DoubleText { DecSep = ',', NrDecimals = 2, PositiveSignChar = '+' }, 7.256, "+7,26" };
        yield return new object[] { new Ascii { FixedLength = 8 }, "AB123", "AB123   " };
        // With Truncate off, text longer than FixedLength is kept whole.
        yield return new object[] { new Ascii { FixedLength = 3, Truncate = false }, "AB123", "AB123" };
        yield return new object[] { new Cynerix.MultilabGlobal.Telegrams.DateTime("dd.MM.yy HH:mm"), new System.DateTime(2024, 1, 31, 12, 30, 0), "31.01.24 12:30" };
        // 1001 = 0x03E9. The two endianness settings only swap the byte order.
        yield return new object[] { new Int16Binary { Endianness = Endianness.HighByteFirst }, 1001.0, "03-E9" };
        yield return new object[] { new Int16Binary { Endianness = Endianness.LowByteFirst }, 1001.0, "E9-03" };
        // 300 does not fit in one byte (0..255), so the ErrorByte is written.
        yield return new object[] { new Int8Binary { ErrorByte = 0xEE }, 300.0, "EE" };
        // A null value fills all four bytes with the UnknownByte.
        yield return new object[] { new IntegerBinary { UnknownByte = 0x00 }, null, "00-00-00-00" };
    }

    [Theory]
    [MemberData(nameof(FormatCases))]
    public void FormatterWritesValue(FormatBase format, object value, string expected)
    {
        byte[] bytes = format.GetBytes(value);
        // Binary formats are compared as hex pairs, the rest as ASCII text.
        Assert.Equal(expected, format is NumberBinary ? BitConverter.ToString(bytes) : Ascii(bytes));
    }

    [Theory]
    [InlineData(MeasurementState.StartMeasuring, 1)]
    [InlineData(MeasurementState.ReadyToMeasure, 1)]
    [InlineData(MeasurementState.PostCalculationFinished, 0)]
    public void GreenLampOffClearsResultsOnlyOutsideAMeasurement(MeasurementState state, int resultsLeft)
    {
        var data = new TelegramData();
        data.Save(new MlgOperationArgumentMeasurement { Place = Places.Place1, State = state });
        data.Save(Evaluated(1, 1550));

        // Green Off clears the results only once the measurement has finished; while measuring or
        // ready, they stay.
        data.Save(new MlgOperationArgumentAutomationData { Place = Places.Place1, Green = OnOffState.Off });

        Assert.Equal(resultsLeft, data[Places.Place1].Variables.Count);
    }
}
