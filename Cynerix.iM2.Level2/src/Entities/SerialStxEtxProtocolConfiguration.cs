/*
 * Configures a serial link for the StxEtx protocol: CreatePhysical builds a SerialStxEtx physical
 * layer over the port from GetSerialPort, and GetProtocolId reports ProtocolId.StxEtx. The class
 * adds no properties of its own, so its validation, change-tracking, graph and edit members call
 * the base first and then run the steps for this level. Validation actions sit in a dictionary
 * that is created on first use and keyed by property name, where an empty key means a check on the
 * whole entity. Validate and TryValidate run these actions after the base checks, and errors go
 * into the shared ValidationErrors that the IDataErrorInfo members read.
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
	public  sealed class SerialStxEtxProtocolConfiguration: SerialConfiguration, global::Cynerix.iM2.Dal.IObjectWithChangeTracker, global::System.ComponentModel.INotifyPropertyChanged, global::Cynerix.iM2.Level2.Entities.IClientChangeTracking, global::System.ComponentModel.IChangeTracking, global::System.ComponentModel.IRevertibleChangeTracking, global::System.ComponentModel.IDataErrorInfo, INodeLevel, global::System.ComponentModel.IEditableObject
	{
		#region Primitive Properties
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
		/// Created on first read by ValidationActions; maps a property name to its checks, with the
		/// empty name reserved for checks on the whole entity.
		/// </summary>
		private System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<Action<object>>> _validationActions = null;
		#endregion

		#region Validation
		/// <summary>
		/// An empty propertyName runs every registered action: entity-wide ones receive this
		/// entity, and the others receive the current value of the named property, read by
		/// reflection, so each such key must name a public property of the runtime type. A
		/// non-empty name runs only that property's actions with the value passed in, and does
		/// nothing if none are registered.
		/// </summary>
		public override void Validate(string propertyName, object value)
		{ 
			base.Validate(propertyName, value);
			var n = ValidationActions.Count; // trigger initialization
			if (String.IsNullOrEmpty(propertyName))
			{
				// The keys are copied to a list first, so the dictionary can gain entries while
				// actions run without breaking the loop.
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
		/// The base result is discarded; success means only that the shared ValidationErrors is
		/// empty after both the base checks and the local actions have run.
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
		/// Returning early for a node already in visitedGraph makes cyclic references end the walk;
		/// validated is only ever set to false here, never back to true.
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
		/// Does nothing while deserializing or while validation is suspended. When the static
		/// ValidateEntityOnPropertyChanged flag is set, all errors are cleared because
		/// PropertySetterExit will revalidate the whole entity; otherwise only the changed
		/// property's errors are removed.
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
		/// <summary>
		/// Counterpart of PropertySetterEntry: it validates the whole entity (empty name, this as
		/// value) or only the changed property, so clearing and revalidation always cover the same
		/// scope.
		/// </summary>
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
		/// Appends to the list for propertyName and creates that list on first use, so several
		/// checks can share one property and run in the order they were added.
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
	/// Builds a new SerialStxEtx on each call, over the port returned by GetSerialPort.
	/// </summary>
	public  override Cynerix.iM2.Level2.PhysicalLayer.PhysicalBase CreatePhysical() 
		{ 
			return new Cynerix.iM2.Level2.PhysicalLayer.SerialStxEtx(this.GetSerialPort()); 
		} 
	public  override Cynerix.iM2.Level2.PhysicalLayer.Protocols.ProtocolId GetProtocolId() 
		{ 
			return Cynerix.iM2.Level2.PhysicalLayer.Protocols.ProtocolId.StxEtx; 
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
		/// Accepts this entity's own changes first, then passes on to the base walk over the graph.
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
		/// Returns at once for a node already counted, so shared or cyclic references add their
		/// size only once.
		/// </summary>
		internal override void EstimateObjectGraphSize(ref Int64 size, ref List<Object> visitedGraph)
		{
			if (visitedGraph.Any(n => n == this))
				return;
	
			base.EstimateObjectGraphSize(ref size, ref visitedGraph);
			size += this.EstimateSize;
		
			// Adds this entity only if it is not already listed, so the list holds each node once
			// whether or not the base call added it.
			if (visitedGraph.All(i => i != this))
				visitedGraph.Add(this);
		}

		internal override void EstimateObjectGraphChangeSize(ref Int64 size, Dictionary<INodeLevel, Int32> nodeLevelDictionary)
		{
			base.EstimateObjectGraphChangeSize(ref size, nodeLevelDictionary);
			size += this.EstimateSize;
		}

		/// <summary>
		/// This level has no properties, so it adds zero bytes and the whole size comes from the
		/// base classes.
		/// </summary>
		internal override Int64 EstimateSize
		{
			get
			{
				Int64 size = 0L;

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
		/// <summary>
		/// Entity-wide errors are stored under the empty key; returns null when there is none.
		/// </summary>
		String System.ComponentModel.IDataErrorInfo.Error
		{
			get
			{
				if (ValidationErrors.ContainsKey(String.Empty) == true)
					return ValidationErrors[String.Empty].ErrorMessage;
				return null;
			}
		}

		String System.ComponentModel.IDataErrorInfo.this[String propertyName]
		{
			get
			{
				// A null name maps to the empty key, so it returns the same text as Error.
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
		/// Holds the values saved by BeginEdit; this class saves none of its own.
		/// </summary>
		private global::System.Collections.Generic.Dictionary<string, object> _cache = null;

		public override void BeginEdit()
		{
			base.BeginEdit();
			if (_cache == null)
				_cache = new global::System.Collections.Generic.Dictionary<string, object>();
		}

		public override void CancelEdit()
		{
			base.CancelEdit();
			if (_cache == null)
				_cache = new global::System.Collections.Generic.Dictionary<string, object>();
			// An empty cache means nothing was saved since the last BeginEdit, so there is nothing
			// to restore.
			if (_cache.Count == 0)
				return;
		
			var changeTrackingEnabled = this.ChangeTracker.ChangeTrackingEnabled;
			this.StopTracking();
		
			this.ChangeTracker.ChangeTrackingEnabled = changeTrackingEnabled;
			_cache.Clear();
		}

		/// <summary>
		/// Keeps the edited values and drops the saved copies, so a later CancelEdit has nothing to
		/// roll back to.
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
