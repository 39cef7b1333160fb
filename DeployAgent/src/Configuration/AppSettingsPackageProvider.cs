/*
 * Creates the package by reflection from the type name in the Package app setting, matched
 * ignoring case; an unknown name throws.
 */
using System;

using DeployAgent.Core;

namespace DeployAgent.Configuration
{
	public class AppSettingsPackageProvider : PackageProvider
	{
		#region Constructors

		public AppSettingsPackageProvider()
		{
		}

		#endregion

		protected override Package CreatePackage()
		{
			return (Package)Activator.CreateInstance(Type.GetType(System.Configuration.ConfigurationManager.AppSettings["Package"].ToString(), true, true));
		}
	}
}
