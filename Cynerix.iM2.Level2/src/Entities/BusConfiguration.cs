using System.ComponentModel; 
using System.Runtime.Serialization; 
using System.ComponentModel.DataAnnotations; 
using Cynerix.iM2.Dal; 


namespace Cynerix.iM2.Level2.Entities 
{ 
	using System; 
	using System.Collections.Generic; 
	using System.Linq; 
	using System.ServiceModel; 
	
	/// <summary>
	/// Level2 interface object class for BusProtocol Protocol
	/// </summary>
	[KnownType(typeof(AdsBusConfiguration))]
	[KnownType(typeof(AdsProfibusConfiguration))]
	[KnownType(typeof(AdsProfinetConfiguration))]
	[KnownType(typeof(AdsEtherNetIpConfiguration))]
	[KnownType(typeof(AdsModbusTcpConfiguration))]
	
	[DataContract(IsReference = true)]
	public abstract class BusConfiguration : PhysicalConfiguration, IObjectWithChangeTracker, INotifyPropertyChanged, IClientChangeTracking, IChangeTracking, IRevertibleChangeTracking, IDataErrorInfo, INodeLevel, IEditableObject 
	{ 
	  	#region Private (Navigation) Properties 
	
		#endregion Private (Navigation) Properties 
	
		#region Private Fields 
	
		/// <summary>
		/// Serialized through the DataMember properties below, not directly; the setters are what
		/// record the original value and run validation.
		/// </summary>
		private int _bufferCapacity;
		private bool _swapLoByteHighByte;
		private Dictionary<string, List<Action<object>>> _validationActions; 
		#endregion 
		#region Navigation Properties Setter Equality Check
		#endregion
		#region Navigation Properties
		#endregion
		#region Methods
	
		#region Object Graph Services
		protected override void ClearNavigationProperties() 
		{ 
			base.ClearNavigationProperties();
		
		}
	
	
	#endregion Object Graph Services
		#region Validation 
		/// <summary>
		/// Try to validate this entity and update the Validation messages. This method gets called on validating the 
		/// object externally over the Services. This will also allow custom validation to participate while validation the object.
		/// </summary>
		/// <param name="propertyName">Name of the property to be validated</param>
		/// <param name="value">Actual value of the property</param>
		public override void Validate(string propertyName, object value)
		{
			// Base rules run first, then the actions registered here, so both levels write into
			// the same ValidationErrors.
			base.Validate(propertyName, value);
			
			int vcount = this.ValidationActions.Count; 
			// A null or empty name validates the whole entity against current property values; the
			// value argument is ignored.
			if (string.IsNullOrEmpty(propertyName)) 
			{ 
			    // Perform validation on all properties on the entity type
				foreach (string name in this.ValidationActions.Keys.ToList())
				{
				    List<Action<object>> validations = this.ValidationActions[name];
					if (string.IsNullOrEmpty(name))
					{
						validations.ForEach(action=>action.Invoke(this));
					}
					else
					{
						// GetType is the runtime type, so keys may name properties declared on
						// derived classes; an unknown name makes GetValue throw.
						object memberValue = this.GetType().GetProperty(name).GetValue(this, null);
						validations.ForEach(action=>action.Invoke(memberValue));
					}
				}
			} 
			else if (this.ValidationActions.ContainsKey(propertyName)) 
			{ 
			    // Validate the property based on the actual value supplied as input
				this.ValidationActions[propertyName].ForEach(action=>action.Invoke(value));
			}
		} 
		
		/// <summary>
		/// Try to validate this entity and update the Validation messages
		/// </summary>
		/// <returns>True if all the validation targets defined on this entity successfully validated</returns>
		public override bool TryValidate() 
		{ 
			// The combined ValidationErrors count below decides the result, not the base return
			// value.
			base.TryValidate();
			int vcount = this.ValidationActions.Count; 
			foreach (string name in this.ValidationActions.Keys.ToList()) 
			{ 
			    List<Action<object>> validations = this.ValidationActions[name]; 
				if (string.IsNullOrEmpty(name)) 
				{ 
					validations.ForEach(action=>action.Invoke(this));
				} 
				else 
				{ 
					object value = this.GetType().GetProperty(name).GetValue(this, null); 
					validations.ForEach(action=>action.Invoke(value));
				} 
			} 
			return this.ValidationErrors.Count == 0;
		} 
		
