/*
 * Abstract base for TCP/IP configurations: it holds the serialized IP text and Port and turns them
 * into an IPEndPoint. The KnownType attributes list TcpIpClientConfiguration and
 * TcpIpServerConfiguration so the data contract serializer accepts them wherever this type is
 * declared. The IP and Port setters feed the change tracker and the PropertySetterEntry and
 * PropertySetterExit validation pair. Accept copies both values from another instance, and
 * BeginEdit, CancelEdit and EndEdit save and restore them. GetIPEndPoint checks IP with
 * IsValidIPAddress first, so an address that does not parse fails with InvalidOperationException.
 */
using System.Runtime.Serialization; 
using System;
using System.Collections.Generic; 
using System.ComponentModel; 
using System.Linq; 
using System.ServiceModel; 
using System.Xml.Serialization; 
using Cynerix.iM2.Dal;
namespace Cynerix.iM2.Level2.Entities { 
		[DataContract(IsReference = true)] 
	[KnownType(typeof(Cynerix.iM2.Level2.Entities.TcpIpClientConfiguration))]
	[KnownType(typeof(Cynerix.iM2.Level2.Entities.TcpIpServerConfiguration))]
	public abstract class TcpIpConfiguration: PhysicalConfiguration, global::Cynerix.iM2.Dal.IObjectWithChangeTracker, global::System.ComponentModel.INotifyPropertyChanged, global::Cynerix.iM2.Level2.Entities.IClientChangeTracking, global::System.ComponentModel.IChangeTracking, global::System.ComponentModel.IRevertibleChangeTracking, global::System.ComponentModel.IDataErrorInfo, INodeLevel, global::System.ComponentModel.IEditableObject
	{
		#region Primitive Properties
	/// <summary>
	/// Strings are compared by value, so assigning equal text records no change, runs no validation
	/// and raises no PropertyChanged.
	/// </summary>
	[DataMember()]
		public String IP
		{
			get
			{
				return _iP;
			}
			set
			{
				if (_iP != value)
				{
					ChangeTracker.RecordOriginalValue("IP", _iP);
					PropertySetterEntry("IP"); 
					_iP = value;
					
					PropertySetterExit("IP", value);
					OnPropertyChanged("IP");
				}
			}
		}
		/// <summary>
		/// Null until set; IsValidIPAddress treats null as invalid.
		/// </summary>
		private String _iP;
	/// <summary>
	/// Any Int32 value is stored; the port range is checked only when GetIPEndPoint builds the
	/// endpoint.
	/// </summary>
	[DataMember()]
		public Int32 Port
		{
			get
			{
				return _port;
			}
			set
			{
				if (_port != value)
				{
					ChangeTracker.RecordOriginalValue("Port", _port);
					PropertySetterEntry("Port"); 
					_port = value;
					
					PropertySetterExit("Port", value);
					OnPropertyChanged("Port");
				}
			}
		}
		private Int32 _port;
		#endregion

		#region Navigation Property Helper Methods
		protected override void ClearNavigationProperties()
		{
			base.ClearNavigationProperties();
		}
		#endregion

		#region Association Fixup
		#endregion

		#region Private Fields
		/// <summary>
		/// Created on first read by ValidationActions; the empty key holds checks on the whole
		/// entity.
		/// </summary>
		private System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<Action<object>>> _validationActions = null;
		#endregion

		#region Validation
		/// <summary>
		/// An empty propertyName runs every action: entity-wide ones get this entity, and the
		/// others get their property's value through reflection, so each such key must name a
		/// public property. A non-empty name runs only that property's actions with the value
		/// passed in, and does nothing when none are registered.
		/// </summary>
		public override void Validate(string propertyName, object value)
		{ 
			base.Validate(propertyName, value);
			var n = ValidationActions.Count; // trigger initialization
			if (String.IsNullOrEmpty(propertyName))
			{
				foreach (var key in ValidationActions.Keys.ToList())
				{
					var actions = ValidationActions[key];
				
					if (String.IsNullOrEmpty(key))
						actions.ForEach(action => action.Invoke(this));
					else
					{
						var memberValue = GetType().GetProperty(key).GetValue(this, null);
						actions.ForEach(action => action.Invoke(memberValue));
					}
				}
			}
			else
			{
				if (ValidationActions.ContainsKey(propertyName) == true)
					ValidationActions[propertyName].ForEach(action => action.Invoke(value));
			}
		}

		/// <summary>
		/// Returns true only when ValidationErrors is empty after both the base checks and the
		/// local checks; the base result is ignored.
		/// </summary>
		public override Boolean TryValidate() 
		{
			base.TryValidate();
			var n = ValidationActions.Count; // trigger initialization
			foreach (var key in ValidationActions.Keys.ToList())
			{
				var actions = ValidationActions[key];
				
				if (String.IsNullOrEmpty(key))
					actions.ForEach(action => action.Invoke(this));
				else
				{
					var value = GetType().GetProperty(key).GetValue(this, null);
					actions.ForEach(action => action.Invoke(value));
				}
			}
			return ValidationErrors.Count == 0;
		}

