/*
 * Describes an instrument's status as plain data. Identity strings sit at the top, and PlaceData
 * holds one PlaceSpecificStatus per place, each with its current application and a list of
 * per-channel flags. The classes hold no logic and every property is a simple get/set holder.
 */
#region using

using System.Collections.Generic;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.General.Channel;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Result;

#endregion

namespace Cynerix.MultilabGlobal.Service.General.Status
{
	public class StatusInterface
	{
		#region public properties
		public string InstrumentName
		{
			get;
			set;
		}

		public string InstrumentHardwareVersion
		{
			get;
			set;
		}

		public string InstrumentSoftwareVersion
		{
			get;
			set;
		}

		public string InstrumentIpAddress
		{
			get;
			set;
		}

		/// <summary>
		/// Keyed by place. Like the nested lists below, it stays null until a caller assigns it,
		/// because nothing here creates it.
		/// </summary>
		public SerializableDictionary<Places, PlaceSpecificStatus> PlaceData
		{
			get; 
			set;
		}

		#endregion

		#region inner structs

		public class PlaceSpecificStatus
		{
			public bool ReadyForMeasurement { get; set; }
			public bool MeasurementActive { get; set; }
			public bool MeasurementCompleted { get; set; }
			public bool PostcalculationCompleted { get; set; }
			public bool PostbufferCompleted { get; set; }
			public bool DBCommited { get; set; }
			public bool LinesOpen { get; set; }
			public char ProbeType { get; set; }
			public bool IsWirelessOperation { get; set; }
			public bool NoCJC { get; set; }
			public bool HardwareError { get; set; }
			public ApplicationSpecificStatus CurrentApplication { get; set; }
			/// <summary>
			/// One ChannelSpecificStatus per entry, and null until a caller assigns it.
			/// </summary>
			public List<ChannelSpecificStatus> Channels { get; set; }
		}

		public class ApplicationSpecificStatus
		{
			/// <summary>
			/// Both lists are null until a caller assigns them.
			/// </summary>
			public List<EvaluatedResult> Evaluations { get; set; }
			public List<CalculatedResult> Calculations { get; set; }
			public bool BathLevelEnabled { get; set; }
			public bool BathLevelTempFound { get; set; }
			public bool BathLevelEmfFound { get; set; }
		}

		public class ChannelSpecificStatus
		{
			public bool ChannelEvaluation0 { get; set; }
			public bool ChannelEvaluation1 { get; set; }
			public bool ChannelEvaluation2 { get; set; }
			public bool ChannelEvaluation3 { get; set; }
			public bool NoChannelEvaluationFound { get; set; }
			public bool CheckmateMeasurementDetected { get; set; }
			public bool ChannelIsOpen { get; set; }
		}

		#endregion
	}
}
