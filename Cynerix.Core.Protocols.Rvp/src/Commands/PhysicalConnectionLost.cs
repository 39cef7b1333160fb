/*
 * An empty IRvpInputData whose type alone carries the signal.
 */
namespace Cynerix.Core.Protocols.Rvp.Commands
{
	internal class PhysicalConnectionLost : IRvpInputData
	{
	}
}
