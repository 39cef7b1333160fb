using System.Collections.Generic;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.Service.General.Place;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
	/// <summary>
	/// One wiring check between a start channel and an end channel of a measuring place, with the
	/// switch count and the voltages sent and read back.
	/// </summary>
	public class LanceCheck : DataEntityBase
	{
		private string _fromLabel;
		private int _fromChannelNumber;
		private string _toLabel;
		private int _toChannelNumber;
		private int _switches;
		private double _calculateResistance;
		private double _expectedVoltage;
		private double _receivedVoltage;
		private Places _place;

		/// <summary>
		///     The start of the analog ports (Label 1, sample)
		/// </summary>
		public string FromLabel
		{
			get { return _fromLabel; }
			set { _fromLabel = value; }
		}

		/// <summary>
		///     The start of the analog ports (Analog_Label_1, sample)
		/// </summary>
		public int FromChannelNumber
		{
			get { return _fromChannelNumber; }
			set { _fromChannelNumber = value; }
		}

		/// <summary>
		///     The end of the analog ports (Label 1, sample)
		/// </summary>
		public string ToLabel
		{
			get { return _toLabel; }
			set { _toLabel = value; }
		}

		/// <summary>
		///     The end of the analog ports (Analog_Label_2, sample)
		/// </summary>
		public int ToChannelNumber
		{
			get { return _toChannelNumber; }
			set { _toChannelNumber = value; }
		}

		/// <summary>
		/// The number of switches
		/// </summary>
		public int Switches
		{
			get { return _switches; }
			set { _switches = value; }
		}

		/// <summary>
		/// The calculate Resistance value
		/// </summary>
		public double CalculatedResistance
		{
			get { return _calculateResistance; }
			set { _calculateResistance = value; }
		}

		/// <summary>
		/// The VDC value of the output that was send
		/// </summary>
		public double ExpectedVoltage
		{
			get { return _expectedVoltage; }
			set { _expectedVoltage = value; }
		}

		/// <summary>
		/// The VDC value of the Input that was read
		/// </summary>
		public double ReceivedVoltage
		{
			get { return _receivedVoltage; }
			set { _receivedVoltage = value; }
		}

		/// <summary>
		/// Only Place raises a change notification, and only when the value really changes; the
		/// other properties set their fields silently.
		/// </summary>
		public Places Place
		{
			get
			{
				return _place;
			}
			set
			{
				if (_place != value)
				{
					_place = value;
					OnPropertyChanged("Place");
				}
			}
		}

		/// <summary>
		/// Gets the Lance check values of the place from the database
		/// </summary>
		public static List<LanceCheck> GetByPlace(Places place)
		{
			List<LanceCheck> result = null;

			// Resistance and the two voltages are not selected, so they stay at 0 on every
			// returned row, and Place is not selected either.
			const string query = @"SELECT c.ToLabel, c.FromLabel, c.FromChannelNumber, c.ToLabel, c.ToChannelNumber, c.Switches
									FROM LanceCheck c
									WHERE c.FromChannelNumber IN
									(
									SELECT p.ChannelNumber
									FROM PlcDataConfig p 
                                    JOIN PlaceConfig pc ON pc.PlaceConfigId = p.PlaceConfigId 	
                                    JOIN DataSource ds ON ds.DataSource_Id = pc.DataSource_ID
									WHERE ds.PlaceConfigSet_Id = 
									(
									SELECT PlaceConfigSetId
									FROM InstrumentParamNamedSetVerion v JOIN Config c ON c.CurrentParamVersionId 
									 = v.VersionSetId
									WHERE c.IsCurrentlyActive = 1)
									AND pc.PlaceSequenceId = @placeId
									)
									AND 
									(
										(
										c.ToChannelNumber IN
										(
										SELECT p.ChannelNumber
										FROM PlcDataConfig p 
                                        JOIN PlaceConfig pc ON pc.PlaceConfigId = p.PlaceConfigId 	
                                        JOIN DataSource ds ON ds.DataSource_Id = pc.DataSource_ID
	    								WHERE ds.PlaceConfigSet_Id = 
    									(
										SELECT PlaceConfigSetId
										FROM InstrumentParamNamedSetVerion v JOIN Config c ON c.CurrentParamVersionId 
										 = v.VersionSetId
										WHERE c.IsCurrentlyActive = 1)
										AND pc.PlaceSequenceId = @placeId
										)
									)
									OR 
										(
											c.ToChannelNumber = -1
										)
									)";

			using (DataManager manager = new DataManager())
			{
				result = manager.ExecuteSelect<LanceCheck>(query, new SerializableDictionary<string, object> { { "@placeId", (int)place } });

				// An empty result is replaced by one placeholder row showing "---" with Switches
				// at int.MinValue, so callers always get at least one row for the place.
				if (result.Count == 0)
					result.Add(new LanceCheck
					{
						Place = place,
						FromLabel = "---",
						ToLabel = "---",
						Switches = int.MinValue
					});
			}
	
			return result;
		}

		/// <summary>
		/// Reads every check with no filter on place or configuration set; unlike GetByPlace, an
		/// empty table gives an empty list with no placeholder row.
		/// </summary>
		public static List<LanceCheck> GetAll()
		{
			List<LanceCheck> result = null;

			const string query = @"SELECT c.ToLabel, c.FromLabel, c.FromChannelNumber, c.ToLabel, c.ToChannelNumber, c.Switches
									FROM LanceCheck c ";

			using (DataManager manager = new DataManager())
			{
				result = manager.ExecuteSelect<LanceCheck>(query);
			}

			return result;
		}
	}
}
