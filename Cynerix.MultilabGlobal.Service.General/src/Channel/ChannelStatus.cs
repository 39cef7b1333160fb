/*
 * States a channel can report, numbered zero through three.
 */
namespace Cynerix.MultilabGlobal.Service.General.Channel
{
    public enum ChannelStatus
    {
        Open = 0,
        ShortTC = 1,
        Undefined = 2,
        InRange = 3
    }
}