		/// <summary>
		/// This function try to validate all the validation targets present in the current object and
		/// all the validation targets reachable from the navigation properties. This will basically
		/// traverse the entire object graph and mark the validation status for all objects and properties.
		/// </summary>
		/// <param name="validated">The validation status of all the objects and properties in the object graph.</param>
		/// <param name="visitedGraph">The list of the objects that were already visited (validated) while traversing the object graph.</param>
		internal override void TryValidateObjectGraph(ref bool validated,ref List<object> visitedGraph)
		{
			// Reference comparison; each object is validated once per traversal.
			if(visitedGraph.Any( n => n == this))
				return;
			if(!this.TryValidate()) 
			{
				validated = false;
			}	
			
		    // Mark the current entity as visited
			visitedGraph.Add(this);
			
			this.TryValidateOnNavigationProperties(ref validated,ref visitedGraph);
		}
		#endregion Validation 
		#region Private Methods 
		private void PropertySetterEntry(string propertyName) 
		{ 
			if (this.IsDeserializing || this.SuspendValidation) 
			{ 
				return; 
			} 
	
			// Whole-entity mode clears every error because the exit step re-validates everything.
			if (BusConfiguration.ValidateEntityOnPropertyChanged) 
			{ 
			    this.ClearErrors();
			} 
			else 
			{ 
				this.ClearErrors(propertyName); 
			} 
		} 
	
		private void PropertySetterExit(string propertyName, object propertyValue) 
		{ 
			// Skipped while deserializing or suspended, so loading stored values raises no
			// validation.
			if (this.IsDeserializing || this.SuspendValidation) 
			{ 
				return; 
			} 
	
			if (BusConfiguration.ValidateEntityOnPropertyChanged) 
			{ 
			    this.Validate(string.Empty, this);
			} 
			else 
			{ 
			    this.Validate(propertyName, propertyValue);
			} 
		} 
		
		#endregion Private Methods 
	
		#region Validation Actions
		
		/// <summary>
		/// Lazy because the DataContract serializer does not run constructors.
		/// </summary>
		private Dictionary<string, List<Action<object>>> ValidationActions 
		{ 
			get 
			{ 
				if (this._validationActions == null) 
				{ 
					this._validationActions = new Dictionary<string, List<Action<object>>>(); 
				} 
				return this._validationActions; 
			} 
		} 
		
		/// <summary>
		/// Attach a validation logic to a particular property of this entity type
		/// </summary>
		private void AddPropertyValidationAction(string propertyName, Action<object> validationAction)
		{
			List<Action<object>> validations; 
			// Duplicates are kept and run in insertion order; an empty name registers an
			// entity-level action.
			if (!this.ValidationActions.ContainsKey(propertyName)) 
			{ 
				validations = new List<Action<object>>(); 
				this.ValidationActions.Add(propertyName, validations); 
			} 
			else 
			{ 
			     validations = this.ValidationActions[propertyName]; 
			} 
			validations.Add(validationAction);
		}
		#endregion
		#region Primitive Properties
		/// <summary>
		/// [DataMember]
		/// </summary>
		[DataMember]
		public int BufferCapacity
		{
			get
			{
				return this._bufferCapacity;
			}
			set
			{
				// Assigning an equal value records nothing, validates nothing and raises no
				// PropertyChanged.
				if (this._bufferCapacity != value)
				{
					// The old value is recorded before the field is overwritten; recording it
					// later would store the new value as the original.
					this.ChangeTracker.RecordOriginalValue("BufferCapacity", this._bufferCapacity);
					// Order is clear errors, assign, validate, notify, so listeners see errors
					// that already match the new value.
					this.PropertySetterEntry("BufferCapacity");
					this._bufferCapacity = value;
					this.PropertySetterExit("BufferCapacity", value);
					this.OnPropertyChanged("BufferCapacity");
				}
			}
		}
		
