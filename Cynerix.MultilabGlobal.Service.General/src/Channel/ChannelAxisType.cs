/*
 * Axis positions a channel can be assigned to, numbered 0 to 3.
 */
namespace Cynerix.MultilabGlobal.Service.General.Channel
{
    public enum ChannelAxisType
    {
        Left = 0,
        Right = 1,
        Bottom = 2,
        OuterRight = 3
    }
}
