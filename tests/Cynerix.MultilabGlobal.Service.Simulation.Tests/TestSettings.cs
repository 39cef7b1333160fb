using Cynerix.MultilabGlobal.Service.General.Utils;

namespace Cynerix.MultilabGlobal.Service.Simulation.Tests
{
    /// <summary>
    /// The settings the sample files are measured with (test data): timers, start thresholds,
    /// plateau windows and the carbon formula, as an operator would enter them.
    /// </summary>
    public static class TestSettings
    {
        /// <summary>
        /// The ids depend on insert order. The ApplicationFormula rows and the application formula
        /// id settings refer to the four formulas as 1 to 4, in the order they are inserted.
        /// </summary>
        public static void Write(SettingsDatabase db)
        {
            // A liquidus evaluation type, and carbon from the liquidus arrest: C = (1537 - TLIQ) / 80.
            db.Execute("INSERT INTO EvaluationType (EvaluationTypeId, Name, Description, FamilyId) VALUES (27, N'TLIQ', N'Liquidus', 1)");
            db.Execute("INSERT INTO Formula (Name, DisplayName, FormulaString, EvaluationTypeId, UnitId, NumberOfDecimals) VALUES (N'C', N'Carbon', N'(1537 - [27]) / 80', 1001, 4, 3)");
            // Carbon goes in twice, as formulas 1 and 2. ApplicationFormula gives one to type 4
            // (TapTip's formula id) and the other to type 5 (EconoCarb's).
            db.Execute("INSERT INTO Formula (Name, DisplayName, FormulaString, EvaluationTypeId, UnitId, NumberOfDecimals) VALUES (N'C', N'Carbon', N'(1537 - [27]) / 80', 1001, 4, 3)");
            // Oxygen from bath temperature and cell EMF (ppm).
            db.Execute("INSERT INTO Formula (Name, DisplayName, FormulaString, EvaluationTypeId, UnitId, NumberOfDecimals) VALUES (N'O', N'Oxygen', N'10 ^ (1.36 + 0.0059 * ([2] + 0.54 * ([1] - 1550) + 0.0002 * [2] * ([1] - 1550)))', 1002, 5, 1)");
            // DDL: slag and steel level types, and the slag thickness from the two lance positions (mm).
            db.Execute("INSERT INTO EvaluationType (EvaluationTypeId, Name, Description, FamilyId) VALUES (28, N'SLG_LV', N'Slag level', 1), (29, N'STL_LV', N'Steel level', 1), (30, N'SLG_TH', N'Slag thickness', 2)");
            // This must give 100 for the lance positions in DdlTests (4700 and 4600).
            db.Execute("INSERT INTO Formula (Name, DisplayName, FormulaString, EvaluationTypeId, UnitId, NumberOfDecimals) VALUES (N'SLG_TH', N'Slag thickness', N'[16] - [14]', 30, 9, 0)");
            // The (formula, type) pairs are 1→4 TapTip, 2→5 EconoCarb, 3→1 Celox and 4→3 DDL,
            // matching the application formula ids set below. No row has type 2, which is
            // CeloxSlac's.
            db.Execute("INSERT INTO ApplicationFormula (FormulaSetId, FormulaId, ApplicationFormulaTypeId) VALUES (1, 1, 4), (1, 2, 5), (1, 3, 1), (1, 4, 3)");

            // Shared by all applications.
            db.Set(ParameterName.SampleInterval, 0.1);
            db.Set(ParameterName.ShowGreenLightDuringMeasurement, false);
            db.Set(ParameterName.ColdjunctionCompensationEnabled, false);
            db.Set(ParameterName.Burnout, 1);
            db.Set(ParameterName.UsedTemperatureScale, 2);
            db.Set(ParameterName.UsedThermocoupleType, 6);
            db.Set(ParameterName.DurationOfRedLampInSeconds, 1);
            db.Set(ParameterName.HornTime, 1);
            db.Set(ParameterName.PeriodBeforeProbeWithdrawalWarningIndicatorInSec, 1);
            db.Set(ParameterName.PeriodBeforeHornInSec, 1);
            db.Set(ParameterName.VisualizeLancePositionCurve, false);

            // TapTip: bath temperature on channel 0, liquidus arrest on channel 1.
            db.Set(ParameterName.TapTipApplicationDisplayName, "TapTip");
            db.Set(ParameterName.TapTipParameterPresetMode, 6);
            db.Set(ParameterName.TapTipFixedDipTime, 5.0);
            db.Set(ParameterName.TapTipMaximumMeasurementTime, 10.0);
            db.Set(ParameterName.TapTipFixedMeasurement, false);
            db.Set(ParameterName.TapTipUsedThermocoupleType, 6);
            db.Set(ParameterName.TapTipPrimaryChannelMinimumThreshold, 1000.0);
            db.Set(ParameterName.TapTipPrimaryChannelMaximumThreshold, 1800.0);
            db.Set(ParameterName.TapTipPrimaryChannelStartDebounce, 3);
            db.Set(ParameterName.TapTipPrimaryChannelObserverDebounce, 3.0);
            db.Set(ParameterName.TapTipSecondaryChannelObserverDebounce, 3.0);
            db.Set(ParameterName.TapTipPrimaryChannelEvaluationDelay, 0.5);
            db.Set(ParameterName.TapTipSecondaryChannelEvaluationDelay, 0.5);
            db.Set(ParameterName.TapTipPrimaryChannelEvaluationType, 1);
            db.Set(ParameterName.TapTipSecondaryChannelEvaluationType, 1);
            db.Set(ParameterName.TapTipPrimaryChannelEvaluationName, 1);
            // TLIQ (27), so the channel-1 arrest feeds [27] in the carbon formula.
            db.Set(ParameterName.TapTipSecondaryChannelEvaluationName, 27);
            db.Set(ParameterName.TapTipPrimaryChannelEvaluationUnit, 1);
            db.Set(ParameterName.TapTipSecondaryChannelEvaluationUnit, 1);
            db.Set(ParameterName.TapTipSecondaryChannelEvaluationMinimumThreshold, 1000.0);
            db.Set(ParameterName.TapTipCurveGradingEnabled, false);
            db.Set(ParameterName.TapTipPrebufferSize, 1.0);
            db.Set(ParameterName.TapTipPostbufferSize, 1.0);
            db.Set(ParameterName.TapTipApplicationFormulaId, 4);
            // Every quality on both channels needs a window; Name builds the enum name from the
            // parts.
            foreach (var quality in new[] { "One", "Two", "Three", "Four" })
            {
                foreach (var channel in new[] { "Primary", "Secondary" })
                {
                    db.Set(Name("TapTip" + channel + "ChannelWindowLengthQuality" + quality), 1.0);
                    db.Set(Name("TapTip" + channel + "ChannelWindowHeightQuality" + quality), 2.0);
                }
            }
            EconoCarb(db);
            Celox(db);
            CeloxSlac(db);
            Ddl(db);
        }

