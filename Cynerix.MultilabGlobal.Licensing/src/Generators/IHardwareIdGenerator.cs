/*
 * Abstracts hardware identification so the validator and the manager can take any identifier
 * source.
 */
namespace Cynerix.MultilabGlobal.Licensing.Generators
{
    public interface IHardwareIdGenerator
    {
        HardwareIdResult TryGetHardwareId();
    }
}
