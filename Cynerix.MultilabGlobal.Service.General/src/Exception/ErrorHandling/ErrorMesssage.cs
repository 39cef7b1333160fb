/*
 * Carries an error's code, severity, text, place and channel to the user interface. Callers supply
 * only the code, place and channel. The constructor looks up the level and text by code in the
 * system configurator's error table.
 */
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Utils;
using System;
using System.Runtime.Serialization;

namespace Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling
{
    [Serializable]
    [KnownType(typeof(ErrorCode))]
    [KnownType(typeof(ErrorLevel))]
    public class ErrorMesssage
    {
        public ErrorCode Code { get; set; }
        public ErrorLevel Level { get; set; }
        public string ErrorMessage { get; set; }

        public Places Place { get; set; }
        public int ChannelNumber { get; set; }

        public ErrorMesssage(ErrorCode code, Places place, int channelNumber)
        {
            this.Code = code;
            this.Place = place;
            // The same table entry is looked up twice, once for the level and once for the
            // message.
            this.Level = SystemConfigurator.Instance.ErrorInformations[code].Level;
            this.ErrorMessage = SystemConfigurator.Instance.ErrorInformations[code].Message;
            this.ChannelNumber = channelNumber;
        }
    }
}
