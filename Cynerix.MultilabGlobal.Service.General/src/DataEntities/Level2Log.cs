/*
 * Holds one timestamped communication log entry (type, message, endpoint) and turns a list of
 * entries into a numbered text block. The constructor with arguments stamps the entry with the
 * current clock time, while the parameterless one leaves every property at its default.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;
using Cynerix.MultilabGlobal.Service.General.Enums;

namespace Cynerix.MultilabGlobal.Service.General.DataEntities
{
	[KnownType(typeof(CommunicationType))]
	public class Level2Log : DataEntityBase
	{
		public DateTime LogDate { get; set; }
		public CommunicationType TypeOfCommunication { get; set; }
		public string LogMessage { get; set; }
		public string Endpoint { get; set; }

		public Level2Log()
		{
		}

		public Level2Log(CommunicationType typeOfCommunication, string messsage, string endpoint)
		{
			LogDate = DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Utc);
			TypeOfCommunication = typeOfCommunication;
			LogMessage = messsage;
			Endpoint = endpoint;
		}

		/// <summary>
		/// Numbering starts at 1 and goes up by one per entry, so two logs give lines starting "1)"
		/// and "2)". A null list still returns the header line on its own.
		/// </summary>
		public static string GetWritableString(List<Level2Log> data)
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("<-- Level 2 logs -->");

			if (data != null)
			{
				int count = 1;
				foreach (Level2Log log in data)
				{
					sb.AppendLine(String.Format("{0}) {1} ({2}): {3}", count++, log.LogDate.ToString("dd/MM/yyyy HH:mm:ss.fff"), log.TypeOfCommunication, log.LogMessage));
				}
			}

			return sb.ToString();
		}
	}
}
