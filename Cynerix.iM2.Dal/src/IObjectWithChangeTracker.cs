namespace Cynerix.iM2.Dal
{
    /// <summary>Implemented by the self-tracking entities: each carries its own change tracker.</summary>
    public interface IObjectWithChangeTracker
    {
        ObjectChangeTracker ChangeTracker { get; }
    }

    /// <summary>Marks an entity keyed by a store-generated ID.</summary>
    public interface IEntityKey
    {
    }
}