        private static void EconoCarb(SettingsDatabase db)
        {
            // EconoCarb: the liquidus arrest in the sample chamber on channel 0.
            db.Set(ParameterName.EconoCarbApplicationDisplayName, "EconoCarb");
            db.Set(ParameterName.EconoCarbFixedDipTime, 5.0);
            db.Set(ParameterName.EconoCarbMaximumMeasurementTime, 8.0);
            db.Set(ParameterName.EconoCarbFixedMeasurement, false);
            db.Set(ParameterName.EconoCarbUsedThermocoupleType, 6);
            db.Set(ParameterName.EconoCarbMinimumThreshold, 1000.0);
            db.Set(ParameterName.EconoCarbMaximumThreshold, 1800.0);
            db.Set(ParameterName.EconoCarbStartDebounce, 3);
            db.Set(ParameterName.EconoCarbChannelObserverDebounce, 3.0);
            db.Set(ParameterName.ShortCircuitMaximumVoltage, 0.001);
            db.Set(ParameterName.EconoCarbEvaluationDelay, 0.5);
            db.Set(ParameterName.EconoCarbEvaluationType, 1);
            // Also TLIQ: 1480 gives (1537 - 1480) / 80 = 0.7125.
            db.Set(ParameterName.EconoCarbChannelEvaluationName, 27);
            db.Set(ParameterName.EconoCarbChannelEvaluationUnit, 1);
            db.Set(ParameterName.EconOCarbCurveGradingEnabled, false);
            db.Set(ParameterName.EconoCarbPrebufferSize, 1.0);
            db.Set(ParameterName.EconoCarbPostbufferSize, 1.0);
            db.Set(ParameterName.EconOCarbApplicationFormulaId, 5);
            foreach (var quality in new[] { "One", "Two", "Three", "Four" })
            {
                db.Set(Name("EconoCarbWindowLengthQuality" + quality), 1.0);
                db.Set(Name("EconoCarbWindowHeightQuality" + quality), 1.0);
            }
        }

