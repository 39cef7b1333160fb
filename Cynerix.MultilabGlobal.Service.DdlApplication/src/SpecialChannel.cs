namespace Cynerix.MultilabGlobal.Service.DdlApplication
{
    /// <summary>
    /// The channel numbers of the DDL probe: the steel level sensor on channel 0, the slag contact on
    /// channel 1 (the notifiers watch steel on 0 and slag on 1).
    /// </summary>
    public enum SpecialChannel
    {
        Steel = 0,
        Slag = 1
    }
}
