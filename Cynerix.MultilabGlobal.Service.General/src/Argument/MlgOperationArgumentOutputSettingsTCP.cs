/*
 * TCP output settings that add a client or server mode and an endpoint.
 */
using System.Net;

namespace Cynerix.MultilabGlobal.Service.General.Argument
{
    public class MlgOperationArgumentOutputSettingsTCP : MlgOperationArgumentOutputSettings
    {
        public enum TCPMode { Client, Server };

        public MlgOperationArgumentOutputSettingsTCP.TCPMode Mode { get; set; }
        /// <summary>
        /// IPEndPoint combines address and port; it stays null until assigned.
        /// </summary>
        public IPEndPoint IP { get; set; }
    }
}
