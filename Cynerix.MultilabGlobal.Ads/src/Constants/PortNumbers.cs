/*
 * Names ADS port constants; ClientFactory puts a client on Plc_Port_1 into Run state.
 */
namespace Cynerix.MultilabGlobal.Ads.Constants
{
    public class PortNumbers
    {
        public const int Plc_Port_1 = 801;
    }
}
