/*
 * Event argument holding an AdsState value and a signed 16-bit device state; it derives directly
 * from MlgOperationArgumentBase, so it carries no place.
 */
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Place;
using Cynerix.MultilabGlobal.Service.General.Result;
using System;
using System.Dynamic;
using System.Xml.Serialization;

namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    public class MlgOperationArgumentAdsState : MlgOperationArgumentBase
    {
        /// <summary>
        /// Gets or sets the ADS state
        /// </summary>
        public AdsState AdsState { get; set; }

        /// <summary>
        /// Stored as given, with no range check in this class.
        /// </summary>
        public Int16 DeviceState { get; set; }
    }
}
