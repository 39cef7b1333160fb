using System;
using Cynerix.MultilabGlobal.Service.General.Enums;
using Cynerix.MultilabGlobal.Service.General.Place;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
    /// <summary>
    /// A warning shown to the user for a place (low battery, CJ failure...), with the values its
    /// text is filled with and the time it was raised.
    /// </summary>
    public class UserWarning
    {
        public UserWarning()
        {
        }

        public UserWarning(UserWarningType warningType, Places place, params string[] parameters)
        {
            WarningType = warningType;
            Place = place;
            Parameters = parameters;
            LogDate = DateTime.Now;
        }

        public UserWarningType WarningType { get; set; }

        public Places Place { get; set; }

        public string[] Parameters { get; set; }

        public DateTime LogDate { get; set; }
    }
}
