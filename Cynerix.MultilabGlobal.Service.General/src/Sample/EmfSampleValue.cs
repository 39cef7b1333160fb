/*
 * Sample value for EMF channels: the constructor marks the instance with the Emf channel type
 * through the base class's protected setter.
 */
using System;
using Cynerix.MultilabGlobal.Service.General.Constants;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Channel;
using System.Runtime.Serialization;
using Cynerix.MultilabGlobal.Service.General.State;
using Cynerix.MultilabGlobal.CustomCollections;
using System.Data.SqlClient;
using Cynerix.MultilabGlobal.Service.DataEngine;

namespace Cynerix.MultilabGlobal.Service.General.Sample
{
    [KnownType(typeof(ChannelType))]
    public class EmfSampleValue : SampleValue
    {
        public EmfSampleValue() 
            : base()
        {
            // Set here so that an instance made with new, and not only one made through
            // SampleValue.NewInstance, reports Emf as its ChannelType.
            base.SetChannelType(ChannelType.Emf);
        }

        [System.CLSCompliant(false)]
        public override void Save(TransactionalExecuter executer, SerializableDictionary<string, object> parameters = null)
        {
            
        }        
    }
}
