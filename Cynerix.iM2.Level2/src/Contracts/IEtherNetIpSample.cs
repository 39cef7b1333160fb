
/*
 * Read-only contract exposing a sample's error state as text and an error-present byte.
 */
namespace Cynerix.iM2.Level2.Contracts
{
    public interface IEtherNetIpSample
    {
        string ErrorState { get; }

        byte ErrorPresent { get; }
    }
}