		/// <summary>
		/// [DataMember]
		/// </summary>
		[DataMember]
		public bool SwapLoByteHighByte
		{
			get
			{
				return this._swapLoByteHighByte;
			}
			set
			{
				// Same sequence as BufferCapacity: equal values are a no-op, and the original is
				// recorded before assignment.
				if (this._swapLoByteHighByte != value)
				{
					this.ChangeTracker.RecordOriginalValue("SwapLoByteHighByte", this._swapLoByteHighByte);
					this.PropertySetterEntry("SwapLoByteHighByte");
					this._swapLoByteHighByte = value;
					this.PropertySetterExit("SwapLoByteHighByte", value);
					this.OnPropertyChanged("SwapLoByteHighByte");
				}
			}
		}
		#endregion
		#region SetPartialProperties
		
		public override void Accept(object entity)
		{
		// Anything that is not a BusConfiguration is ignored without an error.
		if(entity is BusConfiguration) 
		{
			// Copying goes through the setters, so each copied value is change-tracked, validated
			// and announced like a user edit.
			this.BufferCapacity = ((BusConfiguration)entity).BufferCapacity;
			this.SwapLoByteHighByte = ((BusConfiguration)entity).SwapLoByteHighByte;
		}
		}	
		#endregion SetPartialProperties
		#region IClientChangeTracking
		void IClientChangeTracking.AcceptChanges() 
		{ 
			((IObjectWithChangeTracker)this).AcceptChanges();
		} 
		
		void IClientChangeTracking.RejectChanges() 
		{ 
			((IObjectWithChangeTracker)this).RejectChanges();
		} 
		#endregion IClientChangeTracking
		#region IObjectWithChangeTracker
	
		/// <summary>
		/// Start tracking all the changes made on object graph including the calling object. This function is intended 
		/// to be called on client side preferably, to track all the changes on the object graph. This can also be called 
		/// from the server, but please note that this becomes a heavy operation to perform. After this 
		/// function is called, all the changes can be tracked on the object graph and eventually the changes can be 
		/// rejected by calling RejectObjectGraphChanges method.
		/// </summary>
		/// <remarks>
		/// This function captures the relevant and necessary information to track all the changes in the entire object
		/// graph. These are eventually used for setting the final states of the objects in RejectObjectGraphChanges method.
		/// This function, specifically, sets the change tracker to track all the reachable entities present on the object 
		/// graph (if not done already) which would preferably be called on client side to track an object graph. If further 
		/// tracking needs to be done like change state and modified properties then each reachable entity additionally be
		/// marked to track further changes on individual entities so that the rejection of the changes is 
		/// meaningful.
		/// </remarks>
		public override void AcceptObjectGraphChanges()
		{
			((IObjectWithChangeTracker)this).AcceptChanges();
			// This entity is accepted before the base class processes the rest of the graph.
			base.AcceptObjectGraphChanges();
		}
	
		/// <summary>
		/// Revert all the changes that are tracked on the object graph. The method is intended to be called 
		/// on client side for rejecting all the changes made on client edited object graph. However, for the
		/// complete functionality, this method should get called from server as well if it is sent over the
		/// service boundaries.
		/// </summary>
		/// <remarks>
		/// This function is meant to reject all the changes made on the object graph. Plesae note that the application
		/// needs to take care of differenciating the changes made on the client side and the changes made and sent over 
		/// by the server based on the requirements.
		/// The function should ideally have the impelentation to maintain the consistency for following cases:
		/// Case 1) If all the changes in an object graph has been tracked prior. This is the standard client side scenario, where
		/// the client (Silverlight or any other) makes a call to retrieve an object graph from server, edits are performed on the
		/// object graph and then asks object graph to cancel all the changes using this function.
		/// Case 2) If "SOME" changes in an object graph has been tracked prior. As the behavior for change tracking in an
		/// object graph is not fully up to expectations in the current release, therefore "SOME" changes would stand for
		/// those reachable entities which has ChangeTrackingEnabled property set to true. This would always be the case if
		/// the changes are established from server by retrieving (pulling) the object graph and track the changes and revert
		/// them back as the requests are getting completed.
		/// Case 3) No changes in the object graph has been tracked prior. In this case, nothing can be done to rollback any 
		/// tracked changes from the client if changes has been made and "RejectObjectGraphChanges" method is called.
		/// function.
		/// </remarks>
		public override void RejectObjectGraphChanges()
		{
			((IObjectWithChangeTracker)this).RejectChanges();
			// This entity is rejected before the base class processes the rest of the graph.
			base.RejectObjectGraphChanges();
		}
		
