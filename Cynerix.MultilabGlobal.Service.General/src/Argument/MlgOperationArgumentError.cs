using System;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Place;

namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    /// <summary>
    /// Place, error flags and summary flag travel as set; nothing checks them against each other.
    /// </summary>
    public class MlgOperationArgumentError : MlgOperationArgumentBase
    {
        /// <summary>
        /// Place, where the error(s) occured
        /// </summary>
        public Places Place { get; set; }

        /// <summary>
        /// Describes all errors of an MLG III instrument. Set to none for all errors fixed!
        /// </summary>
        public MlgIIIError ErrorStatus { get; set; }

        /// <summary>
        /// If set all errors are present!
        /// </summary>
        public Boolean Error { get; set; }
    }
}
