using System;
using System.Diagnostics;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Cynerix.Core.Extensions.CLR
{
	public static class AssemblyExtensions
	{
		/// <summary>
		/// Tries the file's product version first, then the informational, file and assembly
		/// versions, stopping at the first one that is not blank.
		/// </summary>
		public static String GetVersionInfo(this Assembly assembly)
		{
			// ReSharper disable AssignNullToNotNullAttribute

			String version = null;

			try
			{
				// Location is empty for assemblies loaded from bytes, so this can throw; any
				// failure just moves on to the attribute fallbacks.
				version = FileVersionInfo.GetVersionInfo(assembly.Location).ProductVersion;
			}
			catch
			{
				// ignored
			}

			if (String.IsNullOrWhiteSpace(version))
				version = assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion;

			if (String.IsNullOrWhiteSpace(version) && version == null)
				version = assembly.GetCustomAttribute<AssemblyFileVersionAttribute>()?.Version;

			if (String.IsNullOrWhiteSpace(version) && version == null)
				version = assembly.GetName().Version?.ToString();

			// The placeholder is not blank, so the cleanup below always runs and "unknown" is
			// never returned.
			if (String.IsNullOrWhiteSpace(version))
				version = "<unable to read>";

			// cleanup
			if (!String.IsNullOrWhiteSpace(version))
			{
				// if a git SHA is part of the version string, strip it off
				version = Regex.Replace(version, @"\b[0-9a-f]{8,40}\b", String.Empty);

				// if there was a git SHA in the version, but the version was placeholded, strip placeholder off
				version = version.TrimEnd('.', '+');
			}


			// ReSharper restore AssignNullToNotNullAttribute

			return version ?? "unknown";
		}
	}
}