		/// <summary>
		/// This function estimates the size of the current entity and recursively over the entire object graph including
		/// reachable entity and entity collections. This function needs to traverse the entire object graph as the size of
		/// the entire object graph is not fixed and keeps changing dynamically as the client-server interaction happens.
		/// The object size is reported in bytes.
		/// </summary>
		/// <param name="size">Return the total size of the entire object graph</param>
		/// <param name="visitedGraph">Maintains the list of already visited entities in the object graph. At any
		/// point of time, the calculation should not become redundant by having the entity size calculated which
		/// was already visited during object graph traversal</param>
		internal override void EstimateObjectGraphSize(ref long size,ref List<object> visitedGraph)
		{
			// Reference check so an entity reached along several paths is counted once.
			if(visitedGraph.Any( n => n == this))
				return;
			
			base.EstimateObjectGraphSize(ref size,ref visitedGraph);
			// Derived classes add 0 on top of this, so an AdsProfibusConfiguration counts 5 bytes
			// here plus any PhysicalConfiguration share.
			size = size + this.EstimateSize;
			// The base call may already have added this entity, so it is added only if absent.
			if(visitedGraph.All(i => i != this))
			{
				visitedGraph.Add(this);
			}
		}
		
		/// <summary>
		/// This function estimates the size of the current entity and recursively over the entire object graph which
		/// has undergone any possible tracked changes made on any of the object on the object graph. 
		/// The object size is reported in bytes.
		/// </summary>
		/// <param name="size">Return the total size of the entire object graph with the tracked changes</param>
		/// <param name="nodeLevelDictionary">The dictionary maintains the list of all entities (entity type along with identity field values) 
		/// vs the hierarchical level at which they are reachable from the object graph. The level indicates the distance of the entity from
		/// the most parent node. This becomes very useful for ensure that following the navigation chain of an entity in 
		/// the object graph, is always finite.</param>
		internal override void EstimateObjectGraphChangeSize(ref long size,Dictionary<INodeLevel,int> nodeLevelDictionary)
		{
			// No visited check here; termination relies on the node levels handled in the base
			// implementation.
			base.EstimateObjectGraphChangeSize(ref size,nodeLevelDictionary);
			size = size + this.EstimateSize;
		}

		/// <summary>
		/// [DataMember]
		/// 5 = 4 + 1
		/// </summary>
		internal override long EstimateSize
		{
			get
			{
				// 4 bytes for the int BufferCapacity plus 1 byte for the bool SwapLoByteHighByte.
				return 4 + 1;
			}
		}
		#endregion IObjectWithChangeTracker
		#region IChangeTracking
		/// <summary>
		/// Method of IChangeTracking interface which is explicitly implemented
		/// </summary> 
		void IChangeTracking.AcceptChanges() 
		{ 
			((IObjectWithChangeTracker)this).AcceptChanges(); 
		} 
		