		/// <summary>
		/// A node already in visitedGraph ends the branch, so cycles terminate; validated is only
		/// ever cleared here.
		/// </summary>
		internal override void TryValidateObjectGraph(ref Boolean validated, ref List<Object> visitedGraph)
		{
			if (visitedGraph.Any(n => n == this))
				return;
	
			if (TryValidate() == false)
				validated = false;
			visitedGraph.Add(this);
	
			TryValidateOnNavigationProperties(ref validated, ref visitedGraph);
		}

		/// <summary>
		/// Clears all errors when ValidateEntityOnPropertyChanged is set, and otherwise only this
		/// property's errors, matching what PropertySetterExit revalidates.
		/// </summary>
		private void PropertySetterEntry(string propertyName)
		{
			if (IsDeserializing == true || SuspendValidation == true)
				return;

			if (PhysicalConfiguration.ValidateEntityOnPropertyChanged == true)
				ClearErrors();
			else
				ClearErrors(propertyName);
		}
		private void PropertySetterExit(string propertyName, object propertyValue)
		{
			if (IsDeserializing == true || SuspendValidation == true)
				return;

			if (PhysicalConfiguration.ValidateEntityOnPropertyChanged == true)
				Validate(String.Empty, this);
			else
				Validate(propertyName, propertyValue);
		}
		Dictionary<string, List<Action<Object>>> ValidationActions
		{ 
			get
			{
				if (_validationActions == null)
					_validationActions = new Dictionary<string, List<Action<Object>>>();
				return _validationActions;
			}
		}
		/// <summary>
		/// Appends to the list for propertyName and creates it on first use, so checks run in the
		/// order they were added.
		/// </summary>
		private void AddPropertyValidationAction(String propertyName, Action<Object> validationAction)
		{
			List<Action<Object>> actions;

			if (ValidationActions.ContainsKey(propertyName) == false)
			{
				actions = new List<Action<Object>>();
				ValidationActions.Add(propertyName, actions);
			}
			else
				actions = ValidationActions[propertyName];

			actions.Add(validationAction);
		}
		#endregion
	/// <summary>
    /// Initializes a new instance of the TcpIpConfiguration class.
    /// </summary>
    public TcpIpConfiguration() { }
	/// <summary>
	/// Initializes a new instance of the TcpIpConfiguration class.
	/// </summary>
	/// <param name="port">The port to connect.</param>
	public TcpIpConfiguration(int port)
		: this(System.Net.IPAddress.Loopback.ToString(), port)
	{ }
	/// <summary>
	/// Initializes a new instance of the TcpIpConfiguration class.
	/// </summary>
	/// <param name="ip">The ip-address where the serve is running.</param>
	/// <param name="port">The port to connect.</param>
	public TcpIpConfiguration(string ip, int port)
	{
		// Assigning through the setters means construction is tracked and validated like any later
		// edit.
		this.IP = ip;
		this.Port = port;
	}
		/// <summary>
		/// Base settings are copied first; IP and Port are copied only when entity is a
		/// TcpIpConfiguration, through the setters, so the copy is tracked and validated.
		/// </summary>
		public override void Accept(object entity)
		{
			base.Accept(entity);
			if (entity is TcpIpConfiguration)
			{
				IP = (entity as TcpIpConfiguration).IP;
				Port = (entity as TcpIpConfiguration).Port;
			}
		}
		/// <summary>
		/// IPAddress.TryParse accepts IPv4 or IPv6 text; a null or empty IP gives false.
		/// </summary>
		public bool IsValidIPAddress()
		{
			System.Net.IPAddress testAddress;
			return System.Net.IPAddress.TryParse(IP, out testAddress);
		}
		/// <summary>
		/// Returns the configuration as .NET IPEndPoint object.
		/// </summary>
		public virtual System.Net.IPEndPoint GetIPEndPoint()
		{			
			// Checked first so a bad address gives InvalidOperationException with the offending
			// text, instead of an exception from Parse.
			if (!IsValidIPAddress())
				throw new System.InvalidOperationException(String.Format("Invalid ip address: {0}", IP));
			// A Port outside 0 to 65535 makes the IPEndPoint constructor throw
			// ArgumentOutOfRangeException.
			return new System.Net.IPEndPoint(System.Net.IPAddress.Parse(IP), Port);	
		}
		#region IClientChangeTracking Members
		void IClientChangeTracking.AcceptChanges()
		{
			this.AcceptChanges();
		}

		void IClientChangeTracking.RejectChanges()
		{
			this.RejectChanges();
		}
		#endregion

		#region Graph Support
		public override void AcceptObjectGraphChanges()
		{
			this.AcceptChanges();
			base.AcceptObjectGraphChanges();
		}

