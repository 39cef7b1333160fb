/*
 * Gives ComponentBase a settable channel number. DoInternalWork and Initialize stay abstract, so
 * every concrete converter must implement both.
 */
using Cynerix.MultilabGlobal.Service.General.Sample;
using Cynerix.MultilabGlobal.Service.General.State;

namespace Cynerix.MultilabGlobal.Service.General.Component
{
    public abstract class ConverterBase : ComponentBase
    {
        #region Fields
        private int _channelNumber;
        #endregion Fields

        #region Propertys

        public int ChannelNumber
        {
            get { return _channelNumber; }
            set { _channelNumber = value; }
        }
        #endregion Propertys
    }
}