        private static void Celox(SettingsDatabase db)
        {
            // Celox: bath temperature on channel 0, oxygen cell EMF (mV) on channel 1.
            db.Set(ParameterName.CeloxApplicationDisplayName, "Celox");
            db.Set(ParameterName.CeloxParameterPresetMode, 1);
            db.Set(ParameterName.MaxCeloxMeasurementTime, 8.0);
            db.Set(ParameterName.MaxTemperatureMeasurementTime, 8.0);
            db.Set(ParameterName.SecondaryChannelTime, 5.0);
            db.Set(ParameterName.FixedMeasurementTime, false);
            db.Set(ParameterName.BathLevelEnabled, false);
            db.Set(ParameterName.DiscardEmfForTempProbes, false);
            db.Set(ParameterName.CeloxTmpMinimumTreshold, 1000.0);
            db.Set(ParameterName.CeloxTmpMaximumTreshold, 1800.0);
            db.Set(ParameterName.CeloxTmpStartDebounce, 3);
            db.Set(ParameterName.CeloxEmfMinimumTreshold, -100.0);
            db.Set(ParameterName.CeloxEmfMaximumTreshold, 400.0);
            db.Set(ParameterName.CeloxEmfStartDebounce, 3);
            db.Set(ParameterName.SCConfAppEnableSecondaryChannelMinMax, false);
            db.Set(ParameterName.EmfStartThreshold, 50.0);
            db.Set(ParameterName.PreBufferSize, 1.0);
            db.Set(ParameterName.PostBufferSize, 1.0);
            db.Set(ParameterName.EvalutionType, 1);
            db.Set(ParameterName.CeloxSecondaryChannelEvaluationType, 1);
            // [1] and [2] in the oxygen formula are these two evaluation names. 1600 and 150 give
            // 10 ^ (1.36 + 0.0059 × 178.5), which is about 258.9 ppm.
            db.Set(ParameterName.EvaluationNameFirstChannel, 1);
            db.Set(ParameterName.EvaluationNameSecondChannel, 2);
            db.Set(ParameterName.EvaluationUnitFirstChannel, 1);
            db.Set(ParameterName.EvaluationUnitSecondChannel, 3);
            db.Set(ParameterName.EvaluationDelayFirstChannel, 0.5);
            db.Set(ParameterName.EvaluationDelaySecondChannel, 0.5);
            db.Set(ParameterName.EmfSignalEvalutionToDiscardEmfForTempProbes, 1.0);
            db.Set(ParameterName.CeloxFirstChannelObserverDebounce, 3.0);
            db.Set(ParameterName.CeloxCurveGradingEnabled, false);
            db.Set(ParameterName.EnableCheckmateDetection, false);
            db.Set(ParameterName.CheckmateDetectionTempThreshold, 1750.0);
            db.Set(ParameterName.CheckmateDetectionTimeperiod, 5);
            db.Set(ParameterName.HotMetalMaxMeasurementProportionalTimeEnabled, false);
            db.Set(ParameterName.ProportionalTimeBasedWindowLength, 1.0);
            db.Set(ParameterName.ProportionalTimeBasedWindowHeight, 2.0);
            db.Set(ParameterName.SCConfAppBathLevelEmfLoggingTime, 1.0);
            db.Set(ParameterName.QuiKTapEmfStopThreshold, 10);
            db.Set(ParameterName.CeloxApplicationFormulaId, 1);
            foreach (var suffix in new[] { "", "QualityTwo", "QualityThree", "QualityFour" })
            {
                // The names are used as the enum spells them, "Lenght" included; the first quality
                // has no suffix.
                db.Set(Name("WindowLenghtFirstChannel" + suffix), 1.0);
                db.Set(Name("WindowHeightFirstChannel" + suffix), 2.0);
                db.Set(Name("WindowLenghtSecondChannel" + suffix), 1.0);
                db.Set(Name("WindowHeightSecondChannel" + suffix), 1.0);
            }
            foreach (var name in new[] { "BathLevelEmf_FilterLengthTmp", "BathLevelEmf_FilterLengthEmf", "BathLevelEmf_RiseDetectionTmp_Threshold",
                "BathLevelEmf_RiseDetectionEmf_Threshold", "BathlevelEmf_RiseDetectionTmp_NrOfSamples", "BathlevelEmf_RiseDetectionEmf_NrOfSamples",
                "BathLevelEmf_MaxSamplesBetweenEvaluations", "BathLevelEmf_EmfOnlyDetectionThreshold" })
            {
                // Bath level is disabled above, but these parameters still get a value.
                db.Set(Name(name), 5);
            }
        }

