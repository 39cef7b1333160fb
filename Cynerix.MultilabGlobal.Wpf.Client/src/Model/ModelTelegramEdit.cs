using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Cynerix.MultilabGlobal.Expressions.Extensions;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Result;
using Cynerix.MultilabGlobal.Telegrams;
using Cynerix.MultilabGlobal.Telegrams.Data;
using Cynerix.MultilabGlobal.Wpf.Client.Model.Base;
using DateTime = System.DateTime;

namespace Cynerix.MultilabGlobal.Wpf.Client.Model
{
    /// <summary>
    /// The test data a telegram is previewed with: a place's telegram data (heat number, bytes,
    /// results). The evaluated results are chosen by the user; the set's formulas give the
    /// calculated results from them.
    /// </summary>
    public class ModelTelegramEditTestData : ModelBase
    {
        private readonly SettingsDetails _settingsDetails;
        private TelegramDataPlace _telegramData;
        private List<EvaluatedResult> _evaluatedResults = new List<EvaluatedResult>();

        public ModelTelegramEditTestData()
        {
        }

        public ModelTelegramEditTestData(SettingsDetails settingsDetails)
        {
            _settingsDetails = settingsDetails;
            LoadDefaultData();
        }

        public TelegramDataPlace TelegramData
        {
            get { return _telegramData; }
            set
            {
                _telegramData = value;
                App.Current.Properties["TelegramData"] = value;
                _evaluatedResults = value == null ? new List<EvaluatedResult>() : value.Variables.OfType<EvaluatedResult>().ToList();
                OnPropertyChanged("TelegramData");
                OnPropertyChanged("EvaluatedResults");
            }
        }

        public List<EvaluatedResult> EvaluatedResults
        {
            get { return _evaluatedResults; }
        }

        /// <summary>The example data of the set's temperature mode.</summary>
        public void LoadDefaultData()
        {
            TemperatureModeEnum mode = _settingsDetails != null ? _settingsDetails.BasicInstrumentSetup.TemperatureMode : TemperatureModeEnum.Celsius;
            TelegramData = TelegramDataPlace.LoadDefaultTestData(mode);
            CalculateResults(_evaluatedResults);
        }

        /// <summary>
        /// The telegram data's results become the given evaluated results plus, for every formula of
        /// the set that can be evaluated from them, its calculated result.
        /// </summary>
        public void CalculateResults(List<EvaluatedResult> evaluatedResults)
        {
            var values = new Dictionary<string, double>();
            evaluatedResults.Where(r => r.Name != null).ToList().ForEach(r => values[r.Name] = r.Value);

            var results = new List<ResultBase>(evaluatedResults);
            foreach (Formula formula in _settingsDetails?.Formulas ?? new List<Formula>())
            {
                double value;
                if (formula.FormulaString != null && formula.FormulaString.EvaluateExpression(values, out value))
                {
                    results.Add(new CalculatedResult
                    {
                        Name = formula.EvaluationType != null ? formula.EvaluationType.Name : formula.Name,
                        DisplayName = formula.DisplayName,
                        Value = value,
                        NumberOfDecimals = formula.NumberOfDecimals,
                        Unit = formula.Unit
                    });
                }
            }
            _telegramData.Variables = results;
            OnPropertyChanged("TelegramData");
        }
    }

    /// <summary>The time stamp of an evaluated result in the test data, edited as a date and time.</summary>
    public class ModelTelegramEditTimeStamp : ModelBase
    {
        private EvaluatedResult _evaluatedResult;
        private DateTime _timeStamp = DateTime.Now;

        public EvaluatedResult EvaluatedResult
        {
            get { return _evaluatedResult; }
            set
            {
                _evaluatedResult = value;
                if (value != null && value.Timestamp > 0)
                    _timeStamp = new DateTime(value.Timestamp);
                OnPropertyChanged("EvaluatedResult");
                OnPropertyChanged("TimeStamp");
            }
        }

        public DateTime TimeStamp
        {
            get { return _timeStamp; }
            set { _timeStamp = value; OnPropertyChanged("TimeStamp"); }
        }

        /// <summary>Writes the edited time (in ticks) into the evaluated result.</summary>
        public void CalculateTimestamp()
        {
            _evaluatedResult.Timestamp = _timeStamp.Ticks;
        }
    }

    /// <summary>The status bytes of the test data as 32 bits; StatusNumber names the byte being edited.</summary>
    public class ModelTelegramEditStatusByte : ModelBase
    {
        private ModelTelegramEditTestData _editModel;
        private BitVector32 _statusVector;

        public string StatusNumber { get; set; }

        public ModelTelegramEditTestData EditModel
        {
            get { return _editModel; }
            set
            {
                _editModel = value;
                byte[] bytes = new byte[4];
                byte[] status = value.TelegramData.StatusBytes ?? new byte[0];
                Array.Copy(status, bytes, Math.Min(status.Length, 4));
                _statusVector = new BitVector32(BitConverter.ToInt32(bytes, 0));
                OnPropertyChanged("EditModel");
            }
        }

        public BitVector32 StatusVector
        {
            get { return _statusVector; }
        }

        /// <summary>One bit of the status bytes (0 = bit 0 of the first byte).</summary>
        public bool this[int bit]
        {
            get { return _statusVector[1 << bit]; }
            set { _statusVector[1 << bit] = value; OnPropertyChanged("StatusVector"); }
        }
    }

    /// <summary>
    /// The telegram being composed: its blocks, the set it belongs to, the test data it is previewed
    /// with, and the preview (hexadecimal, ASCII, length).
    /// </summary>
    public class ModelTelegramComposer : ModelBase
    {
        private ObservableCollection<TelegramBlockBase> _telegramDefinitionBlocks = new ObservableCollection<TelegramBlockBase>();
        private List<TelegramBlockBase> _availableBlocks;
        private string _hexaDecimalValue;
        private string _asciiValue;
        private int _lengthValue;

        public SettingsDetails SettingsDetails { get; set; }

        public MultilabGlobal.Service.General.DataEntities.Telegram Telegram { get; set; }

        public TelegramDataPlace TelegramData { get; set; } = TelegramDataPlace.LoadDefaultTestData(TemperatureModeEnum.Celsius);

        public ObservableCollection<TelegramBlockBase> TelegramDefinitionBlocks
        {
            get { return _telegramDefinitionBlocks; }
            set { _telegramDefinitionBlocks = value; OnPropertyChanged("TelegramDefinitionBlocks"); }
        }

        /// <summary>
        /// The palette: one instance of every telegram block 036 offers (a drop creates a new
        /// instance of the dragged block's type).
        /// </summary>
        public List<TelegramBlockBase> AvailableBlocks
        {
            get
            {
                if (_availableBlocks == null)
                {
                    _availableBlocks = typeof(TelegramBlockBase).Assembly.GetTypes()
                        .Where(t => typeof(TelegramBlockBase).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
                        .Select(t => (TelegramBlockBase)Activator.CreateInstance(t))
                        .OrderBy(b => b.TypeId.ToString())
                        .ToList();
                }
                return _availableBlocks;
            }
        }

        public string HexaDecimalValue
        {
            get { return _hexaDecimalValue; }
            set { _hexaDecimalValue = value; OnPropertyChanged("HexaDecimalValue"); }
        }

        public string AsciiValue
        {
            get { return _asciiValue; }
            set { _asciiValue = value; OnPropertyChanged("AsciiValue"); }
        }

        public int LengthValue
        {
            get { return _lengthValue; }
            set { _lengthValue = value; OnPropertyChanged("LengthValue"); }
        }
    }
}
