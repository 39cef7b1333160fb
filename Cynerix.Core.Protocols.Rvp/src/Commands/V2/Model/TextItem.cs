namespace Cynerix.Core.Protocols.Rvp.Commands.V2.Model
{
    /// <summary>
    /// The items a text area of the viewer can show.
    /// </summary>
    public enum TextItem : byte
    {
        BarCode = 0,
        LotNo = 1,
        MethodIdentification = 2,
        Place = 3,
        ResultDateTime = 4,
    }
}