		public override void RejectObjectGraphChanges()
		{
			this.RejectChanges();
			base.RejectObjectGraphChanges();
		}

		/// <summary>
		/// Returns at once for a counted node; otherwise it adds the base size plus this level's
		/// size and lists the node only once.
		/// </summary>
		internal override void EstimateObjectGraphSize(ref Int64 size, ref List<Object> visitedGraph)
		{
			if (visitedGraph.Any(n => n == this))
				return;
	
			base.EstimateObjectGraphSize(ref size, ref visitedGraph);
			size += this.EstimateSize;
		
			if (visitedGraph.All(i => i != this))
				visitedGraph.Add(this);
		}

		internal override void EstimateObjectGraphChangeSize(ref Int64 size, Dictionary<INodeLevel, Int32> nodeLevelDictionary)
		{
			base.EstimateObjectGraphChangeSize(ref size, nodeLevelDictionary);
			size += this.EstimateSize;
		}

		/// <summary>
		/// Counts two bytes per IP character plus four for Port. For example, a 9-character IP
		/// gives 9 × 2 + 4 = 22 bytes, and a null IP counts only the 4.
		/// </summary>
		internal override Int64 EstimateSize
		{
			get
			{
				Int64 size = 0L;

				// Primitive properties
				if (IP != null)
					size += IP.Length * sizeof(Char);
				size += sizeof(Int32);

				return size;
			}
		}
		#endregion
	
	#region IChangeTracking Members
		void System.ComponentModel.IChangeTracking.AcceptChanges()
		{
			((global::Cynerix.iM2.Level2.Entities.IClientChangeTracking)(this)).AcceptChanges();
		}

		Boolean System.ComponentModel.IChangeTracking.IsChanged
		{
			get { return this.HasChanges;
			}
		}
	#endregion

	#region IRevertibleChangeTracking Members
		void System.ComponentModel.IRevertibleChangeTracking.RejectChanges()
		{
			((global::Cynerix.iM2.Level2.Entities.IClientChangeTracking)(this)).RejectChanges();
		}
	#endregion

	#region IDataErrorInfo Members
		String System.ComponentModel.IDataErrorInfo.Error
		{
			get
			{
				if (ValidationErrors.ContainsKey(String.Empty) == true)
					return ValidationErrors[String.Empty].ErrorMessage;
				return null;
			}
		}

		/// <summary>
		/// A null name reads the entity-wide entry stored under the empty key, the same text that
		/// Error returns.
		/// </summary>
		String System.ComponentModel.IDataErrorInfo.this[String propertyName]
		{
			get
			{
				if (propertyName == null)
					propertyName = String.Empty;

				if (ValidationErrors.ContainsKey(propertyName) == true)
					return ValidationErrors[propertyName].ErrorMessage;
				return null;
			}
		}
		#endregion
	#region IEditableObject Members
		/// <summary>
		/// Holds the IP and Port values saved by BeginEdit; an empty cache means no edit is open.
		/// </summary>
		private global::System.Collections.Generic.Dictionary<string, object> _cache = null;

		/// <summary>
		/// Saves both IP and Port; a second BeginEdit overwrites the saved values.
		/// </summary>
		public override void BeginEdit()
		{
			base.BeginEdit();
			if (_cache == null)
				_cache = new global::System.Collections.Generic.Dictionary<string, object>();
			_cache["IP"] = this.IP;
			_cache["Port"] = this.Port;
		}

		public override void CancelEdit()
		{
			base.CancelEdit();
			if (_cache == null)
				_cache = new global::System.Collections.Generic.Dictionary<string, object>();
			// No saved values means no open edit, so nothing is restored.
			if (_cache.Count == 0)
				return;
		
			// Tracking is stopped so the restore is not recorded as a change; the flag read before
			// StopTracking is put back at the end.
			var changeTrackingEnabled = this.ChangeTracker.ChangeTrackingEnabled;
			this.StopTracking();
			// Each property is restored on its own: a differing value goes through its setter, and
			// an equal one only raises PropertyChanged. For example, if Port was 502 at BeginEdit
			// and is now 503, CancelEdit sets it back to 502, while an untouched IP only raises
			// the event.
			if (IP != (String)_cache["IP"])			
				IP = (String)_cache["IP"];
			else
				OnPropertyChanged("IP");
			if (Port != (Int32)_cache["Port"])			
				Port = (Int32)_cache["Port"];
			else
				OnPropertyChanged("Port");
		
			this.ChangeTracker.ChangeTrackingEnabled = changeTrackingEnabled;
			_cache.Clear();
		}

		/// <summary>
		/// Commits the edit by dropping the saved values, so a later CancelEdit returns early.
		/// </summary>
		public override void EndEdit()
		{
			base.EndEdit();		
			if (_cache == null)
				_cache = new global::System.Collections.Generic.Dictionary<string, object>();
			_cache.Clear();
		}

		#endregion
}
}
