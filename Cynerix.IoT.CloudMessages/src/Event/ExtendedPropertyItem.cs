/*
 * Holds a named property whose value and extra info are optional and untyped.
 */
namespace Cynerix.IoT.CloudMessages.Event
{
    public record ExtendedPropertyItem
    {
        public string Name { get; init; } = default!;

        public object? Value { get; init; }

        public object? Info { get; init; }
    }
}
