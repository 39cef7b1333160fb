/*
 * Writes one row to the ErrorLog table for each call and returns the matching message object for
 * display. The statement uses named parameters, so the context text is passed as a value and not
 * spliced into the SQL. Place and channel number go only into the returned message, not into the
 * row.
 */
using System;
using System.Data.SqlClient;
using Cynerix.MultilabGlobal.Service.DataEngine;
using Cynerix.MultilabGlobal.Service.General.Utils;
using Cynerix.MultilabGlobal.CustomCollections;
using Cynerix.MultilabGlobal.Service.General.DataEntities;
using Cynerix.MultilabGlobal.Service.General.Place;
using System.Text;

namespace Cynerix.MultilabGlobal.Service.General.Exception.ErrorHandling
{
    public class ErrorLogger
    {
        /// <summary>
        /// Log error code and the produce ErrorMesage in order to display in the MLG User Interfaces
        /// </summary>
        public ErrorMesssage LogError(ErrorCode code, Places place, string context, int channelNumber)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("INSERT INTO ErrorLog(ErrorId, CreateDt, ErrorContext) ");
            builder.Append("VALUES (@errId, @dt, @context) ");
            SerializableDictionary<string, object> para = new SerializableDictionary<string, object>();
            // The enum is stored by its integer value, so renumbering ErrorCode changes the
            // meaning of existing rows.
            para.Add("@errId", (int)code);
            // DateTime.Now is local time, not UTC.
            para.Add("@dt", DateTime.Now);
            para.Add("@context", context);
            // Each call creates its own DataManager and disposes it once the save finishes.
            using (DataManager dm = new DataManager())
            {
                dm.ExecuteSaveCommand(builder.ToString(), para);
            }

            return new ErrorMesssage(code, place, channelNumber);
        }
    }
}