        private static void CeloxSlac(SettingsDatabase db)
        {
            // CeloxSlac (USA start): the flattest stretch of the slag EMF on channel 0.
            db.Set(ParameterName.SlacApplicationDisplayName, "CeloxSlac");
            db.Set(ParameterName.SlacMode, 0);
            db.Set(ParameterName.SlacMaximumMeasurementTime, 8.0);
            db.Set(ParameterName.SlacFilteringEnabled, false);
            db.Set(ParameterName.SlacAverageFilteringEnabled, false);
            db.Set(ParameterName.SlacMinimumStartValue, 20.0);
            db.Set(ParameterName.SlacMaximumStartValue, 400.0);
            db.Set(ParameterName.SlacStartDebounce, 3);
            db.Set(ParameterName.SlacStartDelayTime, 0.5);
            db.Set(ParameterName.SlacApplicationEvalDelayTime, 1.0);
            db.Set(ParameterName.SlacMaximumSlope, 5.0);
            db.Set(ParameterName.SlacMinimumShape, -1000.0);
            db.Set(ParameterName.SlacMaximumShape, 1000.0);
            db.Set(ParameterName.SlacMaximumNoise, 100.0);
            db.Set(ParameterName.SlacChannelObserverDebounce, 3.0);
            db.Set(ParameterName.SlacEvaluationName, 2);
            db.Set(ParameterName.SlacEvaluationUnit, 3);
            db.Set(ParameterName.SlacPrebufferSize, 1.0);
            db.Set(ParameterName.SlacPostbufferSize, 1.0);
            // No ApplicationFormula row has type 2, and the CeloxSlac recording test checks no
            // formula.
            db.Set(ParameterName.SlacApplicationFormulaId, 2);
        }

        private static void Ddl(SettingsDatabase db)
        {
            // DDL: probe supply current on the steel channel, slag/steel contacts, lance positions.
            db.Set(ParameterName.DDLDisplayName, "DDL");
            // The valid supply current range is 10 to 30; DdlTests feeds 20 and, to fail, 40.
            db.Set(ParameterName.DDL_IQ_LL, 10.0);
            db.Set(ParameterName.DDL_IQ_UL, 30.0);
            db.Set(ParameterName.DDLProbeValidationTime, 0.5);
            db.Set(ParameterName.DDLSlagSteelTravelTimeout, 10.0);
            db.Set(ParameterName.DDLSlagDetectThresholdCurrent, 5.0);
            db.Set(ParameterName.DDLSteelDetectThresholdCurrent, 5.0);
            db.Set(ParameterName.DDLPreBuffering, 1.0);
            db.Set(ParameterName.DDLPostBuffering, 1.0);
            // Steel level (29) goes on the first channel and slag level (28) on the second, as
            // DdlTests reads STL_LV on 0 and SLG_LV on 1.
            db.Set(ParameterName.DDLEvalTypeFirstChannel, 29);
            db.Set(ParameterName.DDLEvalTypeSecondChannel, 28);
            db.Set(ParameterName.DDLEvalUnitFirstChannel, 10);
            db.Set(ParameterName.DDLEvalUnitSecondChannel, 10);
            db.Set(ParameterName.DDLApplicationFormulaId, 3);
        }

        /// <summary>
        /// Enum.Parse is case-sensitive here and throws on a name the enum lacks, so a wrong name
        /// stops the setup.
        /// </summary>
        private static ParameterName Name(string name) => (ParameterName)System.Enum.Parse(typeof(ParameterName), name);
    }
}
