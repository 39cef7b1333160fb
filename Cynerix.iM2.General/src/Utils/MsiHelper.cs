/*
 * Builds a ProcessStartInfo for msiexec, whose path defaults to the system folder and can be
 * changed. Also reads the ProductVersion property from an MSI package through MsiConnection,
 * MsiCommand and MsiDataReader.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Cynerix.iM2.General.Utils
{
	/// <summary>
	/// See example of installation and removal example in C#:
	/// Installation:
	///		https://msdn.microsoft.com/de-de/library/windows/desktop/ms724093%28v=vs.85%29.aspx
	/// Removal:
	///		https://msdn.microsoft.com/de-de/library/windows/desktop/aa376931%28v=vs.85%29.aspx
	/// </summary>
	public static class MsiHelper
	{
		private static string _msiExe = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "Msiexec.exe");

		public static string MsiExe
		{
			get { return _msiExe; }
			set { _msiExe = value; }
		}

		public static ProcessStartInfo GetMsiProcessStartInfo(string msiExecArgs, string msi, string msiArgs)
		{
			if (msi == null) throw new ArgumentNullException("msi");
			// Quotes are stripped from msi before it is wrapped in quotes again: ("/i",
			// "\"a.msi\"", null) gives "/i \"a.msi\"" after the trim.
			return GetMsiProcessStartInfo(String.Format("{0} \"{1}\" {2}", (msiExecArgs ?? ""), msi.Trim('\"'), (msiArgs ?? "")).Trim());
		}

		public static ProcessStartInfo GetMsiProcessStartInfo(string args)
		{
			// UseShellExecute launches msiexec through the shell rather than as a redirected child
			// process.
			return new ProcessStartInfo()
			{
				UseShellExecute = true,
				FileName = _msiExe,
				Arguments = args,
			};
		}

		/// <summary>
		/// The Property table's second column holds the value; GetString takes a zero-based index,
		/// so 1 reads it. Malformed version text throws from the Version constructor, and no row
		/// throws IOException.
		/// </summary>
		public static Version GetProductVersion(string msiFile)
		{
			using (MsiConnection con = new MsiConnection(msiFile, true))
			using (MsiCommand cmd = new MsiCommand("SELECT * FROM Property WHERE Property = 'ProductVersion'", con))
			using (MsiDataReader rdr = cmd.ExecuteReader())
				if (rdr.Read())
					return new Version(rdr.GetString(1));
			throw new IOException("Unable to read 'ProductVersion' from msi.");
		}
	}
}
