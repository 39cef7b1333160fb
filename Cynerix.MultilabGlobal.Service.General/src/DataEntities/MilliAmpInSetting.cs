/*
 * Holds two mA input settings, one per place, each with an input value range and an mA signal
 * range, keyed by a communication id. Every setter raises a property change notification.
 * SelectByCommunicationId reads one row into an instance through DataManager. Save inserts the
 * current values through a caller-supplied TransactionalExecuter, taking the communication id from
 * its parameters dictionary rather than from CommunicationId.
 */
using System.Linq;
using System.Text;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.Service.General.DataEntities.Validation.Attributes;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    /// <summary>
    /// This holds the values for a mA input curve
    /// </summary>
    public class MilliAmpInSetting: DataEntityBase
    {
		private int _communicationId;
		/// <summary>
		/// Place 1 and place 2 each keep their own separate set of four bounds. No code here
		/// relates one place to the other.
		/// </summary>
		private double _minInputValuePlace1;
		private double _maxInputValuePlace1;
		private double _minMaInputSignalPlace1;
        private double _maxMaInputSignalPlace1;
		private double _minInputValuePlace2;
		private double _maxInputValuePlace2;
		private double _minMaInputSignalPlace2;
		private double _maxMaInputSignalPlace2;

		/// <summary>
		/// the measure channel this record belongs to
		/// </summary>
		public int CommunicationId
		{
			get { return _communicationId; }
			set
			{
				_communicationId = value;
				OnPropertyChanged("CommunicationId");
			}
		}

		public double MinInputValuePlace1
		{
			get { return _minInputValuePlace1; }
			set
			{
				_minInputValuePlace1 = value;
				OnPropertyChanged("MinInputValuePlace1");
			}
		}

		public double MaxInputValuePlace1
		{
			get { return _maxInputValuePlace1; }
			set
			{
				_maxInputValuePlace1 = value;
				OnPropertyChanged("MaxInputValuePlace1");
			}
		}

		/// <summary>
		/// The validation attributes require this value to lie within 4 to 20 and to be smaller
		/// than MaxMaInputSignalPlace1. For example, min 6 with max 18 passes, while min 12 with
		/// max 8 fails the relation.
		/// </summary>
		[IsInRange(4, 20)]
		[IsValidRelation(IsValidRelation.EquationMethod.SmallerThen,"MaxMaInputSignalPlace1")]
		public double MinMaInputSignalPlace1
		{
			get { return _minMaInputSignalPlace1; }
			set
			{
				_minMaInputSignalPlace1 = value;
				OnPropertyChanged("MinMaInputSignalPlace1");
			}
		}

		/// <summary>
		/// This mirrors the rule on MinMaInputSignalPlace1, so an inverted pair is flagged from
		/// both sides.
		/// </summary>
		[IsInRange(4, 20)]
		[IsValidRelation(IsValidRelation.EquationMethod.LargerThen, "MinMaInputSignalPlace1")]
		public double MaxMaInputSignalPlace1
		{
			get { return _maxMaInputSignalPlace1; }
			set
			{
				_maxMaInputSignalPlace1 = value;
				OnPropertyChanged("MaxMaInputSignalPlace1");
			}
		}

		public double MinInputValuePlace2
		{
			get { return _minInputValuePlace2; }
			set
			{
				_minInputValuePlace2 = value;
				OnPropertyChanged("MinInputValuePlace2");
			}
		}

		public double MaxInputValuePlace2
		{
			get { return _maxInputValuePlace2; }
			set
			{
				_maxInputValuePlace2 = value;
				OnPropertyChanged("MaxInputValuePlace2");
			}
		}

		/// <summary>
		/// Place 2 follows the same 4 to 20 range and min-below-max rule as place 1.
		/// </summary>
		[IsInRange(4, 20)]
		[IsValidRelation(IsValidRelation.EquationMethod.SmallerThen, "MaxMaInputSignalPlace2")]
		public double MinMaInputSignalPlace2
		{
			get { return _minMaInputSignalPlace2; }
			set
			{
				_minMaInputSignalPlace2 = value;
				OnPropertyChanged("MinMaInputSignalPlace2");
			}
		}

		[IsInRange(4, 20)]
		[IsValidRelation(IsValidRelation.EquationMethod.LargerThen, "MinMaInputSignalPlace2")]
		public double MaxMaInputSignalPlace2
		{
			get { return _maxMaInputSignalPlace2; }
			set
			{
				_maxMaInputSignalPlace2 = value;
				OnPropertyChanged("MaxMaInputSignalPlace2");
			}
		}

        /// <summary>
        /// Gets the mA input setting based on the communication id
        /// </summary>
        /// <param name="communicationId">The communication id</param>
        /// <returns>The mA input</returns>
        public static MilliAmpInSetting SelectByCommunicationId(int communicationId)
        {
			// This starting instance is replaced by whatever ExecuteSelectToObject returns.
			MilliAmpInSetting result = new MilliAmpInSetting();

			StringBuilder query = new StringBuilder();

			query.Append("SELECT ma.CommunicationId, ma.MinInputValuePlace1, ma.MaxInputValuePlace1, ma.MinMaInputSignalPlace1, ma.MaxMaInputSignalPlace1 ");
			query.Append(" ,ma.MinInputValuePlace2, ma.MaxInputValuePlace2, ma.MinMaInputSignalPlace2, ma.MaxMaInputSignalPlace2 ");
			query.Append("FROM MilliAmpInputConfiguration ma ");
			query.Append("WHERE ma.CommunicationId = @id ");
			
			// The id travels as a named parameter instead of being concatenated into the SQL text.
			SerializableDictionary<string, object> parameters = new SerializableDictionary<string, object> { { "@id", communicationId } };

			using (DataManager manager = new DataManager())
			{
				// The using block disposes the manager as soon as the single select finishes.
				result = manager.ExecuteSelectToObject<MilliAmpInSetting>(query.ToString(), parameters);
			}

			return result;
        }

		/// <summary>
		/// Savesthe instance in the database
		/// </summary>
		/// <param name="executer">The executer</param>
		/// <param name="parameters">the new comm id</param>
		public override void Save(TransactionalExecuter executer, SerializableDictionary<string, object> parameters = null)
		{
			StringBuilder query = new StringBuilder();

			query.Append("INSERT INTO MilliAmpInputConfiguration(CommunicationId, MinInputValuePlace1, MaxInputValuePlace1, MinMaInputSignalPlace1, MaxMaInputSignalPlace1 ");
			query.Append(" ,ma.MinInputValuePlace2, ma.MaxInputValuePlace2, ma.MinMaInputSignalPlace2, ma.MaxMaInputSignalPlace2) ");
			query.Append(" VALUES (@commId, @min ,@max, @minma, @maxma,  @min2 ,@max2, @minma2, @maxma2) ");

			// The parameters dictionary must hold a "commId" entry, because that value, not the
			// instance's CommunicationId, becomes the inserted communication id. The other eight
			// values come from the current properties, matched in order to the VALUES
			// placeholders.
			executer.ExecuteSave(query.ToString(), new SerializableDictionary<string, object> { 
				{ "@commId", parameters["commId"] },
				{ "@min", MinInputValuePlace1 },
				{ "@max", MaxInputValuePlace1 },
				{ "@minma", MinMaInputSignalPlace1 },
				{ "@maxma", MaxMaInputSignalPlace1 },

				{ "@min2", MinInputValuePlace2 },
				{ "@max2", MaxInputValuePlace2 },
				{ "@minma2", MinMaInputSignalPlace2 },
				{ "@maxma2", MaxMaInputSignalPlace2 }
			});
		}
    }
}
