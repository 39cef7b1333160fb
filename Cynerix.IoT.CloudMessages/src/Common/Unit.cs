/*
 * Immutable unit record; ShortName defaults to empty, but Name stays null unless initialized.
 */
namespace Cynerix.IoT.CloudMessages.Common
{
    public record Unit
    {
        public Unit()
        {
            ShortName = string.Empty;
        }
        public string Name { get; init; }
        public string ShortName { get; init; }
    }
}