		// IsChanged specified for WCF support
		bool IChangeTracking.IsChanged 
		{ 
			// Reports the tracker's HasChanges, so it matches what AcceptChanges and RejectChanges
			// act on.
			get { return this.HasChanges; } 
		} 
		#endregion IChangeTracking
		#region IRevertibleChangeTracking
		/// <summary>
		/// Method of IRevertibleChangeTracking interface which is explicitly implemented
		/// </summary> 
		void IRevertibleChangeTracking.RejectChanges() 
		{ 
			((IObjectWithChangeTracker)this).RejectChanges(); 
		} 
		#endregion IChangeTracking
		#region IDataErrorInfo
		/// <summary>
		/// Provides the entity-level error information
		/// </summary>
		/// <returns>The error message for the entity-level validation.</returns>
		string IDataErrorInfo.Error
        {
            get 
            {
                // Entity-level errors live under the empty key, the same key used for entity-level
                // validation actions.
                if (this.ValidationErrors.ContainsKey(string.Empty))
                {
                    return this.ValidationErrors[string.Empty].ErrorMessage;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Returns the error message for the property with the given name.
        /// </summary>
        /// <value>The error message for the property, or null if there is none.</value>
        string IDataErrorInfo.this[string propertyName]
        {
            get 
            {
                // A null name maps to the empty key and returns the entity-level error.
                if (propertyName == null)
                {
                    propertyName = string.Empty;
                }
                if (this.ValidationErrors.ContainsKey(propertyName))
                {
                    return this.ValidationErrors[propertyName].ErrorMessage;
                }
                else
                {
                    return null;
                }
            }
        }
        #endregion
		#region Modifier methods
		#endregion
		#region Edit support
		/// <summary>
		/// Holds the values captured by BeginEdit; it is private, so each class in the hierarchy
		/// keeps its own snapshot.
		/// </summary>
		private Dictionary<string, object> _cache; 
		#region IEditableObject
		/// <summary>
		/// Start tracking all the previous updates made to various members of the current object. The
		/// member modification can be undo to the starting point by calling the CancelEdit method.
		/// </summary>
		public override void BeginEdit() 
		{ 
			base.BeginEdit();
			if (this._cache == null) 
			{ 
				this._cache = new Dictionary<string, object>(); 
			} 

		                        // Calling BeginEdit again overwrites the snapshot with the current
		                        // values, so only the latest BeginEdit can be cancelled back to.
		                        this._cache["BufferCapacity"] = this.BufferCapacity;
		                        this._cache["SwapLoByteHighByte"] = this.SwapLoByteHighByte;
		       
		} 
		
		/// <summary>
		/// Rollback all the changes made to the various members of the current object after calling the
		/// BeginEdit method.
		/// </summary>
		public override void CancelEdit() 
		{ 
			// The base class restores its own fields before these two are restored.
			base.CancelEdit();
			
			if (this._cache == null) 
			{ 
				this._cache = new Dictionary<string, object>(); 
			} 
			// An empty cache means no BeginEdit since the last EndEdit or CancelEdit, so nothing
			// is restored.
			if (this._cache.Count == 0) 
			{ 
				return; 
			} 
			// Tracking is stopped while the setters restore the values, then the previous enabled
			// state is put back.
			bool originalChangeTrackingFlag = this.ChangeTracker.ChangeTrackingEnabled; 
			this.StopTracking(); 
			// Unchanged values are not reassigned, because the setter would do nothing, but
			// PropertyChanged is still raised so bindings refresh.
			if (this.BufferCapacity != (int)this._cache["BufferCapacity"]) 
				this.BufferCapacity = (int)this._cache["BufferCapacity"]; 
			else 
				this.OnPropertyChanged("BufferCapacity"); 
			if (this.SwapLoByteHighByte != (bool)this._cache["SwapLoByteHighByte"]) 
				this.SwapLoByteHighByte = (bool)this._cache["SwapLoByteHighByte"]; 
			else 
				this.OnPropertyChanged("SwapLoByteHighByte"); 
						// Restored after both properties so the restoring assignments happen with
						// tracking stopped.
						this.ChangeTracker.ChangeTrackingEnabled = originalChangeTrackingFlag; 
			// Clearing ends the edit; a second CancelEdit without BeginEdit returns at the count
			// check.
			this._cache.Clear(); 
		} 
		
		/// <summary>
		/// Commit all the changes made to the different members of the current object.
		/// </summary>
		public override void EndEdit() 
		{ 
		        base.EndEdit();
			if (this._cache == null) 
			{ 
				this._cache = new Dictionary<string, object>(); 
			} 
			// The edited values are kept; only the snapshot is dropped, so a later CancelEdit
			// restores nothing.
			this._cache.Clear(); 
		} 
		#endregion	
		#endregion	
		#endregion
	} 
} 
