using System;
using System.IO;
using System.ServiceProcess;
using System.Threading;

namespace Cynerix.MultilabGlobal.Service.Service
{
	/// <summary>
	/// The service program's entry point: under the Windows service control manager or mono-service it
	/// runs <see cref="MlgService" /> as a service; otherwise (a console, Linux) it starts the service
	/// and stops it on Ctrl+C, SIGTERM or the end of the standard input.
	/// </summary>
	internal static class Program
	{
		private static void Main(string[] args)
		{
			var service = new MlgService();
			bool underServiceManager = Environment.OSVersion.Platform == PlatformID.Win32NT
				? !Environment.UserInteractive
				: Path.GetFileName(Environment.GetCommandLineArgs()[0]).StartsWith("mono-service", StringComparison.OrdinalIgnoreCase);
			if (underServiceManager)
			{
				// Returns when the service has stopped.
				ServiceBase.Run(service);
			}
			else
			{
				RunInConsole(service, args);
			}

			// The instrument's threads (e.g. the simulation's file feed) are foreground threads.
			Environment.Exit(0);
		}

		private static void RunInConsole(MlgService service, string[] args)
		{
			var stop = new ManualResetEvent(false);
			new Thread(() =>
			{
				while (Console.In.ReadLine() != null)
				{
				}
				stop.Set();
			}) { IsBackground = true }.Start();

			// On Mono, SIGINT (Ctrl+C) and SIGTERM through Mono's own Mono.Posix; elsewhere Ctrl+C.
			Type unixSignal = Type.GetType("Mono.Unix.UnixSignal, Mono.Posix, Version=4.0.0.0, Culture=neutral, PublicKeyToken=0738eb9f132ed756");
			if (unixSignal == null)
			{
				Console.CancelKeyPress += (sender, e) =>
				{
					e.Cancel = true;
					stop.Set();
				};
			}
			else
			{
				foreach (string signal in new[] { "SIGINT", "SIGTERM" })
				{
					var received = (WaitHandle)Activator.CreateInstance(unixSignal, Enum.Parse(unixSignal.Assembly.GetType("Mono.Unix.Native.Signum"), signal));
					new Thread(() =>
					{
						received.WaitOne();
						stop.Set();
					}) { IsBackground = true }.Start();
				}
			}

			service.Start(args);
			Console.WriteLine(service.ServiceName + " started; Ctrl+C, SIGTERM or the end of the input stops it.");
			stop.WaitOne();
			service.Stop();
			Console.WriteLine(service.ServiceName + " stopped.");
		}
	}
}
