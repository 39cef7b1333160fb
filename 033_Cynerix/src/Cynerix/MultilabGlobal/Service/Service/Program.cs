namespace Cynerix.MultilabGlobal.Service.Service
{
    /// <summary>
    /// The service program's entry point. TEMPORARY minimal start until 032 builds: the real start
    /// (MlgService : ServiceBase "MLGService", console mode) is written with the instrument wiring.
    /// </summary>
    internal static class Program
    {
        private static void Main(string[] args)
        {
        }
    }
}
