/*
 * Stores the Lance input configuration for one communication channel: a flag, a pulse range pair
 * and a value range pair for each of two places, and a multiplier per place. Every setter compares
 * the new value with the field and raises a change notification only when they differ, so
 * assigning the same value again stays silent. GetByCommunicationId reads one row by its
 * communication id. Save writes the current property values as a new row, taking the communication
 * id from the caller's parameters instead of from the object.
 */
using System.Text;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.Service.General.DataEntities.Validation.Attributes;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
	/// <summary>
	/// Holds the values to configure the input for Lance
	/// </summary>
	public class LanceInputSettings : DataEntityBase
	{
		/// <summary>
		/// CommunicationId is the row key used by GetByCommunicationId; Save does not read this
		/// field.
		/// </summary>
		private int _communicationId;
		private int _minPulseValuePlace1;
		private int _maxPulseValuePlace1;
		private int _minPulseInputPlace1;
		private int _maxPulseInputPlace1;
		private int _minPulseValuePlace2;
		private int _maxPulseValuePlace2;
		private int _minPulseInputPlace2;
		private int _maxPulseInputPlace2;
		private double _multiplierPlace1;
		private double _multiplierPlace2;
		private bool _usePulseCount;

		/// <summary>
		/// The reference to the communication table to match the configruation to the right channel
		/// </summary>
		public int CommunicationId
		{
			get { return _communicationId; }
			set
			{
				// The inequality guard means a data binding that writes back an unchanged value
				// raises no notification.
				if (_communicationId != value)
				{
					_communicationId = value;
					OnPropertyChanged("CommunicationId");
				}
			}
		}

		/// <summary>
		/// If the value has to be used or pulsecount.
		/// </summary>
		public bool UsePulseCount
		{
			get { return _usePulseCount; }
			set
			{
				if (_usePulseCount != value)
				{
					_usePulseCount = value;
					OnPropertyChanged("UsePulseCount");
				}
			}
		}

		/// <summary>
		/// Each Min property declares SmallerThen against its Max partner, and each Max declares
		/// LargerThen against its Min. This gives both ends a range of 0 to 1000000. For example,
		/// Min 500 with Max 200 breaks the declared relation on both properties. The same pattern
		/// repeats for the input and value pairs of both places.
		/// </summary>
		[IsValidRelation(IsValidRelation.EquationMethod.SmallerThen, "MaxPulseValuePlace1")]
		[IsInRange(0, 1000000)]
		public int MinPulseValuePlace1
		{
			get { return _minPulseValuePlace1; }
			set
			{
				if (_minPulseValuePlace1 != value)
				{
					_minPulseValuePlace1 = value;
					OnPropertyChanged("MinPulseValuePlace1");
				}
			}
		}
		[IsValidRelation(IsValidRelation.EquationMethod.LargerThen, "MinPulseValuePlace1")]
		[IsInRange(0, 1000000)]
		public int MaxPulseValuePlace1
		{
			get { return _maxPulseValuePlace1; }
			set
			{
				if (_maxPulseValuePlace1 != value)
				{
					_maxPulseValuePlace1 = value;
					OnPropertyChanged("MaxPulseValuePlace1");
				}
			}
		}
		[IsValidRelation(IsValidRelation.EquationMethod.SmallerThen, "MaxPulseInputPlace1")]
		[IsInRange(0, 1000000)]
		public int MinPulseInputPlace1
		{
			get { return _minPulseInputPlace1; }
			set
			{
				if (_minPulseInputPlace1 != value)
				{
					_minPulseInputPlace1 = value;
					OnPropertyChanged("MinPulseInputPlace1");
				}
			}
		}
		[IsValidRelation(IsValidRelation.EquationMethod.LargerThen, "MinPulseInputPlace1")]
		[IsInRange(0, 1000000)]
		public int MaxPulseInputPlace1
		{
			get { return _maxPulseInputPlace1; }
			set
			{
				if (_maxPulseInputPlace1 != value)
				{
					_maxPulseInputPlace1 = value;
					OnPropertyChanged("MaxPulseInputPlace1");
				}
			}
		}
		[IsValidRelation(IsValidRelation.EquationMethod.SmallerThen, "MaxPulseValuePlace2")]
		[IsInRange(0, 1000000)]
		public int MinPulseValuePlace2
		{
			get { return _minPulseValuePlace2; }
			set
			{
				if (_minPulseValuePlace2 != value)
				{
					_minPulseValuePlace2 = value;
					OnPropertyChanged("MinPulseValuePlace2");
				}
			}
		}
		[IsValidRelation(IsValidRelation.EquationMethod.LargerThen, "MinPulseValuePlace2")]
		[IsInRange(0, 1000000)]
		public int MaxPulseValuePlace2
		{
			get { return _maxPulseValuePlace2; }
			set
			{
				if (_maxPulseValuePlace2 != value)
				{
					_maxPulseValuePlace2 = value;
					OnPropertyChanged("MaxPulseValuePlace2");
				}
			}
		}
		[IsValidRelation(IsValidRelation.EquationMethod.SmallerThen, "MaxPulseInputPlace2")]
		[IsInRange(0, 1000000)]
		public int MinPulseInputPlace2
		{
			get { return _minPulseInputPlace2; }
			set
			{
				if (_minPulseInputPlace2 != value)
				{
					_minPulseInputPlace2 = value;
					OnPropertyChanged("MinPulseInputPlace2");
				}
			}
		}
		[IsValidRelation(IsValidRelation.EquationMethod.LargerThen, "MinPulseInputPlace2")]
		[IsInRange(0, 1000000)]
		public int MaxPulseInputPlace2
		{
			get { return _maxPulseInputPlace2; }
			set
			{
				if (_maxPulseInputPlace2 != value)
				{
					_maxPulseInputPlace2 = value;
					OnPropertyChanged("MaxPulseInputPlace2");
				}
			}
		}

		/// <summary>
		/// The multipliers carry no validation attributes, and doubles are compared with exact
		/// inequality. So 0.1 + 0.2 assigned over 0.3 counts as a change and raises a notification.
		/// </summary>
		public double MultiplierPlace1
		{
			get { return _multiplierPlace1; }
			set 
			{
				if (_multiplierPlace1 != value)
				{
					_multiplierPlace1 = value;
					OnPropertyChanged("MultiplierPlace1");
				}
			}
		}

		public double MultiplierPlace2
		{
			get { return _multiplierPlace2; }
			set 
			{
				if (_multiplierPlace2 != value)
				{
					_multiplierPlace2 = value;
					OnPropertyChanged("MultiplierPlace2");
				}
			}
		}

		/// <summary>
		/// Gets the LanceInputSettings based on the communication id
		/// </summary>
		/// <param name="communicationId">The communication id</param>
		/// <returns>The LanceInputSettings</returns>
		public static LanceInputSettings GetByCommunicationId(int communicationId)
		{
			// The result keeps whatever ExecuteSelectToObject returns for the id; this method adds
			// no check of its own for a missing row.
			LanceInputSettings result = null;

			// AppendLine puts each clause on its own line, so the line breaks keep the SELECT,
			// FROM and WHERE parts apart without extra spaces.
			StringBuilder query = new StringBuilder();
			query.AppendLine("SELECT  CommunicationId, UsePulseCount, MultiplierPlace1, MultiplierPlace2, MinPulseInputPlace1, MaxPulseInputPlace1, MinPulseValuePlace1, MaxPulseValuePlace1, MinPulseInputPlace2, MaxPulseInputPlace2, MinPulseValuePlace2, MaxPulseValuePlace2");
			query.AppendLine("FROM    LanceInputSettings");
			query.AppendLine("WHERE   CommunicationId = @communicationId ");

			using (DataManager manager = new DataManager())
			{
				// The value is passed as the named parameter @communicationId instead of being
				// concatenated into the SQL text, and the name must match the one in the WHERE
				// clause.
				result = manager.ExecuteSelectToObject<LanceInputSettings>(query.ToString(), new SerializableDictionary<string, object> { { "@communicationId", communicationId } });
			}

			return result;
		}

		/// <summary>
		/// Saves the lance calibration data
		/// </summary>
		/// <param name="executer">THe transactional executer</param>
		/// <param name="parameters">For a new calibration, a communication id is required</param>
		public override void Save(TransactionalExecuter executer, SerializableDictionary<string, object> parameters = null)
		{
			// Throws before any SQL runs when the caller leaves out "commId", because the insert
			// has no other source for CommunicationId.
			if (parameters == null || !parameters.ContainsKey("commId"))
				throw new System.InvalidOperationException("CommunicationId is required to insert LanceInputSettings");

			// Save always issues an INSERT. Saving the same settings twice with the same commId
			// asks the table for a second row rather than updating the first.
			string query = @"INSERT INTO [LanceInputSettings]
                           ([CommunicationId]
                           ,[UsePulseCount]
                           ,[MultiplierPlace1]
                           ,[MultiplierPlace2]
                           ,[MinPulseInputPlace1]
                           ,[MaxPulseInputPlace1]
                           ,[MinPulseValuePlace1]
                           ,[MaxPulseValuePlace1]
                           ,[MinPulseInputPlace2]
                           ,[MaxPulseInputPlace2]
                           ,[MinPulseValuePlace2]
                           ,[MaxPulseValuePlace2])
                     VALUES
                           (@CommunicationId
                           ,@UsePulseCount
                           ,@MultiplierPlace1
                           ,@MultiplierPlace2
                           ,@MinPulseInputPlace1
                           ,@MaxPulseInputPlace1
                           ,@MinPulseValuePlace1
                           ,@MaxPulseValuePlace1
                           ,@MinPulseInputPlace2
                           ,@MaxPulseInputPlace2
                           ,@MinPulseValuePlace2
                           ,@MaxPulseValuePlace2)";

			// Every property is passed as its own named parameter, so the order here does not have
			// to match the column list.
			SerializableDictionary<string, object> newParams = new SerializableDictionary<string, object> 
			{ 
				{ "@CommunicationId", parameters["commId"] },
				{ "@UsePulseCount", UsePulseCount },
				{ "@MultiplierPlace1", MultiplierPlace1 },
				{ "@MultiplierPlace2", MultiplierPlace2 },
				{ "@MinPulseInputPlace1", MinPulseInputPlace1 },
				{ "@MaxPulseInputPlace1", MaxPulseInputPlace1 },
				{ "@MinPulseValuePlace1", MinPulseValuePlace1 },
				{ "@MaxPulseValuePlace1", MaxPulseValuePlace1 },
				{ "@MinPulseInputPlace2", MinPulseInputPlace2 },
				{ "@MaxPulseInputPlace2", MaxPulseInputPlace2 },
				{ "@MinPulseValuePlace2", MinPulseValuePlace2 },
				{ "@MaxPulseValuePlace2", MaxPulseValuePlace2 }
			};

			// The statement runs through the caller's TransactionalExecuter. It commits or rolls
			// back together with whatever else that executer runs, and this method opens no
			// DataManager of its own.
			executer.ExecuteSave(query, newParams);
		}
	}
}
