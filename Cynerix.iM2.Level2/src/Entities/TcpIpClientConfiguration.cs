/*
 * Configures a TCP/IP client connection on top of the IP and Port held in TcpIpConfiguration. The
 * serialized CloseSocket flag decides what CreatePhysical builds: true gives a TcpIpClient, and
 * false gives a TcpIpDuplexClient that receives this object's ReconnectDelay. ReconnectDelay is
 * not serialized; the constructors and the deserialization hook reset it to 100 ms. The
 * CloseSocket setter records the old value with the change tracker, clears and reruns validation
 * through PropertySetterEntry and PropertySetterExit, then raises PropertyChanged, and BeginEdit,
 * CancelEdit and EndEdit save and restore its value.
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
	public  sealed class TcpIpClientConfiguration: TcpIpConfiguration, global::Cynerix.iM2.Dal.IObjectWithChangeTracker, global::System.ComponentModel.INotifyPropertyChanged, global::Cynerix.iM2.Level2.Entities.IClientChangeTracking, global::System.ComponentModel.IChangeTracking, global::System.ComponentModel.IRevertibleChangeTracking, global::System.ComponentModel.IDataErrorInfo, INodeLevel, global::System.ComponentModel.IEditableObject
	{
		#region Primitive Properties
	/// <summary>
	/// Does nothing when the value is unchanged. Otherwise the old value is recorded before it is
	/// overwritten, so a later rejection can restore it, and validation runs before PropertyChanged
	/// is raised, so listeners see current errors.
	/// </summary>
	[DataMember()]
		public Boolean CloseSocket
		{
			get
			{
				return _closeSocket;
			}
			set
			{
				if (_closeSocket != value)
				{
					ChangeTracker.RecordOriginalValue("CloseSocket", _closeSocket);
					PropertySetterEntry("CloseSocket"); 
					_closeSocket = value;
					
					PropertySetterExit("CloseSocket", value);
					OnPropertyChanged("CloseSocket");
				}
			}
		}
		/// <summary>
		/// Defaults to false until a constructor sets it to true.
		/// </summary>
		private Boolean _closeSocket;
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
		private System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<Action<object>>> _validationActions = null;
		#endregion

		#region Validation
		/// <summary>
		/// An empty propertyName runs every action: entity-wide ones get this entity, and the
		/// others get their property's value through reflection. A non-empty name runs only that
		/// property's actions with the value passed in.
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
		/// local checks; the base's own return value is not used.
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
		/// Marks this node visited after checking it, then walks its navigation properties; a node
		/// already in visitedGraph ends that branch, which keeps cycles finite.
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
		/// Clears all errors or only this property's errors, matching the scope that
		/// PropertySetterExit will revalidate; skipped during deserialization or while validation
		/// is suspended.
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
		/// <summary>
		/// Created on first access, so callers never see a null dictionary.
		/// </summary>
		Dictionary<string, List<Action<Object>>> ValidationActions
		{ 
			get
			{
				if (_validationActions == null)
					_validationActions = new Dictionary<string, List<Action<Object>>>();
				return _validationActions;
			}
		}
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
	/// Not part of the data contract, so a deserialized copy always gets the 100 ms default instead
	/// of the sender's value.
	/// </summary>
	[IgnoreDataMember]
	public TimeSpan ReconnectDelay { get; set; }
	/// <summary>
	/// DataContract deserialization does not run constructors, so this hook gives ReconnectDelay
	/// its 100 ms default before the members are read.
	/// </summary>
	[OnDeserializing]
	private void SetDefaultReconnectDelay(StreamingContext context)
	{
		ReconnectDelay = TimeSpan.FromMilliseconds(100);
	}
	/// <summary>
	/// Initializes a new instance of the TcpIpClientConfiguration class.
	/// </summary>
	public TcpIpClientConfiguration()
	{
		// _closeSocket starts false, so this assignment goes through the full setter: the change
		// tracker records it and it is validated unless validation is suspended.
		CloseSocket = true;
		ReconnectDelay = TimeSpan.FromMilliseconds(100);
	}
	/// <summary>
	/// Initializes a new instance of the TcpIpClientConfiguration class.
	/// </summary>
	/// <param name="port">The port to connect.</param>
	public TcpIpClientConfiguration(int port)
		: base(port)
	{
		CloseSocket = true;
		ReconnectDelay = TimeSpan.FromMilliseconds(100);
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="TcpIpClientConfiguration"/> class.
	/// </summary>
	/// <param name="ipAddress">Ip-address to connect to.</param>
	/// <param name="port">Port to connect to.</param>
	public TcpIpClientConfiguration(string ipAddress, int port)
		: base(ipAddress, port)
	{
		CloseSocket = true;
		ReconnectDelay = TimeSpan.FromMilliseconds(100);
	}
	/// <summary>
	/// Builds a new physical layer on each call. With CloseSocket true it makes a plain
	/// TcpIpClient; otherwise it makes a TcpIpDuplexClient with a 10 s timespan and fixed numeric
	/// arguments, then copies ReconnectDelay onto it. Both branches call GetIPEndPoint, which
	/// throws InvalidOperationException when IP does not parse.
	/// </summary>
	public override Cynerix.iM2.Level2.PhysicalLayer.PhysicalBase CreatePhysical()
		{
			Cynerix.iM2.Level2.PhysicalLayer.PhysicalBase physical = null;
			if (CloseSocket)
				physical = new Cynerix.iM2.Level2.PhysicalLayer.TcpIpClient(GetIPEndPoint());
			else
			{
				physical = new Cynerix.iM2.Level2.PhysicalLayer.TcpIpDuplexClient(GetIPEndPoint(), TimeSpan.FromSeconds(10), 262140, -1);
				(physical as Cynerix.iM2.Level2.PhysicalLayer.TcpIpDuplexClient).ReconnectDelay = this.ReconnectDelay;	
			}
			return physical;
		}
		/// <summary>
		/// After the base copies the shared settings, CloseSocket is copied only from another
		/// TcpIpClientConfiguration, through its setter; ReconnectDelay is not copied.
		/// </summary>
		public override void Accept(object entity)
		{
			base.Accept(entity);
			if (entity is TcpIpClientConfiguration)
			{
				CloseSocket = (entity as TcpIpClientConfiguration).CloseSocket;
			}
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
		/// <summary>
		/// Accepts this entity's changes first, then the base continues through the graph.
		/// </summary>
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
		/// Returns at once for a node already counted; otherwise it adds the base size plus this
		/// level's size and lists the node only once, even if the base call already listed it.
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
		/// CloseSocket is this level's only property, so it adds sizeof(Boolean), which is 1 byte.
		/// </summary>
		internal override Int64 EstimateSize
		{
			get
			{
				Int64 size = 0L;

				// Primitive properties
				size += sizeof(Boolean);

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
		/// A null name reads the entity-wide entry stored under the empty key.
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
		/// Holds the CloseSocket value saved by BeginEdit; an empty cache means no edit is open.
		/// </summary>
		private global::System.Collections.Generic.Dictionary<string, object> _cache = null;

		/// <summary>
		/// Each call overwrites the saved value, so the latest BeginEdit sets the value that
		/// CancelEdit restores.
		/// </summary>
		public override void BeginEdit()
		{
			base.BeginEdit();
			if (_cache == null)
				_cache = new global::System.Collections.Generic.Dictionary<string, object>();
			_cache["CloseSocket"] = this.CloseSocket;
		}

		public override void CancelEdit()
		{
			base.CancelEdit();
			if (_cache == null)
				_cache = new global::System.Collections.Generic.Dictionary<string, object>();
			// No saved value means no open edit, so nothing is restored.
			if (_cache.Count == 0)
				return;
		
			// Tracking is stopped while the old value is written back, so the restore is not
			// recorded as a change; the enabled flag read before StopTracking is put back
			// afterwards.
			var changeTrackingEnabled = this.ChangeTracker.ChangeTrackingEnabled;
			this.StopTracking();
			// A changed value goes back through the setter, and an unchanged one still raises
			// PropertyChanged so bound views refresh. For example, if true was saved and the value
			// is now false, the setter sets it back to true.
			if (CloseSocket != (Boolean)_cache["CloseSocket"])			
				CloseSocket = (Boolean)_cache["CloseSocket"];
			else
				OnPropertyChanged("CloseSocket");
		
			this.ChangeTracker.ChangeTrackingEnabled = changeTrackingEnabled;
			_cache.Clear();
		}

		/// <summary>
		/// Commits the edit by dropping the saved value, so a later CancelEdit returns early.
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
