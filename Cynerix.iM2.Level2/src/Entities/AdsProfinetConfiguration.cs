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
	/// Level2 interface object class for AdsProfinet Protocol
	/// </summary>
	[DataContract(IsReference = true)]
	public class AdsProfinetConfiguration : AdsBusConfiguration, IObjectWithChangeTracker, INotifyPropertyChanged, IClientChangeTracking, IChangeTracking, IRevertibleChangeTracking, IDataErrorInfo, INodeLevel, IEditableObject 
	{ 
	  	#region Private (Navigation) Properties 
	
		#endregion Private (Navigation) Properties 
	
		#region Private Fields 
	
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
			// No navigation properties of its own, so clearing is left entirely to the base class.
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
			// Base rules run first, then the actions registered on this class, so both levels
			// write into the same ValidationErrors.
			base.Validate(propertyName, value);
			
			int vcount = this.ValidationActions.Count; 
			// A null or empty property name means the whole entity: every action runs against
			// current property values, not against the value argument.
			if (string.IsNullOrEmpty(propertyName)) 
			{ 
			    // Perform validation on all properties on the entity type
				foreach (string name in this.ValidationActions.Keys.ToList())
				{
				    List<Action<object>> validations = this.ValidationActions[name];
					// Actions under the empty key are entity-level and receive the entity itself.
					if (string.IsNullOrEmpty(name))
					{
						validations.ForEach(action=>action.Invoke(this));
					}
					else
					{
						// Each key must name a public property of the runtime type; an unknown
						// name makes GetProperty return null and GetValue throw.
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
			// The base result is not used directly; the combined ValidationErrors count below
			// decides the outcome.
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
			// True only when no errors remain from either the base rules or these actions.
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
			// Visited entities are compared by reference, so equal but distinct objects are both
			// validated.
			if(visitedGraph.Any( n => n == this))
				return;
			// A failure only lowers the shared flag; traversal continues so every reachable entity
			// gets its errors marked.
			if(!this.TryValidate()) 
			{
				validated = false;
			}	
			
		    // Mark the current entity as visited
			visitedGraph.Add(this);
			
			// This entity is marked visited before its navigation properties are followed, which
			// stops cycles back to it.
			this.TryValidateOnNavigationProperties(ref validated,ref visitedGraph);
		}
		#endregion Validation 
		#region Private Methods 
		/// <summary>
		/// Runs before the backing field changes, so stale errors are removed before new ones are
		/// computed.
		/// </summary>
		private void PropertySetterEntry(string propertyName) 
		{ 
			// No clearing while deserializing or while validation is suspended.
			if (this.IsDeserializing || this.SuspendValidation) 
			{ 
				return; 
			} 
	
			// In whole-entity mode every error is cleared, because PropertySetterExit re-runs all
			// actions.
			if (AdsProfinetConfiguration.ValidateEntityOnPropertyChanged) 
			{ 
			    this.ClearErrors();
			} 
			else 
			{ 
				this.ClearErrors(propertyName); 
			} 
		} 
	
		/// <summary>
		/// Runs after the field holds the new value, so whole-entity validation reads the updated
		/// state.
		/// </summary>
		private void PropertySetterExit(string propertyName, object propertyValue) 
		{ 
			if (this.IsDeserializing || this.SuspendValidation) 
			{ 
				return; 
			} 
	
			if (AdsProfinetConfiguration.ValidateEntityOnPropertyChanged) 
			{ 
			    // string.Empty selects the all-properties branch of Validate.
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
		/// Lazy because the DataContract serializer does not run constructors, so the field can be
		/// null after deserialization.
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
			// Duplicate registrations are kept and run in the order they were added; an empty name
			// registers an entity-level action.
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
	#region SetPartialProperties
	
	/// <summary>
	/// Left empty, so this class copies nothing of its own in Accept.
	/// </summary>
	public override void Accept(object entity)
	{
	}	
	#endregion SetPartialProperties
	#region CreatePhysical
	 
	public override Cynerix.iM2.Level2.PhysicalLayer.PhysicalBase CreatePhysical()
	{
		// The driver receives the settings as they stand at the moment of the call; the argument
		// order must match the AdsProfinet constructor.
		return  new Cynerix.iM2.Level2.PhysicalLayer.Beckhoff.AdsProfinet(this.BufferCapacity, this.SwapLoByteHighByte, this.AdsPort, this.IndexGroup, this.Offset, this.OutputVar, this.InputVar);
	}	
	#endregion CreatePhysical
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
			// Adds 0 here; the 5 bytes of BusConfiguration come in through the base call.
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
			base.EstimateObjectGraphChangeSize(ref size,nodeLevelDictionary);
			size = size + this.EstimateSize;
		}

		/// <summary>
		/// [DataMember]
		/// The data member is not serializable
		/// </summary>
		internal override long EstimateSize
		{
			get
			{
				// No serialized members of its own, so this class contributes 0 bytes.
				return 0;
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
                // Entity-level errors live under the empty key.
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
                // A null name is treated as the empty key and returns the entity-level error.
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
		/// Separate from the base class cache and never filled here, so the local edit snapshot is
		/// always empty.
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

		       
		} 
		
		/// <summary>
		/// Rollback all the changes made to the various members of the current object after calling the
		/// BeginEdit method.
		/// </summary>
		public override void CancelEdit() 
		{ 
			// The base class restores its fields; the local count check then returns immediately.
			base.CancelEdit();
			
			if (this._cache == null) 
			{ 
				this._cache = new Dictionary<string, object>(); 
			} 
			if (this._cache.Count == 0) 
			{ 
				return; 
			} 
			bool originalChangeTrackingFlag = this.ChangeTracker.ChangeTrackingEnabled; 
			// Tracking is stopped while values are restored, and the previous enabled state is
			// then put back.
			this.StopTracking(); 
			
			this.ChangeTracker.ChangeTrackingEnabled = originalChangeTrackingFlag; 
			this._cache.Clear(); 
		} 
		
		/// <summary>
		/// Commit all the changes made to the different members of the current object.
		/// </summary>
		public override void EndEdit() 
		{ 
		        // Commits the base class edit first, then ends the edit at this level.
		        base.EndEdit();
			if (this._cache == null) 
			{ 
				this._cache = new Dictionary<string, object>(); 
			} 
			this._cache.Clear(); 
		} 
		#endregion	
	#endregion	
	#endregion
	} 
} 
