/*
 * Contract for accepting, rejecting and checking changes, either on one object or on its whole
 * object graph, and for estimating the size of the graph and of its changes.
 */
using Cynerix.iM2.Dal;

namespace Cynerix.iM2.Level2.Entities
{
    public interface IClientChangeTracking
    {
        void AcceptChanges();
        void RejectChanges();

        bool HasChanges { get; }
        
        void AcceptObjectGraphChanges();
        
        void RejectObjectGraphChanges();
        
        bool ObjectGraphHasChanges();
        
        long EstimateObjectGraphSize();
        
        long EstimateObjectGraphChangeSize();
        
        IObjectWithChangeTracker GetObjectGraphChanges();
    }
}
