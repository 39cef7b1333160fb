using System.Diagnostics;

namespace DeployAgent.Logging
{
    //   /// <summary>
    //   /// Logger de debug du type <code>System.Diagnostics.Trace</code>.
    //   /// </summary>
    public sealed class TraceLogger : Logger
    {
        // Constructeurs 
        public TraceLogger() : base()
        {
        }

        //   /// <summary>
        //   /// Se charge d'écrire le log.
        //   /// </summary>
        //   /// <param name="message">Mesage à logguer.</param>
        //   /// <param name="priority">Priorité du message.</param>
        //   /// <param name="severity">Sévérité du message.</param>
        protected sealed override void DoLog(string message, Priority priority, Severity severity)
        {
            // Priority and severity are dropped, and only the text reaches the Trace listeners.
            Trace.WriteLine(message);
        }
    }
}
